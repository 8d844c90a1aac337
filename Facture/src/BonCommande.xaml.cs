/*
 * Edits, prints and stores purchase orders held in an Access database through OleDb, with all
 * tables filled into one shared DataSet. ChargerDB loads orders, order lines, suppliers and
 * settings into that set. NouveauBonCmd and ModificationBonCmd then load the lines of one order
 * into newLigneBonCmd, show them in the editable grid, and set _manip to 'I' or 'U'. While the
 * grid is edited, cell focus events call AjoutLigneBonCmd, which fills in quantity, price and
 * amount. Saving runs ManipBonCmd, which opens Conn, starts _transact, writes the order row and
 * then calls MiseAJourLigne, which writes the lines and commits or rolls back. documentImpression
 * builds the printed pages from the same newLigneBonCmd.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Documents;

using System.Data.OleDb;
using System.Data;
using System.Linq;
using System.Globalization;

namespace Facture_
{
    public partial class BonCommande : Window
    {
        #region composants de la classe 

        //Déclaration des composants 
        private OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Reused for every query: each fill first replaces SelectCommand, then calls Fill into a
        /// named table of dsBonCmd.
        /// </summary>
        private OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds every table this window reads, under the names given to Fill. Filling a name that
        /// already exists appends rows to that table, which is why the tables are cleared before
        /// they are refilled.
        /// </summary>
        private DataSet dsBonCmd = new DataSet();
        /// <summary>
        /// Each of these fields starts as an empty table. After a fill it is pointed at the
        /// matching table inside dsBonCmd, so clearing the field clears that table.
        /// </summary>
        private DataTable mesBonCmd = new DataTable();
        private DataTable mesLigneBonCmd = new DataTable();
        private DataTable mesFournisseurs = new DataTable();
        /// <summary>
        /// Settings rows; ChargerDB sets them as wpParam's DataContext.
        /// </summary>
        private DataTable mesParam = new DataTable();
        /// <summary>
        /// Lines of the order being created or modified. They are bound to dGItems, read back by
        /// MiseAJourLigne on save and by documentImpression when printing.
        /// </summary>
        private DataTable newLigneBonCmd = new DataTable();
        /// <summary>
        /// Stored lines of the order being modified, as read from the database. MiseAJourLigne
        /// compares them with the grid to choose between update, insert and delete.
        /// </summary>
        private DataTable updateTampon = new DataTable();
        //Declaration de la transaction 
        private OleDbTransaction _transact = null;
        /// <summary>
        /// Points the ACE OLE DB provider at the file bdfbz in the application's base directory.
        /// Every method that opens Conn copies this into Conn.ConnectionString first.
        /// </summary>
        public string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;" + "Data source="+AppDomain.CurrentDomain.BaseDirectory+"\\bdfbz; Jet OLEDB:Database Password=<db-password>;";
      
        /// <summary>
        /// Current mode. 'R' before any action, 'I' after NouveauBonCmd, 'U' after
        /// ModificationBonCmd, 'D' after the delete button. btEnregistrer_Click acts only in 'I'
        /// and 'U'.
        /// </summary>
        private Char _manip = 'R';
        /// <summary>
        /// Result text set by ManipBonCmd and MiseAJourLigne. The button handler shows it after the
        /// call returns, including after a rollback.
        /// </summary>
        private string msgManip = "";
     
        /// <summary>
        /// The order number as it was before editing, so an update can rename an order by matching
        /// on the old number. It is filled by tb_GotFocus and ModificationBonCmd, held quoted while
        /// ManipBonCmd runs, and reset to "" after a save.
        /// </summary>
        private string _numReference = "";

        //Compteurs de la Datagrid
        private int NumLignF = 0;
        /// <summary>
        /// Row of the grid being filled. NumLignF counts the rows AjoutLigneBonCmd has started, so
        /// reaching it means a new row.
        /// </summary>
        private int indexLigne = 0;
        /// <summary>
        /// Index of the selected grid row, found from its container in AjoutLigneBonCmd.
        /// </summary>
        private int le_row = 0;

        /// <summary>
        /// Name, quantity and price read from the selected grid row. They are kept between calls of
        /// AjoutLigneBonCmd.
        /// </summary>
        private string nomA = "";
        private string QntC = "0";
        private string Prix = "0";

        /// <summary>
        /// Set by NouveauBonCmd so that the first focus on the grid selects its first row;
        /// dGItems_GotFocus clears it.
        /// </summary>
        private bool gridFoc = false;
        /// <summary>
        /// Row that DgCell_LostKeyboardFocus moves to after the amount column.
        /// </summary>
        private int _indexAjout = 0;
        /// <summary>
        /// Precision given to format when amounts are printed; at 0 the formats carry no decimal
        /// part.
        /// </summary>
        private int _decimal = 0;
        /// <summary>
        /// True once an order is open for input. Until then the grid's cell focus handlers do not
        /// call AjoutLigneBonCmd.
        /// </summary>
        private bool manip = false;
        /// <summary>
        /// When true, NouveauBonCmd proposes the number after the last stored order instead of
        /// leaving it blank.
        /// </summary>
        private bool _facAuto = true;
        public int _larechage = 2;
        /// <summary>
        /// Lets LieParam load the logo once. AjoutLigneBonCmd and RechercheBonCmd also clear it so
        /// later calls skip the load.
        /// </summary>
        private bool alertLogo = true;
        /// <summary>
        /// tbNomS_TextChanged calls LieParam only while this is true. It is cleared after the first
        /// call and by AjoutLigneBonCmd and RechercheBonCmd.
        /// </summary>
        private bool contParam = true;
        lesUsers _Lutilisateur = new lesUsers();
        /// <summary>
        /// Looked up by article name: QuelQuantite and QuelPrix fill empty grid cells, and QuelNum
        /// gives the article number written with each line.
        /// </summary>
        lesArticlesBC _article = new lesArticlesBC();

        /// <summary>
        /// Address, phone and email lines built by LieParam for the printed header.
        /// </summary>
        private string _lecourier;
        private string _letefon;
        private string _leimail;
        /// <summary>
        /// Text printed at the foot of each page. LieParam replaces it from _NomLicence.
        /// </summary>
        string _theLicence = "Version d'évaluation";
        private string _NomLicence = "";

        #endregion
        /// <summary>
        /// Keeps the licence name for LieParam and loads all tables before the window is used.
        /// </summary>
        public BonCommande(string Nomlicence)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _NomLicence = Nomlicence;
            ChargerDB();
        }
        /// <summary>
        /// Starts with printing disabled and an empty licence name, so LieParam prints an empty
        /// footer text.
        /// </summary>
        public BonCommande()
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            btImprimer.IsEnabled = false;
            ChargerDB();
        }
        #region Parametres de l'application
        /// <summary>
        /// Copies the settings text boxes into the header labels of the window and into the strings
        /// used when printing. Each of the two parts has its own try, so a failed logo does not
        /// stop the labels from being set.
        /// </summary>
        public void LieParam()
        {
            //charger le logo 
            try
            {
                if (alertLogo)
                {
                    // tblogo.Text is read as a file path or URI. Any failure to build the image
                    // goes to the catch, which shows a bundled image and tells the user to set the
                    // path again.
                    imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
                    alertLogo = false;
                }

            }
            catch (Exception) {
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            //Lier les infos societé
            try
            {
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();
                if (tbRaisonS.Text != "")
                { 
                    // Raison sociale is read as a 4-character form, a separator, then the rest:
                    // "SARL Nom" shows "SARL" with tooltip "Nom". A text of 4 characters or fewer
                    // is shown whole, with an empty tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }
                // Optional parts get their label and comma only when filled, e.g. an empty fax
                // adds nothing to lbTelephone.
                string _gsm = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                string _fax = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                string _email = tbEmailS.Text != "" ? ", Email : " + tbEmailS.Text : "";

                // Shows a placeholder label when no address is set.
                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + _email;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + _gsm + _fax;
                
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;
                // Print versions of the same data. Unlike the labels, the phone line always
                // contains the "Fax" label, even when the fax is empty.
                _lecourier = "BP : " + tbBPS.Text + ", " + tbVilleS.Text + " - " + tbPaysS.Text ;
                _letefon = "Tel : " + tbTel1S.Text + ", Fax : " + tbFaxS.Text;
                _leimail = "Email : " + tbEmailS.Text;

                if (_NomLicence.StartsWith("Licence"))
                {
                    // Keeps the text after the first '|', e.g. "Licence|Nom" becomes "Nom". With
                    // no '|', IndexOf gives -1 and the whole text is kept. _NomLicence keeps the
                    // full name.
                    _theLicence = "Utilisation strictement réservée à" + _NomLicence.Substring(_NomLicence.IndexOf('|') + 1);
                }
                else
                {
                    _theLicence = _NomLicence;
                }
            }
            catch (Exception) { MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Error); } 

        }
        #endregion
        #region Implémentation des méthodes principales sur les données
        //Méthode de numero automatique
        public string IncrementNum(string lenum)
        {
            // Adds one to a number while keeping its width and prefix. An all-digit text uses a
            // zero mask as long as itself: "0099" gives mask "0000" and 100, written "0100". A
            // longer result is not cut: "99" gives "100". On failure it returns "".
            string numero = "";
            string numero2 = "";
            try
            {
                // IsNumeric fails on text that does not fit an int, such as "12345678901". That
                // text goes to the prefix branch, whose int.Parse fails as well, so the message is
                // shown.
                if (IsNumeric(lenum))
                {
                    for (int I = 0; I < lenum.Length; I++)
                    {
                        numero2 = numero2 + "0";
                    }
                    int num = int.Parse(lenum) + 1; numero = num.ToString(numero2);
                }
                else
                {
                    // Counts every non-digit in the text and treats that count as the length of a
                    // prefix. "BC007" gives a prefix "BC" of 2 and digits "007", so the result is
                    // "BC008". A non-digit after the digits, as in "B1C2", leaves "C2" to parse
                    // and ends in the message. An empty text also fails here.
                    int ndeb = 0; int ncouper = lenum.Length; foreach (Char c in lenum) { if (!Char.IsDigit(c)) { ndeb++; } }
                    for (int I = 0; I < lenum.Length - ndeb; I++) { numero2 = numero2 + "0"; }
                    numero = lenum.Substring(0, ndeb) + (int.Parse(lenum.Substring(ndeb, ncouper - ndeb)) + 1).ToString(numero2);
                }
            }
            catch (Exception) { MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Error); }
            return numero;
        }
        //Méthode de Format caractères number
        public bool IsNumeric(string leString)
        {
            try { int IsNum = int.Parse(leString); return true; }
            catch (Exception) { return false; }

        }
        //Méthode de Format caractères number
        public bool IsDouble(string leString)
        {
            // Checks that the text parses as a double in the current culture. documentImpression
            // uses it before parsing prices and amounts.
            try { double IsNum = double.Parse(leString); return true; }
            catch (Exception) { return false; }

        }
        //Méthode de formatage des chiffres
        public string format(string _chiffre, int precision)
        {
            // Builds a custom format string, not a formatted number. Its literal spaces fall
            // between groups of three digits, so 25000 gets "00 000" and prints as "25 000". If
            // parsing fails, "" is returned, and ToString("") falls back to the general format.
            string _fchiffre = "";
            try
            {
                //Convertir en float
                float leChiffre = float.Parse(_chiffre);
                //Determiner le foramt de précision
                string laPrecision = "";
                // Gives 0 to 4 decimals. Any other precision, including a negative one, gives 5.
                switch (precision)
                {
                    case 1: laPrecision = ".0"; break;
                    case 2: laPrecision = ".00"; break;
                    case 3: laPrecision = ".000"; break;
                    case 4: laPrecision = ".0000"; break;
                    case 0: laPrecision = ""; break;
                    default: laPrecision = ".00000"; break;
                }
                //Déterminer le format
                if (leChiffre < 10) { _fchiffre = "0" + laPrecision; }
                else if (leChiffre < 100) { _fchiffre = "00" + laPrecision; }
                else if (leChiffre < 1000) { _fchiffre = "000" + laPrecision; }
                else if (leChiffre < 10000) { _fchiffre = "0 000" + laPrecision; }
                else if (leChiffre < 100000) { _fchiffre = "00 000" + laPrecision; }
                else if (leChiffre < 1000000) { _fchiffre = "000 000" + laPrecision; }
                else if (leChiffre < 10000000) { _fchiffre = "0 000 000" + laPrecision; }
                else if (leChiffre < 100000000) { _fchiffre = "00 000 000" + laPrecision; }
                else if (leChiffre < 1000000000) { _fchiffre = "000 000 000" + laPrecision; }
                else if (leChiffre < 10000000000) { _fchiffre = "0 000 000 000" + laPrecision; }
                else { _fchiffre = "000 000 000 000" + laPrecision; }

            }
            catch (System.Exception) { MessageBox.Show("Erreur survenue lors de la construction du format d'affichage, vérifiez les données et réessayez", "Facture+ : Construction format affichage", MessageBoxButton.OK, MessageBoxImage.Error); }
            return _fchiffre;
        }
        //Méthode de numero automatique decrementer
        public string DecrementNum(string lenum)
        {
            // Mirror of IncrementNum: "BC010" gives "BC009" and "0100" gives "0099". On failure it
            // returns "" with its own message.
            string numero = "";
            string numero2 = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    for (int I = 0; I < lenum.Length; I++)
                    {
                        numero2 = numero2 + "0";
                    }
                    int num = int.Parse(lenum) - 1; numero = num.ToString(numero2);
                    // Only the text "-1" is caught, which happens when the input is the single
                    // digit "0". Then the result stays "0".
                    numero = (numero != "-1") ? numero : "0";
                }
                else
                {
                    int ndeb = 0; int ncouper = lenum.Length; foreach (Char c in lenum) { if (!Char.IsDigit(c)) { ndeb++; } }
                    for (int I = 0; I < lenum.Length - ndeb; I++) { numero2 = numero2 + "0"; }
                    numero = lenum.Substring(0, ndeb) + (int.Parse(lenum.Substring(ndeb, ncouper - ndeb)) - 1).ToString(numero2);
                }
            }
            catch (Exception) { MessageBox.Show("Effectuez une recherche de préférence pour ce type de numéro", "Facture+ : Facture précédente", MessageBoxButton.OK, MessageBoxImage.Error); }
            return numero;
        }
        //Méthode de chargement des données de la database
        public void ChargerDB()
        {
            try
            {
                // Reads whole tables: the in-memory searches in NouveauBonCmd and RechercheBonCmd
                // see only what was stored at the time of this load.
                string _reqBonCmd = " select * from tb_BonCommande; ";
                string _reqLigneBonCmd = " select * from tb_LigneBonCmd; ";
                string _reqFournisseur = " select * from R_Fournisseur order by NumeroFournisseur; ";
                string _reqParam = "select * from tb_Param; ";

                //Intégration des données en table
                Conn.ConnectionString = StrConn; Conn.Open();
                // Empties every table in the set, including the working tables filled by the other
                // methods. The fills below therefore do not add a second copy of each row, and the
                // grid bound to newLigneBonCmd also empties.
                dsBonCmd.Clear();

                // Detaches the combo from the supplier view while its table is being refilled.
                cbFournisseur.ItemsSource = null;

                MyAdapter.SelectCommand = new OleDbCommand(_reqBonCmd, Conn);
                MyAdapter.Fill(dsBonCmd, "tb_BonCommande");
                mesBonCmd = dsBonCmd.Tables["tb_BonCommande"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqLigneBonCmd, Conn);
                MyAdapter.Fill(dsBonCmd, "tb_LigneBonCmd");
                mesLigneBonCmd = dsBonCmd.Tables["tb_LigneBonCmd"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqFournisseur, Conn);
                MyAdapter.Fill(dsBonCmd, "tb_Fournisseur");
                mesFournisseurs = dsBonCmd.Tables["tb_Fournisseur"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqParam, Conn);
                MyAdapter.Fill(dsBonCmd, "tb_Param");
                mesParam = dsBonCmd.Tables["tb_Param"];

                Conn.Close();


                // The settings panel gets the tb_Param rows, and LieParam reads the text boxes
                // inside it.
                wpParam.DataContext = mesParam;

                //Lier les contrôles du bon de commande 
                cbFournisseur.ItemsSource = mesFournisseurs.AsDataView();
                // Resets the three payment modes; cbMod_GotFocus rebuilds the same list each time
                // the combo gets focus.
                cbModeReglement.Items.Clear();

                cbModeReglement.Items.Add("Virement");
                cbModeReglement.Items.Add("Chèque");
                cbModeReglement.Items.Add("Cash");

            }
            catch (Exception) { Conn.Close(); MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error); }
             
        }
        //Méthode pour l'ajout d'un nouvel Bon de commande
        private void NouveauBonCmd()
        {
            // Prepares an empty order: proposes its number, gives the grid an empty line table,
            // resets the row counters and switches to mode 'I'. On any error it only closes the
            // connection.
            try
            {
                //Traiter le numéro du bon de commande (incrémenter le dernier numéro enregistré)

                string lastNum2 = "";
                if (_facAuto)
                {
                    // Reloads first so that the last number comes from the database as it is now.
                    ChargerDB();
                    // Takes the order with the highest NumControle, i.e. the last one inserted,
                    // not the highest order number. On an empty tb_BonCommande no row matches, the
                    // last number stays "" and IncrementNum shows its message and leaves the number
                    // blank to be typed.
                    var benumm = mesBonCmd.AsEnumerable().Select(num => num.Field<int>("NumControle")).DefaultIfEmpty().Max();
                    // If several rows share that NumControle, the loop keeps the last one listed.
                    var benum = from d in mesBonCmd.AsEnumerable() where d.Field<int>("NumControle") == benumm select new { NumBonCmd = d.Field<string>("NumeroBonCmd") };
                    foreach (var item2 in benum)
                    {
                        lastNum2 = item2.NumBonCmd.ToString();
                    }

                    tbNumeroBonCmd.Text = IncrementNum(lastNum2);
                }
                else
                {
                    tbNumeroBonCmd.Text = "";
                }
                //car le documment attache les tables à la variable 
                string _reqLigneInit = " select * from tb_LigneBonCmd where NumeroBonCmd=?; ";
                // Fill still creates the table and its columns when no line matches the new
                // number. That gives the grid an empty table with the columns of tb_LigneBonCmd to
                // edit.
                Conn.ConnectionString = StrConn; Conn.Open();
                // Clears whichever table newLigneBonCmd currently points to, so the Fill below
                // does not append to old rows.
                newLigneBonCmd.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_reqLigneInit, Conn);
                // OleDb binds parameters by position, so this value fills the single "?" whatever
                // name it is given.
                MyAdapter.SelectCommand.Parameters.AddWithValue("NumeroBonCmd", tbNumeroBonCmd.Text);
                MyAdapter.Fill(dsBonCmd, "_newLing");
                newLigneBonCmd = dsBonCmd.Tables["_newLing"];
                Conn.Close();

                //Initialiser les composants 
                dpDateBonCmd.SelectedDate = DateTime.Today;

                // Selects the first supplier. btEnregistrer_Click refuses index 0, so another
                // entry must be chosen before saving.
                cbFournisseur.SelectedIndex = 0;

                dGItems.ItemsSource = newLigneBonCmd.AsDataView();
                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;

                // Sets insert mode; the delete button and ModificationBonCmd are the only other
                // places in the class that change it.
                _manip = 'I';

                NumLignF = 0;
                indexLigne = 0;
                manip = true;
                // Lets dGItems_GotFocus select the first row on the next focus.
                gridFoc = true;
                _indexAjout = 0;
                cbFournisseur.Focus();
                btEnregistrer.IsEnabled = true;

            }
            catch (Exception) { Conn.Close(); }

        }
        //Méthodes pour rechercher et modifier un bon de commande 
        private void ModificationBonCmd()
        {
            try
            {
                //Récupérer le numéro de référence du bon de commande en cours
                _numReference = (_numReference != "") ? _numReference : tbNumeroBonCmd.Text;
                // Right after a creation the old and new numbers are the same, so the box's text
                // is used.
                _numReference = (_manip == 'I') ? tbNumeroBonCmd.Text : _numReference;

                //car le documment attache les tables à la variable 
                string _reqLigneInit = " select * from tb_LigneBonCmd where NumeroBonCmd=?; ";
                string _reqLigneInMod = " select * from tb_LigneBonCmd where NumeroBonCmd=?; ";
                string _reqBonCmdMod = " select * from tb_BonCommande where NumeroBonCmd=?; ";

                Conn.ConnectionString = StrConn; Conn.Open();
                newLigneBonCmd.Clear();
                updateTampon.Clear();
                //J'applique les requêtes
                MyAdapter.SelectCommand = new OleDbCommand(_reqLigneInit, Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("NumeroBonCmd", tbNumeroBonCmd.Text);
                MyAdapter.Fill(dsBonCmd, "_newLng");
                newLigneBonCmd = dsBonCmd.Tables["_newLng"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqLigneInMod, Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("NumeroBonCmd", _numReference);
                MyAdapter.Fill(dsBonCmd, "_tampon");
                updateTampon = dsBonCmd.Tables["_tampon"];

                // Clears the header table from an earlier modification, so Fill leaves only this
                // order's row in it.
                if (dsBonCmd.Tables.Contains("_Modifarr")) dsBonCmd.Tables["_Modifarr"].Clear();
                MyAdapter.SelectCommand = new OleDbCommand(_reqBonCmdMod, Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("NumeroBonCmd", _numReference);
                MyAdapter.Fill(dsBonCmd, "_Modifarr");
                Conn.Close();

                //Initialiser les composants 

                dGItems.ItemsSource = newLigneBonCmd.AsDataView();
                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;

                // Both header panels bind to the single header row of the order.
                wPanelFournisseur.DataContext = dsBonCmd.Tables["_Modifarr"].AsDataView();
                wpInfoplus.DataContext = dsBonCmd.Tables["_Modifarr"].AsDataView();

                //recuperer le numero
                string mcli = cbFournisseur.Text; cbFournisseur.ItemsSource = mesFournisseurs.AsDataView();
                cbFournisseur.DisplayMemberPath = "Fournisseur"; int icli = 0;

                foreach (DataRow dClient in mesFournisseurs.AsEnumerable())
                {
                    if (dClient["Fournisseur"].ToString() == mcli) { break; }
                    icli++;
                }
                cbFournisseur.SelectedIndex = icli; 

                // From here a save runs as an update matched on _numReference.
                _manip = 'U';
                manip = true;
                NumLignF = 0;
                indexLigne = 0;

                btEnregistrer.IsEnabled = true;
                btImprimer.IsEnabled = true;
            }
            catch (Exception er) { Conn.Close(); MessageBox.Show(er.Message, "Facture+ : Modification bon de commande", MessageBoxButton.OK, MessageBoxImage.Error); }

        }
        //Méthode pour formater les cellules de datagrid
        public void SetCellValue(int row, int col, String valeur)
        {
            try
            {
                // ContainerFromItem returns null for a row that has no generated container, such
                // as one scrolled out of view under virtualization. The exception that follows is
                // swallowed, so nothing is written.
                System.Windows.Controls.DataGridRow rw = (System.Windows.Controls.DataGridRow)(dGItems.ItemContainerGenerator.ContainerFromItem(dGItems.Items[row]));
                DataRowView dt = (DataRowView)rw.Item;
                // col is a position in the row's columns, as select * returned them: 0 for the
                // line number, 3, 4 and 5 for quantity, price and amount as used by
                // AjoutLigneBonCmd.
                dt[col] = valeur;
            }
            catch (Exception) { }
        }
        //Méthode pour écrire une valeur numérique dans une requête
        private static string NombreSql(string valeur)
        {
            // Expects a dot as decimal separator; callers first replace commas, so "1,5" arrives
            // as "1.5" and comes back "1.5". Text such as "abc" throws, and the caller's catch
            // rolls back the transaction.
            return double.Parse(valeur, NumberStyles.Float, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }
        //Méthode pour vérifier la float
        public bool IsFloat(string leString)
        {
            // In a culture whose decimal separator is a comma, "2.5" and "2,5" both pass.
            try { float.Parse(leString.Replace(".", ",")); return true; }
            catch (Exception) { return false; }
        }
        //Méthode pour l'ajout des lignes du bon de commande
        public void AjoutLigneBonCmd()
        {
            // Once input starts, later changes in the settings boxes no longer rerun LieParam or
            // reload the logo.
            contParam = false; alertLogo = false;
            try
            {
                // When the current row reaches the count of rows started, the row is new: the
                // cached values are reset and the count grows by one.
                if (indexLigne >= NumLignF)
                {
                    nomA = ""; QntC = "0"; Prix = "0"; le_row = 0;
                    NumLignF++;
                }
                // Numbers the row from its index using indexLigne from the previous call, before
                // the selection is read below.
                SetCellValue(indexLigne, 0, (indexLigne + 1).ToString());
                //Choisir et modifier l'item correspondant à la ligne de produit saisi
                foreach (DataRowView row in dGItems.SelectedItems)
                {
                    nomA = row["NomArticle"].ToString();
                    QntC = row["QuantiteArticle"].ToString();
                    Prix = row["PrixAccord"].ToString();

                    System.Windows.Controls.DataGridRow r = (System.Windows.Controls.DataGridRow)(dGItems.ItemContainerGenerator.ContainerFromItem(row));
                    le_row = dGItems.ItemContainerGenerator.IndexFromContainer(r);
                    indexLigne = le_row;
                    break;
                }
                //Verifier si j'ai un nom de produit pour afficher le reste des données si pas vide 

                if (!string.IsNullOrEmpty(nomA))
                {
                    // An empty quantity is taken from the article data, and a "0" found there
                    // becomes "1". An empty price is also taken from the article data, and both
                    // are written back to the grid.
                    if (string.IsNullOrEmpty(QntC)) { QntC = _article.QuelQuantite(nomA); QntC = (QntC == "0") ? "1" : QntC; SetCellValue(le_row, 3, QntC); }
                    if (string.IsNullOrEmpty(Prix)) { Prix = _article.QuelPrix(nomA); SetCellValue(le_row, 4, Prix); }
                    // Amount is quantity times price in float: quantity "3" and price "250" give
                    // "750", written to column 5.
                    if (!string.IsNullOrEmpty(Prix) && IsFloat(QntC) && IsFloat(Prix))
                    {
                        string tchiffre = (float.Parse(QntC) * float.Parse(Prix)).ToString();
                        SetCellValue(le_row, 5, tchiffre);
                    }


                }
                

            }
            catch (Exception) { }
        }
        //Méthodes pour la manip
        public void ManipBonCmd(char laManip)
        {
            // Kept so the catch can restore the number unquoted after a failed attempt.
            string _numRefAvant = _numReference;
            try
            {
                Conn.ConnectionString = this.StrConn; Conn.Open();
                //Le commit sous oledb implique une transattion (debut (save-> open) et (fin commit-> rollback))
                _transact = Conn.BeginTransaction();
                String cmd = "";
                // Each text value is quoted with inner quotes doubled, so O'Neil is written as
                // 'O''Neil'.
                String _numRef = "'" + tbNumeroBonCmd.Text.Replace("'", "''") + "'";
                // Holds the quoted old number for the WHERE of update and delete, or the new
                // number when no old one is known.
                _numReference = _numReference != "" ? "'" + _numReference.Replace("'", "''") + "'" : _numRef;

                //Creation des variables pour la sauvegarde
                if (laManip != 'D')//Differentes de suppression
                {
                    // Reads the supplier number from column 0 of the mesFournisseurs row at the
                    // combo's selected position.
                    string _numFournisseur = "'" + mesFournisseurs.Rows[cbFournisseur.SelectedIndex][0].ToString().Replace("'", "''") + "'";
                    string _fournisseur = "'" + cbFournisseur.Text.Replace("'", "''") + "'";
                    // Dates are sent as the picker's displayed text. An empty picker gives the
                    // text '' and is replaced by null.
                    string _dBLF = "'" + dpDateBonCmd.Text.Replace("'", "''") + "'"; _dBLF = (_dBLF != "''") ? _dBLF : "null";

                    string _adresseLiv = "'" + tbAdresseLivraison.Text.Replace("'", "''") + "'";
                    string _dateLiv = "'" + dpDateLivraison.Text.Replace("'", "''") + "'"; _dateLiv = (_dateLiv != "''") ? _dateLiv : "null";

                    string _ordonnateur = "'" + tbOrdonnateur.Text.Replace("'", "''") + "'";
                    string _emisseur = "'" + tbEmisseur.Text.Replace("'", "''") + "'";
                    string _modeReglement = "'" + cbModeReglement.Text.Replace("'", "''") + "'";
                    string _dateReglement = "'" + dpDateReglement.Text.Replace("'", "''") + "'";  _dateReglement = (_dateReglement != "''") ? _dateReglement : "null";
             

                    if (laManip == 'I')
                    {
                        cmd = "insert into tb_BonCommande (NumeroBonCmd, NumeroFournisseur, Fournisseur, DateBonCmd, AdresseLivraison, DateLivraison, Ordonnateur, Emisseur, ModeReglement, DateReglement ) values (" + _numRef + "," + _numFournisseur + "," + _fournisseur + "," + _dBLF + "," + _adresseLiv + "," + _dateLiv + "," + _ordonnateur + "," + _emisseur + "," + _modeReglement + "," + _dateReglement + ");";
                    }
                    if (laManip == 'U')
                    {
                        // Sets NumeroBonCmd to the new number where it equals the old one, so this
                        // statement also renames the order. Observation is emptied on every
                        // update.
                        cmd = "update tb_BonCommande set NumeroBonCmd=" + _numRef + ", NumeroFournisseur=" + _numFournisseur + ", Fournisseur=" + _fournisseur + ", DateBonCmd=" + _dBLF + ", AdresseLivraison=" + _adresseLiv + ", DateLivraison=" + _dateLiv + ", Ordonnateur=" + _ordonnateur + ", Emisseur=" + _emisseur + ", ModeReglement=" + _modeReglement + ", DateReglement=" + _dateReglement + ", Observation='' where NumeroBonCmd=" + _numReference + "; ";
                        msgManip = "Modification validée avec succès...";
                    }

                }
                // Lines are deleted before their order, inside the same transaction, so both go or
                // neither does.
                if (laManip == 'D')
                {
                    string cmd2 = "delete from tb_LigneBonCmd where NumeroBonCmd=" + _numReference + "; ";//Execute le premier
                    OleDbCommand cm2 = new OleDbCommand(cmd2, Conn, _transact); cm2.ExecuteNonQuery();

                    cmd = "delete from tb_BonCommande where NumeroBonCmd=" + _numReference + "; ";//Execute le deuxième
                    msgManip = "Bon de commande supprimé avec succès...";

                }

                // Runs the insert, update or delete of the order row built above.
                OleDbCommand cm = new OleDbCommand(cmd, Conn, _transact); cm.ExecuteNonQuery();
                //Execution des autres requêtes sur les lignes
                MiseAJourLigne(laManip);
                Conn.Close();
                // Reached even when MiseAJourLigne rolled back, since that method catches its own
                // errors. msgManip then carries the reason.
                _numReference = "";
            }
            catch (Exception er)
            {
                // Closing the connection rolls back a transaction that is still pending, so
                // nothing from this attempt is kept. The stored number goes back unquoted for the
                // next try.
                Conn.Close(); _numReference = _numRefAvant;
                // The button handler shows msgManip after this box, so a failure shows two
                // messages.
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de le bon de commande existent déjà. \n Vérifiez vos données et réessayez…";
                MessageBox.Show(er.Message, "Facture+ : Mise à jour bon de commande", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //Mise à jour des lignes du bon de commande et validation de la transaction
        public void MiseAJourLigne(char laManip)
        {
            try
            {
                // Cleared by the first line without an article number or quantity. That stops the
                // loop, and the whole transaction, including the order row written by ManipBonCmd,
                // is rolled back.
                bool lignesValides = true;

                //sauvegardes tableau de modif
                if (laManip == 'I')
                {
                    // An order with no lines leaves this flag true, so its row is committed alone.
                    foreach (DataRow dR in newLigneBonCmd.AsEnumerable())
                    {
                        string argNom = dR["NomArticle"].ToString();
                        // An empty result is treated as an unknown article and fails the line.
                        string argNum = _article.QuelNum(argNom);

                        // Commas become dots so NombreSql can read the quantity in the invariant
                        // culture.
                        string argQ = dR["QuantiteArticle"].ToString().Replace(",", ".");

                        if (argNum != "" && argQ != "")
                        {
                            //Sauvegarde de la ligne du bon de commande  
                            string _numeroLigne = "'" + dR["NumeroLigne"].ToString().Replace("'", "''") + "'";
                            string _numFact = "'" + tbNumeroBonCmd.Text.Replace("'", "''") + "'";
                            string _prixAccord = "'" + dR["PrixAccord"].ToString().Replace("'", "''") + "'";
                            string _montantAccord = "'" + dR["MontantAccord"].ToString().Replace("'", "''") + "'";
                            argNom = "'" + argNom.Replace("'", "''") + "'";
                            argNum = "'" + argNum.Replace("'", "''") + "'";
                            argQ = NombreSql(argQ);
                            

                            string rqt = "insert into tb_LigneBonCmd (NumeroLigne, NumeroArticle, NomArticle, QuantiteArticle, PrixAccord, MontantAccord, NumeroBonCmd ) values (" + _numeroLigne + "," + argNum + "," + argNom + "," + argQ + "," + _prixAccord + "," + _montantAccord + "," + _numFact + ");";
                            OleDbCommand r = new OleDbCommand(rqt, Conn, _transact);
                            r.ExecuteNonQuery();
                            msgManip = "Bon de commande enregistré avec succès...";
                        }
                        else
                        {
                            msgManip = "La quatité du stock à commander est obligatoire...";
                            lignesValides = false;
                            break;
                        }
                    }
                }

                //modif de chaque ligne
                if (laManip == 'U')
                {
                    //commencer par nettoyer le tableau de la session
                    newLigneBonCmd.AcceptChanges();
                    //traitement des updates
                    foreach (DataRow r2 in newLigneBonCmd.Rows)
                    {
                        bool ligneExistante = false;
                        string argNom = r2["NomArticle"].ToString();
                        string argNum = _article.QuelNum(argNom);
                        string argQ = r2["QuantiteArticle"].ToString().Replace(",", ".");

                            if (argNum != "" && argQ != "")
                            {
                                string Acum = "";
                                string AnumLigne = "";
                                string AnumFact = "";

                                if (!ligneExistante)
                                {
                                    foreach (DataRow r5 in updateTampon.AsEnumerable())
                                    {
                                        // A grid row matches a stored row when both NumControle
                                        // and article name agree. A row added in the grid has an
                                        // empty NumControle and is inserted. An existing row whose
                                        // article was changed is inserted as new, and its old
                                        // version is deleted further down.
                                        if (r5["NumControle"].ToString() == r2["NumControle"].ToString() && r5["NomArticle"].ToString() == r2["NomArticle"].ToString()) { Acum = r5["NumControle"].ToString(); AnumLigne = r5["NumeroLigne"].ToString(); AnumFact = r5["NumeroBonCmd"].ToString(); ligneExistante = true; break; }

                                    }

                                }

                                string _numeroLigne = "'" + r2["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                string _numFact = "'" + tbNumeroBonCmd.Text.Replace("'", "''") + "'";
                                string _prixAccord = "'" + r2["PrixAccord"].ToString().Replace("'", "''") + "'";
                                string _montantAccord = "'" + r2["MontantAccord"].ToString().Replace("'", "''") + "'";
                                argNom = "'" + argNom.Replace("'", "''") + "'";
                                argNum = "'" + argNum.Replace("'", "''") + "'";
                                argQ = NombreSql(argQ);

                                //Ligne existante : mise à jour, sinon insertion
                                if (ligneExistante)
                                {
                                   
                                    string bonnNum = "'" + AnumFact.Replace("'", "''") + "'";
                                    string bonnLigne = "'" + AnumLigne.Replace("'", "''") + "'";
                                    // Matches on the stored number, line number and NumControle,
                                    // and writes the current number, so kept lines follow a
                                    // renamed order.
                                    string rqt2 = "update tb_LigneBonCmd  set NumeroLigne=" + _numeroLigne + ", NumeroArticle=" + argNum + ", NomArticle=" + argNom + ", QuantiteArticle=" + argQ + ", PrixAccord=" + _prixAccord + ", MontantAccord=" + _montantAccord + ", NumeroBonCmd=" + _numFact + " where NumeroBonCmd=" + bonnNum + " and NumeroLigne=" + bonnLigne +" and NumControle =" + Acum + ";";
                                    OleDbCommand r3 = new OleDbCommand(rqt2, Conn, _transact);
                                    r3.ExecuteNonQuery();

                                }
                                else
                                {
                                    string rqt = "insert into tb_LigneBonCmd (NumeroLigne, NumeroArticle, NomArticle, QuantiteArticle, PrixAccord, MontantAccord, NumeroBonCmd ) values (" + _numeroLigne + "," + argNum + "," + argNom + "," + argQ + "," + _prixAccord + "," + _montantAccord + "," + _numFact + ");";
                                    OleDbCommand r = new OleDbCommand(rqt, Conn, _transact);
                                    r.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                msgManip = "La quatité du stock réel est obligatoire...";
                                lignesValides = false;
                                break;
                            }

                        

                    }
                    //traitement des suppressions de lignes si besoin 
                    if (lignesValides)
                    {

                        // Any stored row with no grid row of the same NumControle and name is
                        // deleted. This part runs only when every line was valid.
                        foreach (DataRow dr2 in updateTampon.AsEnumerable())
                        {
                            bool supprOk = true;
                            //Verifier si la ligne a été supprimée
                            foreach (DataRow dr3 in newLigneBonCmd.AsEnumerable())
                            {
                                if (dr3["NumControle"].ToString() == dr2["NumControle"].ToString() && dr3["NomArticle"].ToString() == dr2["NomArticle"].ToString()) { supprOk = false; break; }
                            }

                            if (supprOk)
                            {
                                string numControle = dr2["NumControle"].ToString();

                                string _numeroLigne = "'" + dr2["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                // Unmatched rows were not touched by the loop above, so they still
                                // carry their stored number and line number.
                                string _numFact = "'" + dr2["NumeroBonCmd"].ToString().Replace("'", "''") + "'";

                                string rqt = "delete from tb_LigneBonCmd where NumeroBonCmd=" + _numFact + " and NumeroLigne=" + _numeroLigne + " and NumControle =" + numControle + ";";
                                OleDbCommand r = new OleDbCommand(rqt, Conn, _transact);
                                r.ExecuteNonQuery();
                            }

                        }

                        msgManip = "Modification validée avec succès...";

                    }

                }

                //traitement des suppression de bon de commande
                if (laManip == 'D')
                {
                    // For a deletion the lines were already removed by ManipBonCmd, and only the
                    // message and commit remain.
                    msgManip = "Suppression effectuée avec succès...";
                }

                //Fermer la transaction 
                if (lignesValides)
                {
                    // Once the transaction is committed, saving is disabled until a new or modify
                    // action, and printing is enabled.
                    _transact.Commit();
                    btEnregistrer.IsEnabled = false;
                    btImprimer.IsEnabled = true;
                }
                else
                {
                    _transact.Rollback();
                }


            }
            catch (Exception er)
            {
                // The exception is not passed on, so ManipBonCmd continues, closes the connection
                // and clears _numReference as after a success.
                _transact.Rollback();
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références du bon de commande existent déjà. Vérifiez vos données et réessayez…";
                MessageBox.Show(er.Message, "Facture+ : Mise à jour stock", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        //Recherche de bon de commande
        public void RechercheBonCmd(string _numRef)
        {
           // Searching also stops later runs of LieParam and of the logo load.
           contParam = false; alertLogo = false;

            try
            {
                // Matching is exact after uppercasing, so only numbers stored in uppercase are
                // found. The search reads the tables from the last ChargerDB, so orders saved
                // since then are not found until a reload.
                string numRef = _numRef.ToUpper();
               
                //Chercher le bon de commande ayant le numéro _numRef et ses lignes
                var Bon_Cmd = from helArr in mesBonCmd.AsEnumerable() where helArr.Field<string>("NumeroBonCmd") == numRef select helArr;
                // The supplier combo shows only the found order's row while the result is
                // displayed.
                cbFournisseur.ItemsSource = Bon_Cmd.AsDataView();
                wPanelFournisseur.DataContext = Bon_Cmd.AsDataView();
                wpInfoplus.DataContext = Bon_Cmd.AsDataView();
                //Afficher les articles du bon de commande trouvé
                var myLigneFact = from mlA in  mesLigneBonCmd.AsEnumerable() where mlA.Field<string>("NumeroBonCmd") == numRef select mlA;
                // The found lines are shown read-only. newLigneBonCmd is not changed, so printing
                // still uses the last table loaded by a new or modify action.
                dGItems.ItemsSource = myLigneFact.AsDataView();
                dGItems.IsReadOnly = true;
                // Cleared so a later modify takes its number from the box or from tb_GotFocus.
                _numReference = "";
                btImprimer.IsEnabled = false;

                //Afficher un message si aucune ligne n'est trouvée pour ce numéro
                if(myLigneFact.Count() <= 0)
                {
                    // Puts the number in the box, so it can be used to create that order.
                    tbNumeroBonCmd.Text = numRef;
                    MessageBox.Show("Il n'y a aucun bon de commande référencé N° " + _numRef + " \nVérifiez le numéro ou validez le numéro s'il s'agit d'un nouveau bon de commande", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                    
            }
            catch (System.Exception er)
            { MessageBox.Show(er.Message, "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Error); }

        }

        #endregion

        #region Private methodes
        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Le tbRecherche fonction comme un bouton
            if (e.Key == System.Windows.Input.Key.Return)
            {
                // Enter in the search box runs the same search as the button.
                this.btRechercher_Click(sender, e);
            }
        }
        #endregion
        #region Boutons de l'interface
        private void btNouveauBonCmd_Click(object sender, RoutedEventArgs e)
        {
            NouveauBonCmd();
        }

        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder text counts as empty input.
            if (tbRecherche.Text != "" && tbRecherche.Text != "Numéro recherche ici !!!")
            {
                RechercheBonCmd(tbRecherche.Text);
            }
            else
            {
                MessageBox.Show("Saisissez le numéro de référence du bon de commande à chercher d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Requires a supplier other than the first entry and a non-empty number; otherwise
                // only a warning is shown.
                if ((cbFournisseur.SelectedIndex > 0) && tbNumeroBonCmd.Text != "")
                {
                    // After a confirmed save the mode stays 'I', but the commit disables the save
                    // button.
                    if (_manip == 'I') { string alr = "Voulez vous enregistrer cet bon de commande ?";
                        MessageBoxResult res = MessageBox.Show(alr, "Facture+ : Nouveau bon de commande", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res == MessageBoxResult.Yes)
                        {
                            this.ManipBonCmd(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Nouveau bon de commande", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    // In 'R' or 'D' mode nothing happens and no message is shown.
                    if (_manip == 'U')
                    {
                        string alr = "Voulez vous valider les modifications sur cet bon de commande ?";
                        MessageBoxResult res = MessageBox.Show(alr, "Facture+ : Modification bon de commande", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (res == MessageBoxResult.Yes)
                        {
                            this.ManipBonCmd(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Modification bon de commande", MessageBoxButton.OK, MessageBoxImage.Information);
                        }

                    }
                }
                else
                    { MessageBox.Show("Un numéro de référence et un acquereur sont obligatoire!!!", "Facture+ : Enregistrement bon de commande", MessageBoxButton.OK, MessageBoxImage.Warning); }
            }
            catch (Exception er) { MessageBox.Show(er.Message, "Facture+ : Enregistrement bon de commande", MessageBoxButton.OK, MessageBoxImage.Error); }

        }
        private void btModifBonCmd_Click(object sender, RoutedEventArgs e)
        {
            ModificationBonCmd();
        }
        //Pour choisir le mode de paiement
        private void cbMod_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rebuilds the same three choices every time the combo gets focus.
                cbModeReglement.Items.Clear();
                cbModeReglement.Items.Add("Virement");
                cbModeReglement.Items.Add("Chèque");
                cbModeReglement.Items.Add("Cash");
            }
            catch (System.Exception) { }
        }

        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string alr = "Voulez vous supprimer cet bon de commande ?";
            MessageBoxResult res = MessageBox.Show(alr, "Facture+ : Suppression bon de commande", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                // The mode becomes 'D' even when the number box is empty, so a later save does
                // nothing until a new or modify action sets the mode again.
                this._manip = 'D';
                if (tbNumeroBonCmd.Text != "")
                {
                    // Deletes the order held in _numReference when set, otherwise the one whose
                    // number is in the box.
                    this.ManipBonCmd(_manip);
                    MessageBox.Show(msgManip, "Facture+ : Suppression bon de commande", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                // Reloads so the deleted order no longer appears in searches.
                ChargerDB();
            }
        }
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Saves the number before the user edits it, so an update can find the stored order
            // under its old number.
            _numReference = (tbNumeroBonCmd.Text != "") ? tbNumeroBonCmd.Text : _numReference;
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Removes the placeholder as soon as the box is entered.
            tbRecherche.Text = "";
        }

        private void tbNomS_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs once, the first time the company name box changes.
            if (contParam)
            {
                this.LieParam();
                contParam = false;
            }
        }
        private void dGItems_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only after NouveauBonCmd. With an empty table, Items[0] is the grid's new-row
            // placeholder.
            if (gridFoc)
            {
                gridFoc = false;
                dGItems.SelectedItem = dGItems.Items[0];
                dGItems.ScrollIntoView(dGItems.Items[0]);
            }
        }
        //Lose keyboard focus pour désactiver la première selection d'un item sous la souris
        private void DgCell_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // In input mode, leaving a cell completes its row through AjoutLigneBonCmd before
                // any move.
                if (manip) { AjoutLigneBonCmd(); }

                //Passer à la ligne suivante après la colonne du montant
                if (dGItems.CurrentColumn.Header.ToString() == "MontantAccord")
                {
                    // After the amount column, the current cell moves to column 1 of the next row.
                    // With no selection SelectedIndex is -1, so the target becomes row 1; past the
                    // last row the error is dropped. The header test relies on the columns being
                    // generated with the table's column names.
                    _indexAjout = dGItems.SelectedIndex + 1;
                    _indexAjout = (_indexAjout == 0) ? 1 : _indexAjout;
                    System.Windows.Controls.DataGridCellInfo cellier = new System.Windows.Controls.DataGridCellInfo(dGItems.Items[_indexAjout], dGItems.Columns[1]);
                    dGItems.CurrentCell = cellier;
                    dGItems.ScrollIntoView(dGItems.Items[_indexAjout]);

                }
            }
            catch (Exception) { }
        }

        private void DgCell_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            // Entering a cell also runs AjoutLigneBonCmd, so the row index and cached values
            // follow the cell the user is in.
            if (manip) { AjoutLigneBonCmd(); }
        }
        //Bouton pour afficher le bon de commande de numéro suivant
        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            // Looks up the next number: "BC009" leads to a search for "BC010". If IncrementNum
            // fails, the search for "" finds nothing and shows its message.
            if (tbNumeroBonCmd.Text != "")
            {
                string incNum = IncrementNum(tbNumeroBonCmd.Text);
                RechercheBonCmd(incNum);
            }
        }
        //Bouton pour afficher le bon de commande de numéro précédent
        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            // Same as the next button, going one number down through DecrementNum.
            if (tbNumeroBonCmd.Text != "")
            {
                string incNum = DecrementNum(tbNumeroBonCmd.Text);
                RechercheBonCmd(incNum);
            }
        }
       
        //Impression bon de commande
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog printDlg = new PrintDialog();
            // ShowDialog returns a nullable bool; a cancelled or closed dialog gives false and
            // nothing is printed.
            if (printDlg.ShowDialog().GetValueOrDefault())
            {
                // The pages are built from newLigneBonCmd, the lines last loaded for a new or
                // modify action.
                FlowDocument doc = documentImpression(true);
                doc.Name = "BonImprime";
                IDocumentPaginatorSource idpSource = doc;
                // The second argument is the name the print job carries in the queue.
                printDlg.PrintDocument(idpSource.DocumentPaginator, "Impression bon Cmd N°: " + tbNumeroBonCmd.Text);
            }
        }

        private void btlisting_Click(object sender, RoutedEventArgs e)
        {
            LesListings lstF = new LesListings("b");
            lstF.Show();

        }
        private void btProduit_Click(object sender, RoutedEventArgs e) { this.Close(); }
        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        { Application.Current.MainWindow.Activate(); this.Close(); }
        private void btQuitter_Click(object sender, RoutedEventArgs e) { this.Close(); }
        private void btAjoutFournisseur_Click(object sender, RoutedEventArgs e)
        { this.Close();   }

        //Methode privée pour construire le document à imprimer
        private FlowDocument documentImpression(bool _confirmation)
        {
            //Fabrication d'un document agréable à imprimer
            FlowDocument fd = new FlowDocument();

            try
            {
                //Le decompte de lignes du bon de commande
                int NbreItemFact = newLigneBonCmd.AsEnumerable().Select(num => num.Field<string>("NumeroLigne")).Count();

                if (NbreItemFact > 0)
                {
                    //Cumul des montants
                    double toTva = 0;

                    // One slot per line; slots past the last line stay null, and the page loop
                    // prints them as blank rows.
                    string[] artNoms = new string[200];
                    string[] prixUnitaires = new string[200];
                    string[] Quantites = new string[200];
                    string[] produitTotals = new string[200];

                    int etat = 0;

                    //Recuperer les lignes du document tampon
                    foreach (DataRow ligne in newLigneBonCmd.AsEnumerable())
                    {
                        artNoms[etat] = ligne["NomArticle"].ToString();
                        Quantites[etat] = ligne["QuantiteArticle"].ToString();
                        double prixhT = 0;
                        double prix = 0;
                        string leFormatUnit = "";
                        string leFormatTot = "";
                        //Recuperer les prix
                        if (IsDouble(ligne["PrixAccord"].ToString()))
                        {
                            leFormatUnit = format(ligne["PrixAccord"].ToString(), _decimal);
                            prixhT = double.Parse(ligne["PrixAccord"].ToString());
                        }
                        if (IsDouble(ligne["MontantAccord"].ToString()))
                        {
                            leFormatTot = format(ligne["MontantAccord"].ToString(), _decimal);
                            prix = double.Parse(ligne["MontantAccord"].ToString());
                        }
                        prixUnitaires[etat] = (prixhT != 0) ? prixhT.ToString(leFormatUnit) : "";
                        produitTotals[etat] = (prix != 0) ? prix.ToString(leFormatTot) : "";


                        // Sums the line amounts; the total is printed as VALEUR on the last page.
                        toTva += prix;

                        etat++;

                    }

                    //Numfournisseur
                    string adresse = ""; string contact = ""; 
                    // The first space-separated word of the supplier text is taken as its
                    // NumeroFournisseur.
                    char[] xz = { ' ' }; string[] NomDuFournisseur = cbFournisseur.Text.Split(xz);
                    string _numFournisseurImpr = NomDuFournisseur[0];
                    var _fournImpr = from  _dCli in mesFournisseurs.AsEnumerable() where _dCli.Field<string>("NumeroFournisseur") == _numFournisseurImpr select _dCli;
                    foreach (var _fourn in _fournImpr.AsEnumerable())
                    {
                        //Adresse,
                        adresse = _fourn["AdresseSCFournisseur"].ToString() + " " +_fourn["VilleFournisseur"].ToString();
                        //Contact
                        contact = _fourn["Tel1Fournisseur"].ToString();
                        // The contact falls back from Tel1 to Tel2 to Email1. A second value comes
                        // from Portable1, or else Email1. With Tel1 empty, Tel2 "x" and Portable1
                        // "y", the line reads "Contact : x | y".
                        contact = (contact != "") ? contact : _fourn["Tel2Fournisseur"].ToString();
                        contact = (contact != "") ? contact : _fourn["Email1Fournisseur"].ToString();

                        string numClifr= _fourn["Portable1Fournisseur"].ToString();
                        numClifr = (numClifr != "") ? numClifr : _fourn["Email1Fournisseur"].ToString() ;
                        contact = (numClifr != "") ? "Contact : " + contact + " | " + numClifr : "Contact : " + contact;
                    }

                    //Mise en place des paramètres
                    fd.Name = "flowDoc";
                    fd.FontFamily = new System.Windows.Media.FontFamily("Arial");
                    fd.FontSize = 12;
                    fd.TextAlignment = System.Windows.TextAlignment.Justify;
                    // The wide column keeps each page table in a single column across the page.
                    fd.ColumnWidth = 840;
                    fd.Background = System.Windows.Media.Brushes.White;

                    //Creation de tableaux
                    int nCodeItem = 0;
                    int NbreItemF = NbreItemFact;

                    int n = 0;
                    //Nombre de pages du document
                    int nPgeFact = 0;
                    double tols  = 0;

                    // Each page has 21 article rows; when the lines run out, the remaining rows
                    // are left blank.
                    int premPgeOccup = 21; //premPgeOccup = nbre de ligne de la premier page

                    //Décompte des pages 
                    while (NbreItemF > 0)
                    {
                        // nCodeItem is premPgeOccup minus nbreLdefaut from the previous page,
                        // which is 0 while both are 21, so the count stays unchanged.
                        NbreItemF = NbreItemF + nCodeItem;
                        //Creation de tableau
                        Table tableau = new Table(); tableau.BorderThickness = new Thickness(1);
                        tableau.Margin = new Thickness(52, 0, 58, 0);
                        // Ajout des cellules
                        fd.Blocks.Add(tableau);

                        //determiner le nbre de ligne des tableau
                        int nbreLdefaut = premPgeOccup;
                        //Le tableau de la page compte 18 colonnes
                        for (int j = 0; j < 18; j++) { tableau.Columns.Add(new TableColumn()); }
                        // Each page is one table with five rows: 0 the header, 1 the column
                        // titles, 2 the article rows, 3 the total, 4 the footer.
                        TableRowGroup tr1 = new TableRowGroup(); tableau.RowGroups.Add(tr1);
                        for (int j = 0; j < 5; j++) { tr1.Rows.Add(new TableRow()); }
                        TableCell deTab1 = new TableCell(); deTab1.ColumnSpan = 18; deTab1.Padding = new Thickness(0, 15, 0, 0);
                        tr1.Rows[0].Cells.Add(deTab1);
                        //Premier tableau
                        Table tab1 = new Table(); tab1.CellSpacing = 0; tab1.BorderThickness = new Thickness(1);
                        for (int j = 0; j < 2; j++) { tab1.Columns.Add(new TableColumn()); }
                        TableRowGroup tr = new TableRowGroup(); tab1.RowGroups.Add(tr);
                        for (int j = 0; j < 3; j++) { tr.Rows.Add(new TableRow()); }
                        deTab1.Blocks.Add(tab1);

                        TableCell deTab2 = new TableCell(); deTab2.FontSize = 15;
                        TableCell td = new TableCell(); td.FontSize = 13; td.TextAlignment = TextAlignment.Right;
                        tr.Rows[0].Cells.Add(deTab2); 
                        tr.Rows[0].Cells.Add(td);
                        //Sous premier tableau
                        Table tab1b = new Table(); for (int j = 0; j < 2; j++) { tab1b.Columns.Add(new TableColumn()); }
                        TableRowGroup tr1b = new TableRowGroup(); tab1b.RowGroups.Add(tr1b);
                        for (int j = 0; j < 2; j++) { tr1b.Rows.Add(new TableRow()); }
                        deTab2.Blocks.Add(tab1b);

                        TableCell cellab2 = new TableCell(); cellab2.ColumnSpan = 2; tr1b.Rows[0].Cells.Add(cellab2);
                        System.Windows.Controls.Image ima = new System.Windows.Controls.Image(); ima.Height = 90;
                        // The printed logo is the image shown in the window, set by LieParam.
                        ima.Source = imgLogo.Source;
                        Paragraph p1 = new Paragraph();
                        p1.Inlines.Add(ima);
                        string p1e = lbNomSociete.Content.ToString();
                        Paragraph p2 = new Paragraph(new Run(p1e)); p2.FontSize = 23;

                        //Logo par défaut : on affiche le nom de la société
                        if (ima.Source.ToString().Substring(0, 4) == "pack") { cellab2.Blocks.Add(p2); }
                        else { cellab2.Blocks.Add(p1); }

                        TableCell cellab3 = new TableCell(); cellab3.Foreground = System.Windows.Media.Brushes.CadetBlue;
                        cellab3.ColumnSpan = 2; tr1b.Rows[1].Cells.Add(cellab3);

                        string p2a1 = lbAdresse.Content.ToString().ToUpper(); 
                        Paragraph p2a0 = new Paragraph(new Run(p2a1));
                        Paragraph p2a = new Paragraph(new Run(_lecourier));

                        // The phone line is cut to 45 characters.
                        _letefon = (_letefon.Length > 45) ? _letefon.Substring(0, 45) : _letefon;
                        Paragraph p3 = new Paragraph(new Run(_letefon));

                        cellab3.Blocks.Add(p2a0);
                        cellab3.Blocks.Add(p2a);
                        cellab3.Blocks.Add(p3);
                        
                        Paragraph p4 = new Paragraph(new Run(""));  Paragraph p7 = new Paragraph(new Run(""));
                        Paragraph p6b = new Paragraph(new Run("----------------"));
                        Paragraph p2b = new Paragraph(new Run("Le " + dpDateBonCmd.Text));
                        Paragraph p2f = new Paragraph(new Run("Ordonnée par: " + tbOrdonnateur.Text));
                        Paragraph p2v = new Paragraph(new Run("Mode de réglement: " + cbModeReglement.Text));
                        //Délais de livraison
                        int jourLiv = -1;
                        // Delivery delay is the difference in days between the delivery and order
                        // dates: 0 prints "24 H", 1 prints "48 H", 7 prints "7 jours". With no
                        // delivery date, jourLiv stays -1 and the text is empty.
                        if (dpDateLivraison.Text != "")
                        {
                            TimeSpan tsLiv = DateTime.Parse(dpDateLivraison.Text) - DateTime.Parse(dpDateBonCmd.Text);
                            jourLiv = tsLiv.Days;
                        }
                        string delaisLivr = (jourLiv == 1) ? "48 H" : (jourLiv == 0) ? "24 H" : (jourLiv == -1) ? "" : jourLiv + " jours";
                        Paragraph p2l = new Paragraph(new Run("Délais de livraison: " + delaisLivr));

                        Paragraph p2c = new Paragraph(new Run("Date de réglement: " + dpDateReglement.Text));

                        td.Foreground = System.Windows.Media.Brushes.Gray; 
                        td.Blocks.Add(p4); td.Blocks.Add(p7); 
                        td.Blocks.Add(p2b); td.Blocks.Add(p6b); td.Blocks.Add(p2f);
                        td.Blocks.Add(p2l);
                        td.Blocks.Add(p2v); td.Blocks.Add(p2c);

                        //Deuxiem tableau
                        TableCell finTab10 = new TableCell(); finTab10.ColumnSpan = 2;
                        finTab10.FontWeight = FontWeights.UltraLight;  finTab10.FontSize = 25;
                        finTab10.TextAlignment = TextAlignment.Center; finTab10.Foreground = System.Windows.Media.Brushes.CadetBlue;
                        tr.Rows[1].Cells.Add(finTab10);
                        Paragraph finTab11 = new Paragraph(new Run("BON DE COMMANDE"));finTab11.FontSize = 40;
                        Paragraph finTab12 = new Paragraph(new Run("N° : " + tbNumeroBonCmd.Text));
                        finTab10.Blocks.Add(finTab11); finTab10.Blocks.Add(finTab12); finTab10.Blocks.Add(p4);

                        TableCell finTab11b = new TableCell(); TableCell finTab11c = new TableCell(); finTab11c.TextAlignment = TextAlignment.Right; finTab11c.FontSize = 15;
                        finTab11c.Foreground = System.Windows.Media.Brushes.Gray; finTab11c.FontWeight = FontWeights.UltraLight;
                        tr.Rows[2].Cells.Add(finTab11b); tr.Rows[2].Cells.Add(finTab11c);

                        //Nom du fournisseur sans son numéro
                        string fCl = cbFournisseur.Text.Substring(cbFournisseur.Text.IndexOf(" "));
                        fCl = (fCl.Length > 35) ? fCl.Substring(0,35) : fCl;
                        Paragraph finTab13 = new Paragraph(new Run(fCl));finTab13.FontSize = 16;
                        finTab13.Foreground = System.Windows.Media.Brushes.Black;
                        Paragraph finTab14 = new Paragraph(new Run(adresse));
                        Paragraph finTab15 = new Paragraph(new Run(contact));
                        Paragraph finTab17 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                        finTab17.TextAlignment = TextAlignment.Center;
                        finTab17.FontWeight = FontWeights.Bold;
                        finTab17.Foreground = System.Windows.Media.Brushes.LightBlue;
                        finTab11c.Blocks.Add(finTab13); finTab11c.Blocks.Add(finTab14); finTab11c.Blocks.Add(finTab15);
                        deTab1.Blocks.Add(finTab17);

                        //Centre Tableau
                        TableCell tdCod = new TableCell(); tdCod.Padding = new Thickness(0, 2, 0, 2); tdCod.ColumnSpan = 1;
                        TableCell tdno = new TableCell(); tdno.Padding = new Thickness(0, 2, 0, 2); tdno.ColumnSpan = 7;
                        TableCell tdde = new TableCell(); tdde.Padding = new Thickness(0, 2, 0, 2); tdde.ColumnSpan = 3;
                        TableCell tdpu = new TableCell(); tdpu.Padding = new Thickness(0, 2, 0, 2); tdpu.ColumnSpan = 2;
                        TableCell tdq = new TableCell(); tdq.Padding = new Thickness(0, 2, 0, 2); tdq.ColumnSpan = 2;
                        TableCell tdtva = new TableCell(); tdtva.Padding = new Thickness(0, 2, 0, 2); tdtva.ColumnSpan = 3;

                        //Design du detail
                        tr1.Rows[1].FontSize = 15; tr1.Rows[1].FontWeight = FontWeights.SemiBold;
                        tr1.Rows[1].Background = System.Windows.Media.Brushes.CadetBlue; tr1.Rows[1].Foreground = System.Windows.Media.Brushes.Snow;
                        tr1.Rows[1].Cells.Add(tdCod); tr1.Rows[1].Cells.Add(tdno); tr1.Rows[1].Cells.Add(tdde);
                        tr1.Rows[1].Cells.Add(tdpu); tr1.Rows[1].Cells.Add(tdq); tr1.Rows[1].Cells.Add(tdtva);

                        //Ecriture du détails descriptif pour la première ligne
                        Paragraph p1p = new Paragraph(new Run(" N°"));
                        Paragraph p2d = new Paragraph(new Run("Désignation"));

                        Paragraph p3delim = new Paragraph(new Run("Prix unitaire")); p3delim.TextAlignment = TextAlignment.Right;

                        Paragraph p4d = new Paragraph(new Run("Quantité"));
                        p4d.TextAlignment = TextAlignment.Center;

                        Paragraph p5d = new Paragraph(new Run(""));
                        p5d.TextAlignment = TextAlignment.Center;

                        Paragraph p2e = new Paragraph(new Run("Total"));
                        p2e.TextAlignment = TextAlignment.Right;

                        // The price title sits in the 3-column cell and the quantity title in the
                        // first 2-column cell; the fifth cell is left empty.
                        tdCod.Blocks.Add(p1p); tdno.Blocks.Add(p2d); tdde.Blocks.Add(p3delim);
                        tdpu.Blocks.Add(p4d);  tdq.Blocks.Add(p5d); tdtva.Blocks.Add(p2e);

                        TableCell finArt = new TableCell(); finArt.ColumnSpan = 18; tr1.Rows[2].Cells.Add(finArt);
                        Table tab3 = new Table(); tab3.Background = System.Windows.Media.Brushes.White;

                        //Lignes d'articles de la page
                        for (int j = 0; j < 18; j++) { tab3.Columns.Add(new TableColumn()); }
                        TableRowGroup tr3 = new TableRowGroup(); tab3.RowGroups.Add(tr3);
                        for (int j = 0; j < nbreLdefaut; j++)
                        {
                            tr3.Rows.Add(new TableRow());
                            TableCell tdnoCod = new TableCell(); tdnoCod.Padding = new Thickness(0, 2, 0, 2);
                            // Article rows also span 18 columns, split 1+8+2+2+2+3, so their edges
                            // do not line up exactly with the titles.
                            TableCell tdnodes = new TableCell(); tdnodes.Padding = new Thickness(0, 2, 0, 2); tdnodes.ColumnSpan = 8;
                            TableCell tdnode = new TableCell(); tdnode.Padding = new Thickness(0, 2, 0, 2); tdnode.ColumnSpan = 2;
                            TableCell tdnopu = new TableCell(); tdnopu.Padding = new Thickness(0, 2, 0, 2); tdnopu.ColumnSpan = 2;
                            TableCell tdnoq = new TableCell(); tdnoq.Padding = new Thickness(0, 2, 0, 2); tdnoq.ColumnSpan = 2;
                            TableCell tdnotva = new TableCell(); tdnotva.Padding = new Thickness(0, 2, 0, 2); tdnotva.ColumnSpan = 3;

                            tr3.Rows[j].Cells.Add(tdnoCod); tr3.Rows[j].Cells.Add(tdnodes); tr3.Rows[j].Cells.Add(tdnode);
                            tr3.Rows[j].Cells.Add(tdnopu); tr3.Rows[j].Cells.Add(tdnoq); tr3.Rows[j].Cells.Add(tdnotva);
                            //Index de l'article correspondant à la ligne
                            int nc = NbreItemFact - NbreItemF;
                            string deb = "";
                            string a = "";
                            string ligneP = "";
                            string prPunit = "";
                            string colP = "";

                            string vTVA = "";
                            string totP = "";

                            //Renseignement d'une ligne non vide
                            if (artNoms[nc] != null)
                            {
                                // Even rows with a line get a light blue band.
                                if(j %2 == 0) { tr3.Rows[j].Background = System.Windows.Media.Brushes.LightBlue; }
                                a = artNoms[nc];
                                a = a.Replace(" :", "");
                                a = (a.Length > 50) ? a.Substring(0, 50) : a;
                                ligneP = a;
                                // The printed number is the position in the table plus one, not
                                // the stored NumeroLigne.
                                deb = (nc + 1).ToString();
                                prPunit = prixUnitaires[nc];
                                colP = Quantites[nc];
                                totP = produitTotals[nc];
                                // Quantities are summed with double.Parse in the current culture,
                                // the culture colP was written in, so "1,5" counts as 1.5.
                                tols+= double.Parse(colP);
                            }

                            Paragraph p1q = new Paragraph(new Run(" " + deb));
                            Paragraph p2q = new Paragraph(new Run(ligneP));
                            p2q.TextAlignment = TextAlignment.Left;
                            Paragraph p3q = new Paragraph(new Run(prPunit));
                            p3q.TextAlignment = TextAlignment.Right;

                            Paragraph p4q = new Paragraph(new Run(colP));
                            p4q.TextAlignment = TextAlignment.Center;

                            Paragraph p5q = new Paragraph(new Run(vTVA));
                            p5q.TextAlignment = TextAlignment.Center;

                            Paragraph p6q = new Paragraph(new Run(totP + " "));
                            p6q.TextAlignment = TextAlignment.Right;

                            tdnoCod.Blocks.Add(p1q); tdnodes.Blocks.Add(p2q); tdnode.Blocks.Add(p3q); tdnopu.Blocks.Add(p4q);
                            tdnoq.Blocks.Add(p5q); tdnotva.Blocks.Add(p6q);

                            // Moves to the next line slot, and drives the page loop's end once it
                            // reaches 0 or below.
                            NbreItemF--; 
                        }
                        nCodeItem = premPgeOccup - nbreLdefaut;
                        finArt.Blocks.Add(tab3);

                        //Calcul du nombre de pages
                        float nPage = float.Parse(NbreItemFact.ToString()) / nbreLdefaut; int npIf = (int)nPage; int dec = (int)((nPage - npIf) * 100);
                        npIf = (dec > 0) ? npIf + 1 : npIf; nPgeFact = npIf;

                        //Pied du tableau avec le total
                        TableCell finTot = new TableCell(); finTot.ColumnSpan = 18; tr1.Rows[3].Cells.Add(finTot);
                        Table tabTot = new Table(); tabTot.Background = System.Windows.Media.Brushes.White;
                        for (int j = 0; j < 2; j++) { tabTot.Columns.Add(new TableColumn()); }
                        TableRowGroup trTot = new TableRowGroup(); tabTot.RowGroups.Add(trTot);
                        for (int j = 0; j < 2; j++) { trTot.Rows.Add(new TableRow()); }
                        Paragraph pTotLiner = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                        pTotLiner.TextAlignment = TextAlignment.Center;
                        pTotLiner.FontWeight = FontWeights.Bold;
                        pTotLiner.Foreground = System.Windows.Media.Brushes.LightBlue;
                        finTot.Blocks.Add(pTotLiner);
                        finTot.Blocks.Add(tabTot);
                        TableCell tdTotVide = new TableCell();
                        TableCell tdTot = new TableCell(); tdTot.TextAlignment = TextAlignment.Right; tdTot.FontWeight = FontWeights.Bold; tdTot.FontSize = 15;
                        trTot.Rows[0].Cells.Add(tdTotVide); trTot.Rows[0].Cells.Add(tdTot);

                        //Formatage et ajout du montant total ou du report
                        string dm3 = format(toTva.ToString(), _decimal);
                        // Only the last page shows the quantity sum and the value; earlier pages
                        // show the total page count. With 2 pages, page 1 prints "reporté à la
                        // page 2". tols then holds every line, because it grows page by page.
                        string am3 = (n + 1 == nPgeFact) ? "QT : " + tols + "      VALEUR : " + toTva.ToString(dm3) + " F CFA" : "reporté à la page " + nPgeFact;
                        Paragraph fndFactBegi1 = new Paragraph(new Run("--------------------------------------------------------------------------------------------"));
                        fndFactBegi1.Foreground = System.Windows.Media.Brushes.LightBlue;
                        fndFactBegi1.FontSize = 10; fndFactBegi1.FontWeight = FontWeights.ExtraLight;
                        Paragraph fndFactBegi2 = new Paragraph(new Run("--------------------------------------------------------------------------------------------"));
                        fndFactBegi2.Foreground = System.Windows.Media.Brushes.LightBlue;
                        fndFactBegi2.FontSize = 10; fndFactBegi2.FontWeight = FontWeights.ExtraLight;
                        Paragraph fndFactBegi3 = new Paragraph(new Run(am3));

                        tdTot.Blocks.Add(fndFactBegi1);
                        tdTot.Blocks.Add(fndFactBegi3); 
                        tdTot.Blocks.Add(fndFactBegi2);

                        //Finition de la page 
                        TableCell fins = new TableCell(); fins.ColumnSpan = 18;
                        fins.Foreground = System.Windows.Media.Brushes.CadetBlue;
                        fins.Padding = new Thickness(0, 0, 0, 15); fins.TextAlignment = TextAlignment.Center;
                        tr1.Rows[4].Cells.Add(fins);

                        //Numero de page
                        int nPgido = (nPgeFact == 0) ? 1 : nPgeFact; 
                        // Prints the page as "-n/total-", e.g. "-1/2-", between two rules.
                        Paragraph finsP1 = new Paragraph(new Run("___________________________________________________" + "-" + (n + 1) + "/" + nPgido + "-" + "________________________________________________________"));
                        finsP1.TextAlignment = TextAlignment.Center; finsP1.FontWeight = FontWeights.ExtraBlack;

                        Paragraph finsP2 = new Paragraph(new Run(lbRCCM.Content.ToString() +", " + lbNIF.Content.ToString()));
                        finsP2.TextAlignment = TextAlignment.Left;
                        // The footer ends with the licence text built by LieParam.
                        Paragraph finsP5b = new Paragraph(new Run("Par le logiciel Facture+ 1.3 >>> " +  _theLicence));
                        finsP5b.FontSize = 10; finsP5b.Foreground = System.Windows.Media.Brushes.Gray;
                        finsP5b.TextAlignment = TextAlignment.Right;

                        fins.Blocks.Add(finsP1);
                        fins.Blocks.Add(finsP2);
                        fins.Blocks.Add(finsP5b);

                        // Page counter used for the numbering and for finding the last page.
                        n++;

                    }

                }

            }
            catch (System.Exception er) { MessageBox.Show(er.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Error); }

             // Returned even after an error; it then holds only the pages finished before the
             // error.
             return fd;
        }
        #endregion

        
    }

}
