/*
 * Shows a cash-count form: the user enters a count for each of twelve denominations, and the form
 * shows each amount and their total. The constructor reads the logo path, company address and
 * starting number from the parameter table, then applies them to the window. Printing first asks
 * for confirmation, then raises the displayed number so the printout carries it, and lowers it
 * again if the user says no or an error occurs. When the window unloads, the current number is
 * written back to the parameter table so the next session continues from it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour Billetage.xaml
    /// </summary>
    public partial class Billetage : Window
    {
        /// <summary>
        /// Shared by ChargerBilletage and Window_Unloaded, each of which sets the connection
        /// string, opens the connection and closes it again, including in its catch block.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        DataSet dsBilletage = new DataSet();
        DataTable mesParam = new DataTable();
        DataTable tbL_change = new DataTable();
        /// <summary>
        /// Points the ACE OLEDB provider at the database file bdfbz in the application's base
        /// directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

        /// <summary>
        /// Default logo path, used until ChargerBilletage reads the configured one and as the
        /// fallback in LieParam.
        /// </summary>
        String _cheminLogo = @"Resources\logoToReplace.png";
        String _adresse = "";

        /// <summary>
        /// Current number, read from FactureInitiale, raised or lowered around printing and saved
        /// on unload.
        /// </summary>
        String _numBilletage = "";
        
        // CES VARIABLES CONTIENNENT LES MONTANTS POUR LE CALCUL FINAL
        private float _10M;
        private float _05M;
        private float _02M;
        private float _01M;

        private float _05C;
        /// <summary>
        /// _250 holds the amount for the tbNbr03C box, that is its count × 250; _05C and the other
        /// fields follow their own box names.
        /// </summary>
        private float _250;
        private float _200;
        private float _100;

        private float _050;
        private float _025;
        private float _010;
        private float _005;


        /// <summary>
        /// ChargerBilletage must run before LieParam, because LieParam displays the address and
        /// logo fields that ChargerBilletage fills.
        /// </summary>
        public Billetage()
        {
            InitializeComponent();
            ChargerBilletage();
            
            
            dpBilletage.SelectedDate = DateTime.Today;
            dpVersement.SelectedDate = DateTime.Today;
            
            LieParam();
        }

        /// <summary>
        /// Builds a custom numeric format string whose digit count matches the magnitude of the
        /// value, with spaces as literal thousands separators. For example, 30100 falls under
        /// 100000 and gets "00 000", so 30100.ToString("00 000") gives "30 100"; 5 gets "0" and
        /// prints as "5". precision 0 to 4 appends that many decimal zeros, and any other value
        /// appends five.
        /// </summary>
        public string format(string _chiffre, int precision)
        {
            string tempo = "";
            try
            {
                float _r1 = float.Parse(_chiffre);

                // precision 2 adds ".00", so a value of 1500 gets the format "0 000.00".
                string _prec = (precision == 4) ? ".0000" : (precision == 3) ? ".000" : (precision == 2) ? ".00" : (precision == 1) ? ".0" : (precision == 0) ? "" : ".00000";

                if (_r1 < 10) { tempo = "0" + _prec; }
                else if (_r1 < 100) { tempo = "00" + _prec; }
                else if (_r1 < 1000) { tempo = "000" + _prec; }
                else if (_r1 < 10000) { tempo = "0 000" + _prec; }
                else if (_r1 < 100000) { tempo = "00 000" + _prec; }
                else if (_r1 < 1000000) { tempo = "000 000" + _prec; }
                else if (_r1 < 10000000) { tempo = "0 000 000" + _prec; }
                else if (_r1 < 100000000) { tempo = "00 000 000" + _prec; }
                else if (_r1 < 1000000000) { tempo = "000 000 000" + _prec; }
                else if (_r1 < 10000000000) { tempo = "0 000 000 000" + _prec; }
                else { tempo = "000 000 000 000" + _prec; }


            }
            catch (Exception)
            {
                // If the string does not parse, the result stays empty, and callers' ToString("")
                // then falls back to general formatting.
                MessageBox.Show("Erreur survenue lors de la construction du format d'affichage, vérifiez les données et réessayez", "Facture+ : Construction format affichage", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return tempo;

        }

        /// <summary>
        /// Any exception in the try block, including one from the address label, leads to the
        /// default logo and the relocation message.
        /// </summary>
        public void LieParam()
        {
            try
            {
                    lbAdresse.Content = _adresse.ToUpper();

                // A stored number beginning with "FC" is replaced by "0000000" before it is ever
                // incremented.
                _numBilletage = (_numBilletage.StartsWith("FC")) ? "0000000" : _numBilletage;
                

                // A relative path resolves against the application's location. An unreadable path
                // makes this throw, which sends control to the fallback below.
                imgLogo.Source = new BitmapImage(new Uri(_cheminLogo, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgLogo.Source = new BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// If tb_Param has several rows, the last row's values win. If it has none, or the
        /// connection fails, the fields keep their defaults: the default logo, an empty address and
        /// an empty number.
        /// </summary>
        public void ChargerBilletage()
        {
            try
            {
                String sqlParam = "select * from tb_Param; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Clearing the data set and its relations lets the method run again without
                // keeping rows from an earlier fill.
                dsBilletage.Clear();
                dsBilletage.Relations.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(sqlParam, Conn);

                MyAdapter.Fill(dsBilletage, "tb_Param");
                mesParam = dsBilletage.Tables["tb_Param"];
                Conn.Close();

                foreach (DataRow ligneParam in mesParam.AsEnumerable())
                {
                    _cheminLogo = ligneParam["LogoSociete"].ToString();
                    _adresse = ligneParam["AdresseSociete"].ToString();
                    _numBilletage = ligneParam["FactureInitiale"].ToString();
                }
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        /// <summary>
        /// One handler serves all twelve count boxes; the sender's Name picks the face value. The
        /// amount for that denomination is stored in its field so the total can be rebuilt from
        /// every field.
        /// </summary>
        private void tbNbr_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            double _total = 0;
            string _dformat = "";

            // IsNumeric uses int.Parse, so "2.5", letters or an empty box reset the count to "0".
            // That gives an amount of 0 for that denomination.
            if ((tb.Text == "" || tb.Text == null) || (IsNumeric(tb.Text) == false))
            {
                tb.Text = "0";
            }

            if (tb.Name == "tbNbr10M")
            {
                // For example, a count of 3 gives 30000, formatted with "00 000" as "30 000".
                _10M = float.Parse(tb.Text) * 10000;
                _dformat = format(_10M.ToString(), 0);
                tbMontant10M.Text = _10M.ToString(_dformat);
            }
            if (tb.Name == "tbNbr05M")
            {
                _05M = float.Parse(tb.Text) * 5000;
                _dformat = format(_05M.ToString(), 0);
                tbMontant05M.Text = _05M.ToString(_dformat);
            }
            if (tb.Name == "tbNbr02M")
            {
                _02M = float.Parse(tb.Text) * 2000;
                _dformat = format(_02M.ToString(), 0);
                tbMontant02M.Text = _02M.ToString(_dformat);
            }
            if (tb.Name == "tbNbr01M")
            {
                _01M = float.Parse(tb.Text) * 1000;
                _dformat = format(_01M.ToString(), 0);
                tbMontant01M.Text = _01M.ToString(_dformat);
            }

            if (tb.Name == "tbNbr05C")
            {
                _05C = float.Parse(tb.Text) * 500;
                _dformat = format(_05C.ToString(), 0);
                tbMontant05C.Text = _05C.ToString(_dformat);
            }
            if (tb.Name == "tbNbr03C")
            {
                _250 = float.Parse(tb.Text) * 250;
                _dformat = format(_250.ToString(), 0);
                tbMontant03C.Text = _250.ToString(_dformat);
            }
            if (tb.Name == "tbNbr02C")
            {
                _200 = float.Parse(tb.Text) * 200;
                _dformat = format(_200.ToString(), 0);
                tbMontant02C.Text = _200.ToString(_dformat);
            }
            if (tb.Name == "tbNbr01C")
            {
                _100 = float.Parse(tb.Text) * 100;
                _dformat = format(_100.ToString(), 0);
                tbMontant01C.Text = _100.ToString(_dformat);
            }

            if (tb.Name == "tbNbr050")
            {
                _050 = float.Parse(tb.Text) * 50;
                _dformat = format(_050.ToString(), 0);
                tbMontant050.Text = _050.ToString(_dformat);
            }
            if (tb.Name == "tbNbr025")
            {
                _025 = float.Parse(tb.Text) * 25;
                _dformat = format(_025.ToString(), 0);
                tbMontant025.Text = _025.ToString(_dformat);
            }
            if (tb.Name == "tbNbr010")
            {
                _010 = float.Parse(tb.Text) * 10;
                _dformat = format(_010.ToString(), 0);
                tbMontant010.Text = _010.ToString(_dformat);
            }
            if (tb.Name == "tbNbr005")
            {
                _005 = float.Parse(tb.Text) * 5;
                _dformat = format(_005.ToString(), 0);
                tbMontant005.Text = _005.ToString(_dformat);
            }
            
            
            // Every denomination keeps its last amount, so the total is rebuilt from all twelve on
            // each edit. For example, 3 notes of 10 000 and 4 coins of 25 give 30 100, shown as
            // "30 100 F CFA". The sum is taken in double so totals past 16.7 million keep their units.
            _total = (double)_10M + _05M + _02M + _01M + _05C + _250 + _200 + _100 + _050 + _025 + _010 + _005;
            _dformat = format(_total.ToString(), 0);
            tbTotal.Text = _total.ToString(_dformat) + " F CFA";
        }

        /// <summary>
        /// Clears the box on entry so the user types a fresh count; leaving it empty makes
        /// LostFocus store 0.
        /// </summary>
        private void tbNbr_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            tb.Text = "";
        }




        /// <summary>
        /// Returns true only when double.Parse accepts the string under the current culture.
        /// </summary>
        public bool IsDouble(string leString)
        {
            try
            {
                double nombre = double.Parse(leString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts only strings that int.Parse can read, so decimals and values beyond the int
        /// range return false.
        /// </summary>
        public bool IsNumeric(string leString)
        {
            try
            {
                int nombre = int.Parse(leString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the width of the numeric part by formatting with as many "0" as it had digits. For
        /// example, "0099" becomes "0100", while "999" becomes "1000" because the width can only
        /// grow. On failure the message is shown and the result is an empty string.
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string _ret = "";

            string _zeros = "";
            try
            {


                // An all-digit number is incremented as a whole.
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        _zeros += "0";
                    }
                    int _num = int.Parse(lenum) + 1;
                    _ret = _num.ToString(_zeros);

                }
                else
                {

                    // Counts every non-digit character but treats them as one leading prefix. For
                    // example, "FC0041" has 2 of them, so "FC" is kept and "0041" + 1 is formatted
                    // as "0042", giving "FC0042". If letters appear after digits, the remainder
                    // does not parse and the catch runs. An empty input also fails here.
                    int _nbrAlpha = 0;
                    int _longueur = lenum.Length;
                    foreach (char car in lenum)
                    {
                        if (!Char.IsDigit(car))
                        {

                            _nbrAlpha++;
                        }
                    }

                    for (int i = 0; i < (lenum.Length - _nbrAlpha); i++)
                    {
                        _zeros += "0";
                    }
                    _ret = lenum.Substring(0, _nbrAlpha) + (int.Parse(lenum.Substring(_nbrAlpha, _longueur - _nbrAlpha)) + 1).ToString(_zeros);                    
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _ret;
        }

        /// <summary>
        /// Mirrors IncrementNum with a subtraction. For example, "0100" becomes "0099" and "FC0042"
        /// becomes "FC0041", so an increment followed by a decrement restores the number.
        /// </summary>
        public string DecrementNum(string lenum)
        {
            string _ret = "";
            string _zeros = "";
            try
            {

                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        _zeros += "0";
                    }
                    int _num = int.Parse(lenum) - 1;
                    _ret = _num.ToString(_zeros);
                    // A single "0" would become "-1", which is turned back into "0".
                    _ret = (_ret != "-1") ? _ret : "0";

                }
                else
                {

                    int _nbrAlpha = 0;
                    int _longueur = lenum.Length;
                    foreach (char car in lenum)
                    {
                        if (!Char.IsDigit(car))
                        {

                            _nbrAlpha++;
                        }
                    }

                    for (int i = 0; i < (lenum.Length - _nbrAlpha); i++)
                    {
                        _zeros += "0";
                    }
                    _ret = lenum.Substring(0, _nbrAlpha) + (int.Parse(lenum.Substring(_nbrAlpha, _longueur - _nbrAlpha)) - 1).ToString(_zeros);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Effectuez une recherche de préférence pour ce type de numéro", "Facture+ : Facture précédente", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return _ret;
        }

        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string _msg = "Voulez vous imprimer ce billetage ?";

                MessageBoxResult result = MessageBox.Show(_msg, "Facture+ : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // The number is raised before printing so the printed window shows the new value
                // in tbNum.
                _numBilletage = IncrementNum(_numBilletage);
                tbNum.Text = "N° " + _numBilletage;


                if (result == MessageBoxResult.Yes)
                {
                    PrintDialog pd = new PrintDialog();
                    if (pd.ShowDialog().GetValueOrDefault())
                    {

                        // The button is collapsed while PrintVisual renders the window, so it does
                        // not appear on paper, and is shown again afterwards.
                        btImprimer.Visibility = Visibility.Collapsed;

                        pd.PrintVisual(this, "Impression Billetage");
                        btImprimer.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // Declining undoes the increment done above.
                    _numBilletage = DecrementNum(_numBilletage);
                    tbNum.Text = "N° " + _numBilletage;
                }
            }
            catch (Exception )
            {
                // On any error the increment is undone and the button is made visible again, in
                // case the error came during printing.
                _numBilletage = DecrementNum(_numBilletage);
                tbNum.Text = "N° " + _numBilletage;
                btImprimer.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Persists the current number so the next Billetage window starts from it.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {

                Conn.ConnectionString = StrConn;
                Conn.Open();

                OleDbTransaction myTransaction = Conn.BeginTransaction();

                // There is no WHERE clause, so every row of tb_Param receives the number. OleDb
                // binds "?" parameters by position, so the parameter name given below is not used
                // for matching.
                string _updateStarter = "update tb_Param set FactureInitiale = ?;";

                OleDbCommand myCommand = new OleDbCommand(_updateStarter, Conn, myTransaction);
                myCommand.Parameters.AddWithValue("?", _numBilletage);


                myCommand.ExecuteNonQuery();
                myTransaction.Commit();

                Conn.Close();
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Le numéro de billetage n'a pas pu être enregistré. \nVérifiez si la base n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
