/*
 * A WPF window for keeping buyer records in a database reached through OLE DB. ChargerAcquereur
 * fills one DataSet with the stock-out, parameter and buyer tables, binds them to panels and keeps
 * a default collection view that the navigation and search buttons move through. New and deleted
 * buyers go through parameterized commands in ManipAcquereur, while edits typed into the bound
 * buyer row are pushed back by a command builder on the shared adapter. Changing the shown buyer
 * number refreshes the history list and, the first time, fills the company header from the
 * parameter fields.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

#endregion

namespace Facture_
{
    /// <summary>
    ///     Logique d'interaction pour acquereur.xaml
    /// </summary>
    public partial class Acquereur
    {
        #region Déclarations

        /// <summary>
        /// One connection is shared by loading and saving; each operation opens it and closes it
        /// again before returning.
        /// </summary>
        private readonly OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Shared adapter whose SelectCommand is left on the buyer query by ChargerAcquereur, the
        /// last query it sets, which the command builder in btEnregistrer_Click uses to generate
        /// its update command.
        /// </summary>
        private readonly OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds the three loaded tables; it is cleared and refilled on every load.
        /// </summary>
        private readonly DataSet dsAcquereur = new DataSet();
        private DataTable mesSortie = new DataTable();
        private DataTable mesAcquereur = new DataTable();
        private DataTable mesParam = new DataTable();
        private DataTable tbL_change = new DataTable();
        /// <summary>
        /// Default view over mesAcquereur; moving its current item changes which row the fields
        /// bound through wpAcquereur display.
        /// </summary>
        private ICollectionView myNav;

        /// <summary>
        /// Reset to false by Nouveau and Modifier; tbAdresseL_TextChanged sets it to true when the
        /// second address is empty, and from then on the first address is copied into the second.
        /// </summary>
        private bool _F;

        private bool _L;
        /// <summary>
        /// True until the search box first gets focus, so its initial text is cleared only once.
        /// </summary>
        private bool _rech = true;
        /// <summary>
        /// Lets LieParam run only on the first change of the buyer number.
        /// </summary>
        private bool contParam = true;
        /// <summary>
        /// "A" after Nouveau, "M" after Modifier; while it is "" the save button does nothing.
        /// </summary>
        private string codeModif = "";
        /// <summary>
        /// Recharge credit passed in by the caller; zero or less disables invoicing, and it is
        /// handed on to the windows opened from here.
        /// </summary>
        private int _larechage;
        /// <summary>
        /// The database file sits in the application's base directory.
        /// </summary>
        private string StrConn = @"Provider=Microsoft.ACE.OLEDB.12.0;Data source="
                                 + AppDomain.CurrentDomain.BaseDirectory
                                 + @"\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
        /// <summary>
        /// Current user and licence name are only stored here to be passed to the windows this one
        /// opens.
        /// </summary>
        lesUsers _Lutilisateur = new lesUsers();
        private String _NomLicence = "";

        public Acquereur(int _threcharge, lesUsers _UserEncours, string Nomlicence)
        {
            // InitializeComponent must come before ChargerAcquereur, which sets DataContext on
            // named panels.
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            _NomLicence = Nomlicence;
            //Lier les données à la grille
            ChargerAcquereur();
        }

        #endregion

        #region Méthodes

        /// <summary>
        /// Reads the parameter text boxes bound through wpParam, so it only gives values once
        /// ChargerAcquereur has set that DataContext; tbNumeroAcquereur_TextChanged calls it once.
        /// </summary>
        public void LieParam()
        {
            try
            {
                // tblogo holds the logo path; if it cannot be loaded, a bundled placeholder is
                // shown and the user is told to update the path.
                imgLogo.Source = new BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgLogo.Source = new BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.",
                    "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            try
            {
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();
                if (tbRaisonS.Text != "")
                {
                    // This expects the combo's "CODE: label" form. For example, "SARL: Société
                    // ..." gives "SARL" and the text after position 5. A shorter value shows as
                    // it is, with no tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }
                // Optional parts carry their leading comma only when filled, so a fax "123" adds
                // ", Fax : 123" and an empty one adds nothing.
                var gsms = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                var fax = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                var email = tbEmailS.Text != "" ? ", Email : " + tbEmailS.Text : "";
                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + email;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + gsms + fax;
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;
                lbCompteBank.Content = "Compte Bank : " + tbBank.Text;
                lbRecharge.Content = "Crédit recharge : " + _larechage;
                // With a credit of 0 or less, for example -2, the invoicing button is disabled,
                // and this window does not enable it again.
                if (_larechage <= 0)
                {
                    btFacturation.IsEnabled = false;
                }
                
            }
            catch (Exception)
            {
                // Any failure while building the header shows one message; the labels set before
                // the failure keep their values.
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel",
                "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads stock-outs, parameters and buyers in that order on one open connection, then binds
        /// them and moves to the last buyer.
        /// </summary>
        public void ChargerAcquereur()
        {
            try
            {
                // Rows whose number is "--" are left out of the buyer list.
                var leAcquereur = "select * from tb_Acquereur where NumeroAcquereur <> '--'; ";
                var _strSortie = " select * from tb_SortieStock; ";
                var leParam = "select * from tb_Param; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Fill appends rows to an existing table, so clearing first keeps repeated loads
                // from doubling the rows.
                dsAcquereur.Clear();
                dsAcquereur.Relations.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_strSortie, Conn);
                MyAdapter.Fill(dsAcquereur, "tb_Sortie");
                mesSortie = dsAcquereur.Tables["tb_Sortie"];
                MyAdapter.SelectCommand = new OleDbCommand(leParam, Conn);
                MyAdapter.Fill(dsAcquereur, "tb_Param");
                mesParam = dsAcquereur.Tables["tb_Param"];
                MyAdapter.SelectCommand = new OleDbCommand(leAcquereur, Conn);
                MyAdapter.Fill(dsAcquereur, "tb_Acquereur");
                mesAcquereur = dsAcquereur.Tables["tb_Acquereur"];
                Conn.Close();
                wpParam.DataContext = mesParam;
                wpAcquereur.DataContext = mesAcquereur;
                myNav = CollectionViewSource.GetDefaultView(mesAcquereur);
                // The form opens on the last row loaded.
                myNav.MoveCurrentToLast();
            }
            catch (Exception excte)
            {
                // Closing here keeps the shared connection reusable on the next attempt.
                Conn.Close();
                MessageBox.Show(
                    "Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau",
                    "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Filters the in-memory stock-out table, so it shows the state as of the last
        /// ChargerAcquereur.
        /// </summary>
        public void HistoriqueSortie(string num_Acquereur)
        {
            try
            {
                // Sorties match on the exact, case-sensitive buyer number and are listed newest
                // first; sorties without a DateSortie come last.
                var query = from sortie in mesSortie.AsEnumerable()
                            where sortie.Field<string>("NumeroAcquereur") == num_Acquereur
                            orderby sortie.Field<DateTime?>("DateSortie") descending
                            select sortie;

                // Any error is swallowed and the previous list stays displayed.
                ltbHistorique.ItemsSource = query.AsDataView();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// True only when int.Parse succeeds, so a sign or surrounding spaces pass, while letters,
        /// decimals and values outside the int range give false.
        /// </summary>
        public bool IsNumeric(string leString)
        {
            try
            {
                int.Parse(leString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 'I' inserts and 'D' deletes the buyer shown in the form, inside a transaction; on
        /// success it reloads all tables and returns true.
        /// </summary>
        public bool ManipAcquereur(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                var transaction = Conn.BeginTransaction();

                var queryString = "";
                var valeurs = new List<object>();
                // All values come from the form controls, not from the bound row.
                var _num = tbNumeroAcquereur.Text;
                var _nom = tbNomAcquereur.Text;
                string _prenom = tbPrenomAcquereur.Text;
                // An empty first name is stored as "-", the same rule tbPrenomAcquereur_LostFocus
                // applies.
                _prenom = _prenom == "" ? "-" : _prenom;
                // M wins if both boxes are checked, and neither gives "".
                string _sexe = ckbM.IsChecked == true ? "M" : ckbF.IsChecked == true ? "F" : "";
                var _RaisonS = cbRaisonSociale.Text;
                var _statut = cbStatut.Text;
                var _BP = tbBP.Text;
                var _ville = tbVille.Text;
                var _pays = tbPays.Text;
                var _adresseL = tbAdresseL.Text;
                var _adresseLv = tbAdresseLv.Text;
                var _tel1 = tbTel1.Text;
                var _tel2 = tbTel2.Text;
                var _gsm = tbGSM.Text;
                var _fax = tbFax.Text;
                var _email = tbEmail.Text;
                var _web = tbWeb.Text;
                var _responsableCmd = tbResponsableCMD.Text;
                // No selected date is stored as a database null.
                object _dateC = dpDateCreation.SelectedDate.HasValue
                    ? (object)dpDateCreation.SelectedDate.Value
                    : DBNull.Value;
                var _obs = tbObservation.Text;

                if (laManip == 'I')
                {
                    queryString = "insert into tb_Acquereur(NumeroAcquereur, NomAcquereur, PrenomAcquereur, SexeAcquereur, "
                        +

                        "RaisonSocialeAcquereur, StatutAcquereur, BPAcquereur, VilleAcquereur, PaysAcquereur, " +
                        "AdresseAcquereur, AdresseLAcquereur, " +
                        "Tel1Acquereur, Tel2Acquereur, PortableAcquereur, FaxAcquereur, EmailAcquereur, WebAcquereur, " +
                        "ResponsableCmdAcquereur, DateCreationAcquereur, Observation ) values (" +
                        "?,?,?,?," +
                        "?,?,?,?,?," +
                        "?,?," +
                        "?,?,?,?,?,?," +
                        "?,?," +
                        "?);"
                        ;
                    // OLE DB parameters are positional, so this order must match the column list
                    // and the placeholders one for one.
                    valeurs.AddRange(new object[]
                    {
                        _num, _nom, _prenom, _sexe,
                        _RaisonS, _statut, _BP, _ville, _pays,
                        _adresseL, _adresseLv,
                        _tel1, _tel2, _gsm, _fax, _email, _web,
                        _responsableCmd, _dateC,
                        _obs
                    });
                }

                if (laManip == 'D')
                {
                    queryString = "delete from tb_Acquereur where NumeroAcquereur = ?";
                    valeurs.Add(_num);
                }

                if (laManip == 'U')
                {
                    queryString = "";
                }

                var cmd = new OleDbCommand(queryString, Conn, transaction);
                foreach (var valeur in valeurs)
                {
                    // The "?" name is ignored; only the order in which parameters are added
                    // counts.
                    cmd.Parameters.AddWithValue("?", valeur);
                }
                cmd.ExecuteNonQuery();
                transaction.Commit();
                // The connection must be closed before ChargerAcquereur, which opens it again.
                Conn.Close();
                ChargerAcquereur();
                return true;
            }
            catch (Exception excte)
            {
                // On any failure the connection is closed without a commit, so the transaction is
                // not applied.
                Conn.Close();
                MessageBox.Show(
                    "Erreur survenue lors de la mise jour de la base de données. \nVérifiez vos données...",
                    "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Error);
                // The caller gets false and shows no success message.
                return false;
            }
        }

        /// <summary>
        /// Adds one to the trailing number and keeps the prefix and the digits' width. For example,
        /// "A0099" has one non-digit, so the result is "A" + (99 + 1) = "A0100". An
        /// empty, all-letter or mixed value such as "A1B2" fails to parse, shows the message and
        /// returns "".
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string newnum = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    var somme = int.Parse(lenum) + 1;
                    // A format of zeros keeps the width, so "009" gives "010"; "999" gives "1000"
                    // and becomes wider.
                    newnum = somme.ToString(new string('0', lenum.Length));
                }
                else
                {
                    int indexString = 0;
                    //Incrementer pour chaine complexe
                    var lngEntrée = lenum.Length;
                    // Counts non-digits anywhere in the string, and takes that count as the length
                    // of the prefix.
                    foreach (var aCarateer in lenum)
                    {
                        if (!char.IsDigit(aCarateer))
                        {
                            indexString++;
                        }
                    }
                    // For "CL007" the prefix is "CL" and "007" + 1 formats as "008", giving
                    // "CL008".
                    newnum = lenum.Substring(0, indexString) +
                             (int.Parse(lenum.Substring(indexString, lngEntrée - indexString)) + 1).ToString(new string('0', lngEntrée - indexString));
                }
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres",
                    "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Returns "" when the number could not be incremented.
            return newnum;
        }

        #endregion

        #region Evenements

        /// <summary>
        /// Computes the next number from the last buyer, keeps its city and country, then moves
        /// past the end so no row is current and the bound fields are empty before the new values
        /// are written in.
        /// </summary>
        private void btNouveauAcquereur_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                myNav.MoveCurrentToLast();
                var nouveauNum = IncrementNum(tbNumeroAcquereur.Text);
                var ville = tbVille.Text;
                var pays = tbPays.Text;
                // City and country were read before this move because the move clears the bound
                // fields.
                myNav.MoveCurrentToNext();
                codeModif = "A";
                tbNumeroAcquereur.Text = nouveauNum;
                dpDateCreation.SelectedDate = DateTime.Today;
                tbVille.Text = ville;
                tbPays.Text = pays;
                btEnregistrer.IsEnabled = true;
                _F = false;
                _L = false;
                ckbF.IsEnabled = true;
                ckbM.IsEnabled = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Edits typed after this go straight into the bound row; btEnregistrer_Click then sends
        /// the modified rows.
        /// </summary>
        private void btModifAcquereur_Click(object sender, RoutedEventArgs e)
        {
            codeModif = "M";
            btEnregistrer.IsEnabled = true;
            _F = false;
            _L = false;
        }

        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            var msg = "Voulez vous supprimer cet acquereur ?";
            var resultat = MessageBox.Show(msg, "Facture+ : Suppression acquereur", MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (resultat == MessageBoxResult.Yes)
            {
                // The delete uses the number currently shown, and success reloads the tables.
                if (ManipAcquereur('D'))
                {
                    var msgOk = "Acquereur supprimé avec succès !!!";
                    MessageBox.Show(msgOk, "Facture+ : Suppression acquereur", MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }
        }

        private void btImporter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    Filter = "Image Files(*.xls;*.xlsx; *.txt)|*.xls;*.xlsx; *.txt"
                };
                if (dlg.ShowDialog() == true)
                {
                    MessageBox.Show("Un problème est survenu lors de l'importation de votre fichier !!!",
                        "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception)
            {
                MessageBox.Show(
                    "Erreur survenue lors d'importation des données, vérifiez votre format ou faites vous aider par le centre technique de quatetor.",
                    "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Checks the current buyer first, then steps through positions 0 up to the row count until
        /// the number or name equals the search text, ignoring case.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            var indedex = -1;
            var _llng = mesAcquereur.Rows.Count;
            if (tbRecherche.Text != "")
            {
                while (tbNumeroAcquereur.Text.ToUpper() != tbRecherche.Text.ToUpper() &&
                       tbNomAcquereur.Text.ToUpper() != tbRecherche.Text.ToUpper())
                {
                    indedex++;
                    // With 3 rows and no match, positions 0, 1 and 2 are tried, and index 3 stops
                    // the loop with the warning.
                    if (indedex >= _llng)
                    {
                        myNav.MoveCurrentToNext();
                        MessageBox.Show("Aucun acquereur ne correspond à vos données de recherche !!!",
                            "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Warning);
                        break;
                    }
                    myNav.MoveCurrentToPosition(indedex);
                }
            }
            else
            {
                MessageBox.Show("Saisissez un numéro ou un nom de Acquereur d'abord !!!", "Facture+ : Recherche",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            // An empty number means no row is current after moving before the first, so the view
            // goes back to the first row.
            if (tbNumeroAcquereur.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }

        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            // Likewise, moving past the last row goes back to the last.
            if (tbNumeroAcquereur.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }

        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            // Credit, user and licence are passed on, and this window closes.
            var page_Produit = new Produit(_larechage, _Lutilisateur, _NomLicence);
            page_Produit.Show();
            Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var msg = "Voulez vous imprimer le visuel de cet acquereur ?";
                var resultat = MessageBox.Show(msg, "Facture+ : Impression visual", MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (resultat == MessageBoxResult.Yes)
                {
                    var printDialog = new PrintDialog();
                    if (printDialog.ShowDialog() == true)
                    {
                        // The controls that are not data are hidden only for the print of the
                        // whole window, then shown again.
                        cacheImprime();
                        printDialog.PrintVisual(this, "Impression acquereur N°: " + tbNumeroAcquereur.Text);
                        apresImprime();
                    }
                }
            }
            catch (Exception)
            {
                // Restoring here keeps a failed print from leaving the panels hidden.
                apresImprime();
            }
        }

        /// <summary>
        /// Must hide the same controls that apresImprime shows again.
        /// </summary>
        private void cacheImprime()
        {
            wPanelManip.Visibility = Visibility.Hidden;
            wrapPanel1.Visibility = Visibility.Hidden;
            wrapPanel2.Visibility = Visibility.Hidden;
            imgFactureplus.Visibility = Visibility.Hidden;
            lbAcquereur.Visibility = Visibility.Hidden;
            btAcceuil.Visibility = Visibility.Hidden;
            btQuitter.Visibility = Visibility.Hidden;
            lbRecharge.Visibility = Visibility.Hidden;
            btAide.Visibility = Visibility.Hidden;
            label13.Visibility = Visibility.Hidden;//obs
            btImprimer.Visibility = Visibility.Hidden;
            btEnregistrer.Visibility = Visibility.Hidden;
        }

        private void apresImprime()
        {
            wPanelManip.Visibility = Visibility.Visible;
            wrapPanel1.Visibility = Visibility.Visible;
            wrapPanel2.Visibility = Visibility.Visible;
            imgFactureplus.Visibility = Visibility.Visible;
            lbAcquereur.Visibility = Visibility.Visible;
            btAcceuil.Visibility = Visibility.Visible;
            btQuitter.Visibility = Visibility.Visible;
            lbRecharge.Visibility = Visibility.Visible;
            btAide.Visibility = Visibility.Visible;
            label13.Visibility = Visibility.Visible;
            btImprimer.Visibility = Visibility.Visible;
            btEnregistrer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Only "M" and "A" do anything, each after a yes/no confirmation.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "M")
                    {
                        var msg = "Voulez vous porter les modifications sur cet acquereur ?";
                        var resultat = MessageBox.Show(msg, "Facture+ : Modification acquereur", MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

                        if (resultat == MessageBoxResult.Yes)
                        {
                            // The builder generates the update command from the adapter's current
                            // SelectCommand, the buyer query.
                            var cmdbuilder = new OleDbCommandBuilder(MyAdapter);
                            // Only modified rows are sent; added or deleted rows are not saved by
                            // this path.
                            if (dsAcquereur.HasChanges(DataRowState.Modified))
                            {
                                // a DataTable containing the modified rows of mesAcquereur.
                                tbL_change = mesAcquereur.GetChanges(DataRowState.Modified);
                                if (!tbL_change.HasErrors)
                                {
                                    MyAdapter.Update(tbL_change);
                                }
                                // Marks rows unchanged so the next save does not send them again.
                                dsAcquereur.AcceptChanges();
                                var msgOk = "Modification effectuée avec succès !!!";
                                MessageBox.Show(msgOk, "Facture+ : Modification acquereur", MessageBoxButton.OK,
                                    MessageBoxImage.Information);
                                btEnregistrer.IsEnabled = false;
                            }
                        }
                    }
                    if (codeModif == "A")
                    {
                        var msg = "Voulez vous enregistrer cet acquereur ?";
                        var resultat = MessageBox.Show(msg, "Facture+ : Nouveau acquereur", MessageBoxButton.YesNo,
                            MessageBoxImage.Question);

                        if (resultat == MessageBoxResult.Yes)
                        {
                            // Number and name are the only required fields before the insert.
                            if (tbNumeroAcquereur.Text != "" && tbNomAcquereur.Text != "")
                            {
                                if (ManipAcquereur('I'))
                                {
                                    var msgOk = "Acquereur ajouté avec succès !!!";
                                    MessageBox.Show(msgOk, "Facture+ : Nouveau acquereur", MessageBoxButton.OK,
                                        MessageBoxImage.Information);
                                    btEnregistrer.IsEnabled = false;
                                }
                            }
                            else
                            {
                                MessageBox.Show("Un acquereur doit avoir un numéro et un nom au minimum",
                                    "Facture+ : Nouveau acquereur", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
            catch (Exception excte)
            {
                // Unexpected errors show the exception message itself.
                MessageBox.Show(excte.Message, "Facture+ : Enregistrement acquereur",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_rech)
            {
                // Clears the search box's initial text on the first focus only.
                tbRecherche.Text = "";
                _rech = false;
            }
        }

        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter in the search box runs the same search as the button.
                btRechercher_Click(sender, e);
            }
        }

        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {
            // Opens the invoicing window with the same credit, user and licence, then closes this
            // one.
            var page_Sortie = new SortieStock(_larechage, _Lutilisateur, _NomLicence);
            page_Sortie.Show();
            Close();
        }

        private void cbCommercial_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void cbRaisonSociale_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is rebuilt on each focus; clearing first prevents the entries from
                // doubling.
                cbRaisonSociale.Items.Clear();
                cbRaisonSociale.Items.Add("PR  : Particulier");
                cbRaisonSociale.Items.Add("EI  : Entreprise Individuelle");
                cbRaisonSociale.Items.Add("EURL: Entreprise Unipersonnelle à Responsabilité Limitée");
                cbRaisonSociale.Items.Add("SARL: Société Anonyme à Responsabilité Limitée");
                cbRaisonSociale.Items.Add("SA  : Société Anonyme");
                cbRaisonSociale.Items.Add("GIE : Groupement d'Intérêt Economique");
                cbRaisonSociale.Items.Add("SEM : Société d'Economie Mixte");
                cbRaisonSociale.Items.Add("ONG : Organisation Non Gouvernementale");
                cbRaisonSociale.Items.Add("SCP : Société Civile Professionnelle");
                cbRaisonSociale.Items.Add("SAS : Société par Action Simplifiée");
                cbRaisonSociale.Items.Add("SCA : Société en Commandite par Action");
                cbRaisonSociale.Items.Add("SEL : Société d'Exercice Libéral");
            }
            catch (Exception)
            {
            }
        }

        private void cbRaisonSociale_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Compares against the exact item text, two spaces included; any other choice
                // clears and locks the sex fields, since only private persons have one.
                if (cbRaisonSociale.Text != "PR  : Particulier")
                {
                    ckbF.IsChecked = false;
                    ckbM.IsChecked = false;
                    ckbF.IsEnabled = false;
                    ckbM.IsEnabled = false;
                    tbSex.Text = "";
                }
                else
                {
                    ckbF.IsEnabled = true;
                    ckbM.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void cbStatut_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilt on each focus, like the legal-form list.
                cbStatut.Items.Clear();
                cbStatut.Items.Add("Aucun");
                cbStatut.Items.Add("Bronze");
                cbStatut.Items.Add("Argent");
                cbStatut.Items.Add("Or");
                cbStatut.Items.Add("Platinium");
                cbStatut.Items.Add("BlackList");
            }
            catch (Exception)
            {
            }
        }

        private void tbNumeroAcquereur_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // By the first number change the parameter panel is bound, so the header can be
                // filled from it.
                if (contParam)
                {
                    LieParam();
                    contParam = false;
                }
                // Each navigation that changes the number refreshes that buyer's history.
                HistoriqueSortie(tbNumeroAcquereur.Text);
            }
            catch (Exception)
            {
            }
        }
       

        private void tbAdresseL_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Once the second address has been found empty, _F stays true until Nouveau or
                // Modifier resets it, so later typing in the first address keeps overwriting the
                // second.
                _F = tbAdresseLv.Text == "" || _F;
                tbAdresseLv.Text = _F ? tbAdresseL.Text : tbAdresseLv.Text;
            }
            catch (Exception)
            {
            }
        }

        private void tbPrenomAcquereur_LostFocus(object sender, RoutedEventArgs e)
        {
            tbPrenomAcquereur.Text = tbPrenomAcquereur.Text != "" ? tbPrenomAcquereur.Text : "-";
        }

        private void tbSex_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text box and the two check boxes mirror each other: "M" checks M and unchecks F,
            // and any other text unchecks both.
            ckbM.IsChecked = tbSex.Text == "M" ? true : false;
            ckbF.IsChecked = tbSex.Text == "F" ? true : false;
        }

        private void ckbM_Checked(object sender, RoutedEventArgs e)
        {
            // Checking a box writes its letter, which in turn updates the other box through
            // tbSex_TextChanged.
            tbSex.Text = "M";
        }

        private void ckbF_Checked(object sender, RoutedEventArgs e)
        {
            tbSex.Text = "F";
        }

        private void cbRaisonSociale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Unlike the LostFocus handler, a new selection only locks or unlocks the boxes
                // and clears nothing.
                if (cbRaisonSociale.Text != "PR  : Particulier")
                {
                    ckbF.IsEnabled = false;
                    ckbM.IsEnabled = false;
                }
                else
                {
                    ckbF.IsEnabled = true;
                    ckbM.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            // Brings the main window forward before this one closes.
            Application.Current.MainWindow.Activate();
            Close();
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other navigation buttons, this one leaves the current window open.
            var page_Liste = new LesListings(@"q");
            page_Liste.Show();
        }

        #endregion
    }
}
