/*
 * The home window logs an employee in against tb_Employe, copies that row's access flags into a
 * lesUsers object and enables the module menu only on success. Each module button first calls
 * LireCredit to re-read the remaining credit and licence name, then passes them with the user to
 * the new window. One shared connection and adapter serve both queries; each method opens the
 * connection, fills a DataSet and closes it again.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour Principale.xaml : la fenêtre d'accueil, ouverte toute la vie du
    /// programme. Elle connecte l'employé, lit le crédit et la licence, et ouvre les modules.
    /// </summary>
    public partial class Principale : Window
    {
        /// <summary>
        /// Shared by the login and credit reads, which each open and close it around a single Fill.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// The database file is looked up in the program's base directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
        /// <summary>
        /// Until a login succeeds, this holds empty names and every flag false.
        /// </summary>
        lesUsers _Lutilisateur = new lesUsers();
        string _NomLicence = "Version d'évaluation";

        public Principale()
        {
            InitializeComponent();
        }

        private void btConnexion_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataSet dsEmploye = new DataSet();
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // OleDb binds "?" parameters by position, so the login must be added before the
                // password.
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Employe where LoginEmploye = ? and PassEmploye = ?", Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("?", tbLogin.Text);
                MyAdapter.SelectCommand.Parameters.AddWithValue("?", pbPass.Password);
                MyAdapter.Fill(dsEmploye, "tb_Employe");
                Conn.Close();

                // Access compare le texte sans tenir compte de la casse : le mot de passe doit être identique.
                DataRow emp = dsEmploye.Tables["tb_Employe"].AsEnumerable().FirstOrDefault(_e => _e.Field<string>("PassEmploye") == pbPass.Password);
                // A failed attempt also disables the menu, so a previous user's access ends as
                // soon as someone else's login fails.
                if (emp == null)
                {
                    wpMenu.IsEnabled = false;
                    MessageBox.Show("Login ou mot de passe incorrect", "Facture+ : Connexion", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
                // A fresh object, so no flag from an earlier login carries over.
                _Lutilisateur = new lesUsers();
                _Lutilisateur._nomUser = emp.Field<string>("NomEmploye");
                _Lutilisateur._prenomUser = emp.Field<string>("PrenomEmploye");
                // Field<bool> throws on a null column; the catch then leaves the menu disabled.
                _Lutilisateur._AcesPriv = emp.Field<bool>("AcesPriv");
                _Lutilisateur._AcesListC = emp.Field<bool>("AcesListC");
                _Lutilisateur._AcesTransD = emp.Field<bool>("AcesTransD");
                _Lutilisateur._AcesPrixAchat = emp.Field<bool>("AcesPrixAchat");
                _Lutilisateur._AcesPrixVente = emp.Field<bool>("AcesPrixVente");
                _Lutilisateur._AcesAjoutP = emp.Field<bool>("AcesAjoutP");
                _Lutilisateur._AcesModifP = emp.Field<bool>("AcesModifP");
                // These two buttons are set directly from the row; the other rights travel to the
                // modules through _Lutilisateur.
                btConfiguration.IsEnabled = emp.Field<bool>("AcesConf");
                btCreances.IsEnabled = emp.Field<bool>("AcesCrea");
                wpMenu.IsEnabled = true;
            }
            catch (Exception _err)
            {
                // Close is harmless if the connection is already closed, so it can run whatever
                // step failed.
                Conn.Close();
                wpMenu.IsEnabled = false;
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données : " + _err.Message, "Facture+ : Connexion", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void pbPass_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the password box runs the same login path as the button.
            if (e.Key == Key.Return)
            {
                btConnexion_Click(sender, e);
            }
        }

        /// <summary>
        /// Lit le crédit restant et le nom de licence dans tb_galdevelLicence, à chaque ouverture d'un
        /// module : un module a pu dépenser du crédit entre-temps. Sans ligne ou valeur lisible, le crédit est 0.
        /// </summary>
        private int LireCredit()
        {
            int _credit = 0;
            // Reset on every call so an old licence name never survives an empty or failed read.
            _NomLicence = "Version d'évaluation";
            try
            {
                DataSet dsLicence = new DataSet();
                Conn.ConnectionString = StrConn;
                Conn.Open();
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_galdevelLicence where NumControle = ?", Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("?", "galdevel");
                MyAdapter.Fill(dsLicence, "tb_galdevelLicence");
                Conn.Close();
                foreach (DataRow _lic in dsLicence.Tables["tb_galdevelLicence"].AsEnumerable())
                {
                    // A value that fails to parse sets the credit to 0; if several rows match, the
                    // last one's value wins.
                    int.TryParse(_lic["Credit"].ToString(), out _credit);
                    string _code = _lic["CodeLicence"].ToString();
                    // An empty code keeps the evaluation name.
                    if (_code != "")
                    {
                        // holder|F<module>|<type>[|date] : 1 permanente, 2 avec échéance
                        string[] _info = new galdevel_licence().decoder_CodeLicence(_code).Split('|');
                        // The length check guards the index; any type other than "1" or "2" leaves
                        // the evaluation name, and a match gives a name such as "Licence
                        // permanente|" followed by the holder field.
                        if (_info.Length > 2 && _info[2] == "1") _NomLicence = "Licence permanente|" + _info[0];
                        if (_info.Length > 2 && _info[2] == "2") _NomLicence = "Licence annuelle|" + _info[0];
                    }
                }
            }
            catch (Exception _err)
            {
                Conn.Close();
                // Any read failure opens the modules with zero credit.
                _credit = 0;
                MessageBox.Show("Erreur survenue lors de la lecture du crédit : " + _err.Message, "Facture+ : Licence", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _credit;
        }

        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {
            // Credit is read at each click because an open module may have spent some since the
            // last read.
            int _credit = LireCredit();
            new Window1(_credit, _Lutilisateur, _NomLicence).Show();
        }

        private void btClients_Click(object sender, RoutedEventArgs e)
        {
            int _credit = LireCredit();
            new Client(_credit, _Lutilisateur, _NomLicence).Show();
        }

        private void btArticles_Click(object sender, RoutedEventArgs e)
        {
            int _credit = LireCredit();
            new Produit(_credit, _Lutilisateur, _NomLicence).Show();
        }

        private void btCreances_Click(object sender, RoutedEventArgs e)
        {
            // This module receives neither the credit nor the user; access depends only on the
            // button being enabled at login.
            new Creance("l").Show();
        }

        private void btConfiguration_Click(object sender, RoutedEventArgs e)
        {
            // Only the logged-in user is passed here, without credit or licence name.
            new Configuration(_Lutilisateur).Show();
        }
    }
}
