/*
 * Records stock exits: loads exit headers, exit lines, acquirers and settings from an OleDb
 * database into one DataSet, edits an exit and its lines in a DataGrid, writes the changes and the
 * matching article and lot stock moves in one transaction, and prints the exit as a FlowDocument.
 * The constructors call ChargerDB, whose binding of the settings panels leads to LieParam through
 * tbNomS_TextChanged. Buttons set the mode in _manip ('I' insert, 'U' update, 'D' delete, 'R' read
 * after a search). ManipSortie writes the header, then MiseAJourQuantite writes the lines and
 * commits or rolls back. newLigneSortie holds the lines being edited and updateTampon the stored
 * lines before an edit; both are shared between ModificationSortie, MiseAJourQuantite and
 * documentImpression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.OleDb;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour SortieStock.xaml
    /// </summary>
    public partial class SortieStock : Window
    {
        #region données

        #region connexion et data

        /// <summary>
        /// One connection is shared by every method. Each method sets ConnectionString, opens, and
        /// closes again, and each catch block closes it as well. The connection string can only be
        /// changed while the connection is closed, so a connection left open would make the next
        /// method fail.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Shared adapter. Each load replaces SelectCommand before calling Fill, so the command in
        /// place is always the one set just before.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Begun in ManipSortie and finished (commit or rollback) in MiseAJourQuantite. Every
        /// command run between those two points must be given this transaction, or OleDb rejects
        /// it.
        /// </summary>
        OleDbTransaction _transact;

        /// <summary>
        /// Holds every loaded table under a name such as "tb_Sortie", "_newLigne" or "_tampon".
        /// Fill into a name that already exists adds rows to that table rather than replacing it,
        /// which is why tables are cleared before they are refilled.
        /// </summary>
        DataSet dsSortie = new DataSet();

        /// <summary>
        /// Exit headers as last loaded by ChargerDB. RechercheSortie and NouvelSortie search this
        /// copy in memory, not the database.
        /// </summary>
        DataTable mesSortie = new DataTable();
        /// <summary>
        /// Exit lines as last loaded. ManipSortie refills it inside the delete transaction so
        /// MiseAJourQuantite can give back the stock of the lines being removed.
        /// </summary>
        DataTable mesLigneSortie = new DataTable();
        /// <summary>
        /// Acquirers ordered by NumeroAcquereur. ManipSortie reads the row at
        /// cbAcquereur.SelectedIndex, so the combo must list this table in this same order.
        /// </summary>
        DataTable mesAcquereur = new DataTable();
        /// <summary>
        /// Bound to wpParam; its text boxes (tbNomS, tbTel1S, tblogo and so on) feed LieParam.
        /// </summary>
        DataTable mesParam = new DataTable();
        /// <summary>
        /// Bound to wpConfig. Rows are ordered by DebutExo, newest first.
        /// </summary>
        DataTable maConfig = new DataTable();

        /// <summary>
        /// Lines of the exit being created or modified, bound to dGItems while editing. It is
        /// re-pointed to the "_newLigne" table of dsSortie after each Fill.
        /// </summary>
        DataTable newLigneSortie = new DataTable();
        /// <summary>
        /// Stored lines of the exit as they were before an edit. MiseAJourQuantite compares
        /// newLigneSortie against it to find changed, added and removed lines.
        /// </summary>
        DataTable updateTampon = new DataTable();
        /// <summary>
        /// Rows read by cmdhe. Their count becomes _iterEcheance, and their CodePeriode values are
        /// checked against the current period.
        /// </summary>
        DataTable mesP = new DataTable();

        /// <summary>
        /// Points at a database file named bdfbz in the application's base directory.
        /// </summary>
        public string StrConn = @"Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + @"\bdfbz; Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD;";

        #endregion champs

        #region variables contrôles
        /// <summary>
        /// Current mode: 'R' after a search, 'I' for a new exit, 'U' for an update, 'D' for a
        /// delete. btEnregistrer_Click acts only in 'I' and 'U'.
        /// </summary>
        private char _manip = 'R';
        /// <summary>
        /// Result text filled by ManipSortie and MiseAJourQuantite, and shown by the button
        /// handlers after the call.
        /// </summary>
        private string msgManip = "";
        /// <summary>
        /// Exit number as it was stored before the user edited it. Update and delete use it in
        /// their WHERE clauses, so the number can be changed by an update. An empty value means
        /// "use the text box".
        /// </summary>
        private string _numReference = "";
        /// <summary>
        /// Scratch values for the grid line being filled by AjoutLigneSortie. They are reset to
        /// these defaults each time a new line starts.
        /// </summary>
        private string numL = "0";
        private string numA = "";
        private string nomA = "";
        private string lotA = "";
        private string DtFA = "null";
        private string DtPA = "null";
        private string QntA = "0";
        private string SeuA = "0";
        private string QntC = "0";
        /// <summary>
        /// NumLignF counts the lines started in the grid, indexLigne is the row being filled, and
        /// le_row is the row index of the current selection.
        /// </summary>
        private int NumLignF, indexLigne, le_row;
        /// <summary>
        /// True while an exit is open for insert or update. Grid selection and focus events fill
        /// cells only while it is set, and a successful save clears it.
        /// </summary>
        private bool manip;
        /// <summary>
        /// Set after AjoutLigneSortie succeeds, so that keyboard focus entering a cell fills again.
        /// It is cleared on failure and at the start of a new line.
        /// </summary>
        private bool gotFocus = false;
        /// <summary>
        /// alerte lets the restock warning show once per line. _alA switches that warning on.
        /// _facAuto makes NouvelSortie propose the next number. gridFoc selects the first grid row
        /// on the grid's first focus after NouvelSortie.
        /// </summary>
        private bool alerte = true, _alA = true, _facAuto = true, gridFoc = false;
        /// <summary>
        /// The logo is loaded once; LieParam clears this flag after the first load succeeds.
        /// </summary>
        private bool alertLogo = true;
        /// <summary>
        /// Lets tbNomS_TextChanged run LieParam only once. Search and line filling clear it, so
        /// later changes to the bound texts do not redo the header.
        /// </summary>
        private bool contParam = true;
        /// <summary>
        /// Row that receives the current cell after the last date column is left. See
        /// DgCell_LostKeyboardFocus.
        /// </summary>
        private int _indexAjout = 0;
        /// <summary>
        /// Remaining credit. Each inserted exit lowers it by one and writes it back. ChargerDB
        /// forces it to 0 when more than 12 period rows exist, and LieParam blocks new exits at 0
        /// or below.
        /// </summary>
        public int _larechage = 0;
        private string _lecourier, _letefon, _leimail;
        /// <summary>
        /// With _isImprAuto set, btImprimer_Click prints straight away without asking or showing
        /// the print dialog.
        /// </summary>
        private bool _show = true, _isImprAuto = true;
        private lesUsers _Lutilisateur = new lesUsers();
        private lesArticlesST _article = new lesArticlesST();

        /// <summary>
        /// Licence text printed in the footer of every page. LieParam rebuilds it from _NomLicence
        /// and the credit.
        /// </summary>
        private string _theLicence = "Version d'évaluation";
        private string _NomLicence = "";
        /// <summary>
        /// Current period as "year-month", with the month padded to two digits: month 3 of year Y
        /// gives "Y-03".
        /// </summary>
        private string _codePerio = "";
        /// <summary>
        /// _isAnnuelle marks a licence name starting "Licence an". _Pasdedans is true when the
        /// current period is not yet among the period rows, so the next insert records it.
        /// _iterEcheance is the number of period rows.
        /// </summary>
        private bool _isAnnuelle;
        private bool _Pasdedans = true;
        private int _iterEcheance = 0;

        #endregion

        #endregion

        #region constructeurs

        /// <summary>
        /// Takes the credit, the current user and the licence name before calling ChargerDB. The
        /// order matters because the binding done at the end of ChargerDB runs LieParam, which
        /// reads the credit and the licence name.
        /// </summary>
        public SortieStock(int _threcharge, lesUsers _UserEncours,string Nomlicence)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            _NomLicence = Nomlicence;
            ChargerDB();
        }

        /// <summary>
        /// Builds a read-only view: new exits, edits and navigation to the acquirer and product
        /// windows are disabled. The credit is set after ChargerDB, so it replaces whatever value
        /// ChargerDB left.
        /// </summary>
        public SortieStock()
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            ChargerDB();
            btNouvelleSortie.IsEnabled = false;
            btModifSortie.IsEnabled = false;
            btAjoutAcquereur.IsEnabled = false;
            btProduit.IsEnabled = false;
            _larechage = 100;
        }

        #endregion constructeurs

        #region méthodes

        /// <summary>
        /// Fills the on-screen header (logo, company name, address, registration lines) from the
        /// bound settings text boxes. It also builds the address strings and the licence text that
        /// documentImpression prints later.
        /// </summary>
        public void LieParam()
        {
            try
            {
                // The logo path comes from tblogo and may be relative or absolute. If building the
                // image throws, the catch below shows the packaged placeholder and asks for a new
                // path. The flag is only cleared after a successful load, so a later call tries
                // again.
                if (alertLogo)
                {
                    imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
                    alertLogo = false;
                }
            }
            catch (Exception)
            {
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            try
            {
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();
                // The first four characters go on the label and the text from index 5 goes into
                // the tooltip. For "SARL Exemple" the label shows "SARL" and the tooltip shows
                // "Exemple". Math.Min keeps names shorter than four characters from throwing.
                if (tbRaisonS.Text != "")
                {
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }
                string gs = (tbGSMS.Text != "") ? ", GMS : " + tbGSMS.Text : "";
                string fx = (tbFaxS.Text != "") ? ", Fax : " + tbFaxS.Text : "";
                string em = (tbEmailS.Text != "") ? ", Email : " + tbEmailS.Text : "";
                lbAdresse.Content = (tbArdressS.Text != "") ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + em;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + gs + fx;
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;
                // These three strings are kept for the printed header, where the telephone line is
                // cut to 45 characters.
                _lecourier = "BP : " + tbBPS.Text + ", " + tbVilleS.Text + " - " + tbPaysS.Text;
                _letefon = "Tel : " + tbTel1S.Text + ", Fax : " + tbFaxS.Text;
                _leimail = "Email : " + tbEmailS.Text;

                lbRecharge.Content = "Crédit recharge : " + _larechage;

                // For names starting "Licence", the text after the first '|' is appended, with no
                // space: "Licence x|Nom" gives "...réservée àNom". Without a '|', IndexOf returns
                // -1, the +1 makes the start 0, and the whole name is appended.
                if (_NomLicence.StartsWith("Licence"))
                {
                    _theLicence = "Utilisation strictement réservée à" + _NomLicence.Substring(_NomLicence.IndexOf('|') + 1);
                }
                else
                {
                    _theLicence = _NomLicence;
                }

                // At zero credit or below, new exits are disabled and the footer says the version
                // has expired. Buttons enabled elsewhere are left as they are.
                if (_larechage <= 0)
                {
                    btNouvelleSortie.IsEnabled = false;
                    _theLicence = "Version expirée";
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reloads every table in one open connection, rebinds the acquirer combo, works out the
        /// period flags, and finally binds the settings panels. dsSortie.Clear empties every table
        /// of the set, including "_newLigne" and "_tampon", so any unsaved grid lines are lost on
        /// each reload.
        /// </summary>
        public void ChargerDB()
        {
            try
            {
                DateTime _d = DateTime.Today;
                // Pads the month to two digits, so that period codes compare as equal strings with
                // the CodePeriode values checked below.
                string month = _d.Month.ToString(); month = month.Length == 1 ? "0" + month : month;
                _codePerio =DateTime.Today.Year+"-"+ month;

                string cmd = " select * from tb_SortieStock; ";
                string cmdl = " select * from tb_LigneSortie; ";
                string cmda = " select * from R_Acquereur order by NumeroAcquereur; ";
                string cmdP = "select * from tb_Param; ";
                string cmdC = " select * from tb_Config order by DebutExo desc; ";
                string cmdhe = "select * from _P; ";
                Conn.ConnectionString = StrConn;

                Conn.Open();

                dsSortie.Clear();
                // The combo is detached while its table is refilled and is rebound once all fills
                // have succeeded. If a fill throws, the combo stays empty.
                cbAcquereur.ItemsSource = null;

                MyAdapter.SelectCommand = new OleDbCommand(cmd, Conn);
                MyAdapter.Fill(dsSortie, "tb_Sortie");
                mesSortie = dsSortie.Tables["tb_Sortie"];

                MyAdapter.SelectCommand = new OleDbCommand(cmdl, Conn);
                MyAdapter.Fill(dsSortie, "tb_LigneSortie");
                mesLigneSortie = dsSortie.Tables["tb_LigneSortie"];

                MyAdapter.SelectCommand = new OleDbCommand(cmda, Conn);
                MyAdapter.Fill(dsSortie, "tb_Acquereur");
                mesAcquereur = dsSortie.Tables["tb_Acquereur"];

                MyAdapter.SelectCommand = new OleDbCommand(cmdP, Conn);
                MyAdapter.Fill(dsSortie, "tb_Param");
                mesParam = dsSortie.Tables["tb_Param"];

                MyAdapter.SelectCommand = new OleDbCommand(cmdC, Conn);
                MyAdapter.Fill(dsSortie, "tb_Config");
                maConfig = dsSortie.Tables["tb_Config"];

                MyAdapter.SelectCommand = new OleDbCommand(cmdhe, Conn);
                MyAdapter.Fill(dsSortie, "tb_P");
                mesP = dsSortie.Tables["tb_P"];
                Conn.Close();

                cbAcquereur.ItemsSource = mesAcquereur.AsDataView();

                // Counts the period rows. More than 12 of them forces the credit to 0, which makes
                // LieParam disable new exits.
                _iterEcheance = mesP.AsEnumerable().Select((_mP) => { return _mP; }).Count();
                _larechage = (_iterEcheance > 12) ? 0 : _larechage;

                // Once true, the flag stays true for the life of the window, whatever _NomLicence
                // holds.
                _isAnnuelle = _NomLicence.StartsWith("Licence an") || _isAnnuelle;

                // For a yearly licence, _Pasdedans stays true unless some row already holds the
                // current period code; the first match ends the search. Any other licence gets
                // false, so inserts never record a period.
                if(_isAnnuelle)
                {
                    _Pasdedans = true;
                        foreach (DataRow dr in mesP.AsEnumerable())
                        {
                            if (dr["CodePeriode"].ToString() == _codePerio)
                            {
                                _Pasdedans = false;
                                break;
                            }
                        }



                }
                else
                {
                    _Pasdedans = false;
                }
                // LieParam runs as soon as wpParam is bound: it reads the credit and licence name
                // set above.
                wpConfig.DataContext = maConfig;
                wpParam.DataContext = mesParam;
            }
            catch (Exception)
            {
                // A failure at any fill closes the connection and leaves the settings panels
                // unbound, so LieParam is not triggered.
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Returns the next number, or "" after showing a message when the text cannot be split
        /// into a prefix followed by digits. A purely numeric value keeps its width with leading
        /// zeros: "0099" gives "0100", and "99" grows to "100" because the zero format never
        /// truncates.
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string lenumf = "";
            string letes = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        letes += "0";
                    }
                    lenumf = (int.Parse(lenum) + 1).ToString(letes);
                }
                else
                {
                    // t counts every non-digit anywhere in the string, and those t characters are
                    // then taken as a prefix. "BS-007" gives t=3, digits "007", and the result
                    // "BS-008". A string like "A1B" leaves "B" to parse, which throws and shows
                    // the message. An empty string also throws at int.Parse.
                    int t = 0, tt = lenum.Length;
                    foreach (char c in lenum)
                    {
                        if (!Char.IsDigit(c))
                        {
                            t++;
                        }
                    }
                    for (int j = 0; j < (lenum.Length - t); j++)
                    {
                        letes += "0";
                    }

                    lenumf = lenum.Substring(0, t) + (int.Parse(lenum.Substring(t, tt - t)) + 1).ToString(letes);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return lenumf;
        }

        /// <summary>
        /// True when int.Parse accepts the text, so it requires an optional sign and digits within
        /// the int range. Empty text, decimals and values too large for an int give false.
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
        /// Mirror of IncrementNum that never goes below zero. "0000" would format as "-0001", so
        /// the sign check turns it back into "0000". In the prefixed form, Math.Max gives "BS-000"
        /// for "BS-000".
        /// </summary>
        public string DecrementNum(string lenum)
        {
            string lenumf = "";
            string letes = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        letes += "0";
                    }
                    lenumf = (int.Parse(lenum) - 1).ToString(letes);
                    lenumf = !lenumf.StartsWith("-") ? lenumf : 0.ToString(letes);
                }
                else
                {
                    int t = 0, tt = lenum.Length;
                    foreach (char c in lenum)
                    {
                        if (!Char.IsDigit(c))
                        {
                            t++;
                        }
                    }
                    for (int j = 0; j < (lenum.Length - t); j++)
                    {
                        letes += "0";
                    }

                    lenumf = lenum.Substring(0, t) + Math.Max(int.Parse(lenum.Substring(t, tt - t)) - 1, 0).ToString(letes);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Effectuez une recherche de préférence pour ce type de numéro", "Facture+ : Facture précédente", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return lenumf;
        }

        /// <summary>
        /// Starts a new exit. It reloads the data, proposes the next number when automatic
        /// numbering is on, loads an empty line table for the grid, resets the line-tracking state,
        /// and switches to insert mode.
        /// </summary>
        private void NouvelSortie()
        {
            try
            {
                if (_facAuto)
                {
                    ChargerDB();
                    string numX = "";
                    // DefaultIfEmpty makes an empty table give 0 instead of throwing. No row then
                    // matches, numX stays "", and IncrementNum("") shows its message and returns
                    // "".
                    int lastNum = mesSortie.AsEnumerable().Select((num) => { return num.Field<int>("NumControle"); }).DefaultIfEmpty().Max();
                    var rq1 = (from num in mesSortie.AsEnumerable()
                               where num.Field<int>("NumControle") == lastNum
                               select new NumeroDeSortie<string>(num.Field<string>("NumeroSortie")));
                    // If several rows share the highest NumControle, the last one read decides
                    // numX.
                    foreach (var sortie in rq1)
                    {
                        numX = sortie.NumSortie.ToString();
                    }
                    tbNumeroSortie.Text = IncrementNum(numX);
                }
                else
                {
                    tbNumeroSortie.Text = "";
                }

                // Loads the stored lines for this number, which is normally none. This gives
                // newLigneSortie the table's columns with no rows, ready for the grid to add to.
                // The table is cleared before Fill because Fill adds to an existing "_newLigne".
                string cmd = " select * from tb_LigneSortie where NumeroSortie='" + tbNumeroSortie.Text.Replace("'", "''") + "'; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                newLigneSortie.Clear();

                MyAdapter.SelectCommand = new OleDbCommand(cmd, Conn);
                MyAdapter.Fill(dsSortie, "_newLigne");
                newLigneSortie = dsSortie.Tables["_newLigne"];

                Conn.Close();
                dpDateSortie.SelectedDate = DateTime.Today;
                dpDateLivraison.SelectedDate = DateTime.Today;
                // Index 0 is preselected, but btEnregistrer_Click refuses an index of 0. The user
                // must therefore pick another acquirer before saving.
                cbAcquereur.SelectedIndex = 0;
                dGItems.ItemsSource = newLigneSortie.AsDataView();
                dGItems.IsReadOnly = false; dGItems.CanUserAddRows = true;
                _manip = 'I';
                NumLignF = 0;
                indexLigne = 0;
                manip = true;
                // gridFoc makes the grid's next focus select its first row, and _indexAjout
                // restarts line navigation.
                gridFoc = true; _indexAjout = 0;
                cbAcquereur.Focus();
                btEnregistrer.IsEnabled = true;
                btImprimer.IsEnabled = false;
            }
            catch (Exception)
            {
                Conn.Close();
            }
        }

        /// <summary>
        /// Opens the displayed exit for update. It loads its lines for editing, a second copy of
        /// the stored lines as the before-image, and its header row for the bound panels, then
        /// switches to update mode.
        /// </summary>
        private void ModificationSortie()
        {
            try
            {
                // Keeps a number captured earlier by tb_GotFocus, so the exit can be found under
                // its stored number even after the text box was changed. In insert mode the text
                // box value is used.
                _numReference = (_numReference != "") ? _numReference : tbNumeroSortie.Text;
                _numReference = (_manip == 'I') ? tbNumeroSortie.Text : _numReference;

                // The grid lines are read under the number in the text box, but the before-image
                // and the header are read under _numReference. When the two numbers differ, the
                // grid can start empty while updateTampon still holds the stored lines.
                string cmd = " select * from tb_LigneSortie where NumeroSortie='" + tbNumeroSortie.Text.Replace("'", "''") + "'; ";
                string cmda = " select * from tb_LigneSortie where NumeroSortie='" + _numReference.Replace("'", "''") + "'; ";
                string cmdS = " select * from tb_SortieStock where NumeroSortie='" + _numReference.Replace("'", "''") + "'; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                newLigneSortie.Clear(); updateTampon.Clear();

                MyAdapter.SelectCommand = new OleDbCommand(cmd, Conn);
                MyAdapter.Fill(dsSortie, "_newLigne");
                newLigneSortie = dsSortie.Tables["_newLigne"];
                MyAdapter.SelectCommand = new OleDbCommand(cmda, Conn);
                MyAdapter.Fill(dsSortie, "_tampon");
                updateTampon = dsSortie.Tables["_tampon"];
                // The header table is cleared by hand because it is not one of the fields cleared
                // below, and Fill would otherwise add to it.
                if (dsSortie.Tables.Contains("_ModifSrt")) dsSortie.Tables["_ModifSrt"].Clear();
                MyAdapter.SelectCommand = new OleDbCommand(cmdS, Conn);
                MyAdapter.Fill(dsSortie, "_ModifSrt");

                Conn.Close();
                dGItems.ItemsSource = newLigneSortie.AsDataView();
                dGItems.IsReadOnly = false; dGItems.CanUserAddRows = true;
                wPanelFournisseur.DataContext = dsSortie.Tables["_ModifSrt"].AsDataView();
                wpInfoplus.DataContext = dsSortie.Tables["_ModifSrt"].AsDataView();
                // The acquirer text is read before the combo is rebound, because RechercheSortie
                // may have bound the combo to the search result. The matching position in
                // mesAcquereur is then selected again. With no match, the index ends equal to the
                // row count.
                string _aqui = cbAcquereur.Text;
                cbAcquereur.ItemsSource = mesAcquereur.AsDataView();
                cbAcquereur.DisplayMemberPath = "Acquereur";
                int indexAcquereur = 0;
                foreach (DataRow dr in mesAcquereur.AsEnumerable())
                {
                    if (dr["Acquereur"].ToString() == _aqui)
                    {
                        break;
                    }
                    indexAcquereur++;
                }
                cbAcquereur.SelectedIndex = indexAcquereur;
                _manip = 'U';
                manip = true;
                NumLignF = 0;
                indexLigne = 0;

                btEnregistrer.IsEnabled = true;
                btImprimer.IsEnabled = true;
            }
            catch (Exception ex)
            {
                Conn.Close();
                MessageBox.Show(ex.Message, "Facture+ : Modification sortie", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Shows an exit read-only from the tables loaded by the last ChargerDB, without querying
        /// the database. The number is upper-cased before the exact comparison, so only numbers
        /// stored in upper case can match.
        /// </summary>
        public void RechercheSortie(string _numRef)
        {
            contParam = false; alertLogo = false;
            try
            {
                string numRef = _numRef.ToUpper();
                var rq1 = from srt in mesSortie.AsEnumerable()
                          where srt.Field<string>("NumeroSortie") == numRef
                          select srt;

                // The combo, the header panels and the grid all receive views of the matched rows.
                // The combo therefore lists only this exit's header until ModificationSortie or
                // ChargerDB rebinds it.
                cbAcquereur.ItemsSource = rq1.AsDataView();
                wPanelFournisseur.DataContext = rq1.AsDataView();
                wpInfoplus.DataContext = rq1.AsDataView();

                var rq2 = from mlS in mesLigneSortie.AsEnumerable()
                          where mlS.Field<string>("NumeroSortie") == numRef
                          select mlS;

                dGItems.ItemsSource = rq2.AsDataView();
                dGItems.IsReadOnly = true;
                // Read mode with no stored reference. Saving and printing are disabled until an
                // edit or a new exit is started.
                _manip = 'R'; _numReference = "";
                btEnregistrer.IsEnabled = false;
                btImprimer.IsEnabled = false;

                // The test is on lines, not headers, so a header with no lines also gets this
                // message. The searched number is copied into the text box so it can be used as a
                // new number.
                if (rq2.Count() <= 0)
                {
                    tbNumeroSortie.Text = numRef;
                    MessageBox.Show("Il n'y a aucune sortie référencé N° " + _numRef + " \nVérifiez le numéro ou validez le numéro s'il s'agit d'une nouvelle sortie", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes the header for the given mode inside a new transaction, then hands the same open
        /// transaction to MiseAJourQuantite, which writes the lines and commits or rolls back. Text
        /// values are quoted with inner apostrophes doubled, as in the rest of the class.
        /// </summary>
        public void ManipSortie(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                _transact = Conn.BeginTransaction();

                string cmd = "", numSrt = "'" + tbNumeroSortie.Text.Replace("'", "''") + "'";
                // The WHERE value for update and delete is the stored number when known, otherwise
                // the current one. An update can therefore rename the exit.
                string refSrt = (_numReference != "") ? "'" + _numReference.Replace("'", "''") + "'" : numSrt;

                if (laManip != 'D')
                {
                    // The acquirer number is taken from column 0 of the mesAcquereur row at the
                    // combo's index. This relies on the combo listing mesAcquereur rows in the
                    // same order.
                    string _numCli = "'" + mesAcquereur.Rows[cbAcquereur.SelectedIndex][0].ToString().Replace("'", "''") + "'";
                    string _clieSrt = "'" + cbAcquereur.Text.Replace("'", "''") + "'";
                    string _dateSrt = "'" + dpDateSortie.Text + "'";
                    string _dateLivr = "'" + dpDateLivraison.Text + "'";
                    // An empty DatePicker gives "''", which is replaced by SQL null.
                    _dateLivr = (_dateLivr != "''") ? _dateLivr : "null";
                    string _refCmdSrt = "'" + tbBonCMD.Text.Replace("'", "''") + "'";
                    string _chauSrt = "'" + tbChargerLogistique.Text.Replace("'", "''") + "'";
                    string _obsSrt = "'" + tbObservation.Text.Replace("'", "''") + "'";

                    if (laManip == 'I')
                    {
                        cmd = "insert into tb_SortieStock (NumeroSortie, NumeroAcquereur, Acquereur, DateSortie, DateLivraison, RefBonCmd, ChargerLogistique, Observation) values (" + numSrt + "," + _numCli + "," + _clieSrt + "," + _dateSrt + "," + _dateLivr + "," + _refCmdSrt + "," + _chauSrt + "," + _obsSrt + ");";
                        // Each insert spends one credit. The new value is written to two tables
                        // with the same row filter, inside the transaction. The in-memory credit
                        // is lowered before the transaction's outcome is known.
                        _larechage--;

                        string cmdup = "update _ set Credit =" + _larechage + " where NumControle ='galdevel'";
                        OleDbCommand _LigneC = new OleDbCommand(cmdup, Conn, _transact);
                        _LigneC.ExecuteNonQuery();

                        cmdup = "update tb_galdevelLicence set Credit =" + _larechage + " where NumControle ='galdevel'";
                        _LigneC = new OleDbCommand(cmdup, Conn, _transact);
                        _LigneC.ExecuteNonQuery();

                        // For a yearly licence, the first exit of a period raises the period
                        // counter and stores the period code. ChargerDB recomputes _Pasdedans from
                        // the stored codes.
                        if (_Pasdedans)
                        {
                            _iterEcheance++;
                            cmdup = "update _ set IterationEchaeance =" + _iterEcheance + " where NumControle ='galdevel'";
                            OleDbCommand CLigne = new OleDbCommand(cmdup, Conn, _transact);
                            CLigne.ExecuteNonQuery();

                            cmdup = "insert into _P values('"+ _codePerio+ "');";
                            CLigne = new OleDbCommand(cmdup, Conn, _transact);
                            CLigne.ExecuteNonQuery();
                        }
                    }

                    if (laManip == 'U')
                    {
                        cmd = "update tb_SortieStock set NumeroSortie=" + numSrt + ", NumeroAcquereur=" + _numCli + ", Acquereur=" + _clieSrt + ", DateSortie=" + _dateSrt + ", DateLivraison=" + _dateLivr + ", RefBonCmd=" + _refCmdSrt + ", ChargerLogistique=" + _chauSrt + ", Observation=" + _obsSrt + " where NumeroSortie=" + refSrt + "; ";
                    }
                }
                // Delete reloads mesLigneSortie inside the transaction before the lines are
                // removed, because MiseAJourQuantite reads those rows to put the stock back. The
                // lines are deleted before the header.
                if (laManip == 'D')
                {
                    MyAdapter.SelectCommand = new OleDbCommand(" select * from tb_LigneSortie; ", Conn, _transact);
                    mesLigneSortie.Clear(); MyAdapter.Fill(dsSortie, "tb_LigneSortie");
                    string cmdd = "delete from tb_LigneSortie where NumeroSortie=" + refSrt + "; ";
                    OleDbCommand CLigne = new OleDbCommand(cmdd, Conn, _transact);
                    CLigne.ExecuteNonQuery();

                    cmd = "delete from tb_SortieStock where NumeroSortie=" + refSrt + "; ";
                }
                // The header command runs last. In 'I' mode MiseAJourQuantite then inserts the
                // lines under the same number.
                OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                _Ligne.ExecuteNonQuery();

                bool valide = MiseAJourQuantite(laManip);

                Conn.Close();
                // Only a committed change clears the stored reference and leaves edit mode. After
                // a rollback the grid stays editable with the same reference.
                if (valide) { _numReference = ""; manip = false; }
            }
            catch (Exception ex)
            {
                // Closing the connection rolls back a transaction left open by a failure before
                // MiseAJourQuantite ran. msgManip is set after the error box, so the caller's
                // message box then shows this advice.
                Conn.Close();
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de la sortie existent déjà. \n Vérifiez vos données et réessayez…";
                MessageBox.Show(ex.Message, "Facture+ : Mise à jour sortie", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Writes the grid lines for the given mode and applies the matching stock moves to
        /// tb_Article and tb_LotArticle within _transact. It commits and returns true only when
        /// every line has an article number and a quantity; otherwise it rolls back everything,
        /// including the header written by ManipSortie.
        /// </summary>
        public bool MiseAJourQuantite(char laManip)
        {
            bool continuer;
            try
            {
                continuer = true;
                if (laManip == 'I')
                {
                    // If the grid holds no rows, the loop does nothing and the header alone is
                    // committed, with msgManip keeping its previous text.
                    foreach (DataRow dr in newLigneSortie.AsEnumerable())
                    {
                        string nomA = dr["NomArticle"].ToString();
                        string numA = dr["NumeroArticle"].ToString();
                        // The comma is replaced so the quantity reads as a decimal number in the
                        // SQL text, for example "2,5" becomes 2.5.
                        string QntC = dr["Quantite"].ToString().Replace(",", ".");

                        if (numA != "" && QntC != "")
                        {
                            string codeA = "'" + dr["NumeroLigne"].ToString().Replace("'", "''") + "'";
                            string lotA = dr["NumeroLot"].ToString().Replace("'", "''");
                            // An empty lot is stored as 'lot-unique'. That same value is then used
                            // in the lot-stock filter, and documentImpression prints it as blank.
                            lotA = (lotA != "") ? "'" + lotA + "'" : "'lot-unique'";
                            string numSrt = "'" + tbNumeroSortie.Text.Replace("'", "''") + "'";
                            string _dtFab = "'" + dr["DateFabrication"].ToString().Replace("'", "''") + "'";
                            _dtFab = _dtFab != "''" ? _dtFab : "null";
                            string _dtPer = "'" + dr["DatePeremption"].ToString().Replace("'", "''") + "'";
                            _dtPer = _dtPer != "''" ? _dtPer : "null";
                            string _numRef = "'" + _article.Quel_RefLo(nomA).Replace("'", "''") + "'";

                            nomA = "'" + nomA.Replace("'", "''") + "'";
                            numA = "'" + numA.Replace("'", "''") + "'";

                            // Each line is inserted, then the article stock goes down by the
                            // quantity and Rotation goes up by one. After that the lot row
                            // matching the article's reference (from Quel_RefLo), lot and article
                            // number loses the quantity from both QtActuelle and StockDepot1.
                            string cmd = "insert into tb_LigneSortie (NumeroLigne, NumeroArticle, NomArticle, NumeroLot, DateFabrication, DatePeremption, Quantite, NumeroSortie ) values (" + codeA + "," + numA + "," + nomA + "," + lotA + "," + _dtFab + "," + _dtPer + "," + QntC + "," + numSrt + ");";
                            OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                            _Ligne.ExecuteNonQuery();
                            cmd = "update tb_Article set StockArticle = (StockArticle - " + QntC + "), Rotation = (Rotation + 1) where NumeroArticle =" + numA + ";";
                            _Ligne = new OleDbCommand(cmd, Conn, _transact);
                            _Ligne.ExecuteNonQuery();

                            cmd = "update tb_LotArticle  set QtActuelle = (QtActuelle - " + QntC + "), StockDepot1 = (StockDepot1 - " + QntC + ") where NumeroReference ="+_numRef+" and NumeroLot ="+ lotA + " and NumeroArticle ="+ numA + ";";
                            _Ligne = new OleDbCommand(cmd, Conn, _transact);
                            _Ligne.ExecuteNonQuery();

                            msgManip = "Sortie de stock enregistré avec succès...";
                        }
                        else
                        {
                            // One incomplete line stops the loop at once. The rollback below then
                            // undoes the lines already written and the header.
                            msgManip = "La quatité à sortir du stock réel est obligatoire...";
                            continuer = false;
                            break;
                        }
                    }
                }
                if (laManip == 'U')
                {
                    // AcceptChanges removes rows deleted in the grid and marks the rest unchanged.
                    // The loop then sees only the rows still shown; a deleted row would throw on
                    // field access.
                    newLigneSortie.AcceptChanges();
                    foreach (DataRow dr in newLigneSortie.AsEnumerable())
                    {
                        bool isFound = false;
                        string nomA = dr["NomArticle"].ToString();
                        string numA = dr["NumeroArticle"].ToString();
                        string QntA = dr["Quantite"].ToString().Replace(",", ".");
                        if (numA != "" && QntA != "")
                        {
                            string Clef = "", codeA = "", numSrt = "", QntT = "0";
                            // A grid line matches a stored line when both NumControle and
                            // NomArticle are equal. New grid rows have an empty NumControle and
                            // normally match nothing, so they are inserted below.
                            foreach (DataRow dr2 in updateTampon.AsEnumerable())
                            {
                                if (dr2["NumControle"].ToString() == dr["NumControle"].ToString() && dr2["NomArticle"].ToString() == dr["NomArticle"].ToString())
                                {
                                    Clef = dr2["NumControle"].ToString();
                                    codeA = dr2["NumeroLigne"].ToString();
                                    numSrt = dr2["NumeroSortie"].ToString().Replace("'", "''");
                                    numSrt = "'" + numSrt + "'";
                                    QntT = dr2["Quantite"].ToString().Replace(",", ".");
                                    isFound = true;
                                    break;
                                }
                            }

                            string _codeA = "'" + dr["NumeroLigne"].ToString().Replace("'", "''") + "'";
                            string _LotA = dr["NumeroLot"].ToString().Replace("'", "''");
                            _LotA = (_LotA != "") ? "'" + _LotA + "'" : "'lot-unique'";
                            string _numSrt = "'" + tbNumeroSortie.Text.Replace("'", "''") + "'";
                            string _dtFab = "'" + dr["DateFabrication"].ToString().Replace("'", "''") + "'";
                            _dtFab = _dtFab != "''" ? _dtFab : "null";
                            string _dtPer = "'" + dr["DatePeremption"].ToString().Replace("'", "''") + "'";
                            _dtPer = _dtPer != "''" ? _dtPer : "null";
                            string _numRef = "'" + _article.Quel_RefLo(nomA).Replace("'", "''") + "'";

                            nomA = "'" + nomA.Replace("'", "''") + "'";
                            numA = "'" + numA.Replace("'", "''") + "'";
                            if (isFound)
                            {
                                codeA = "'" + codeA.Replace("'", "''") + "'";
                                // qtecalcul is the stored quantity minus the new one. With 10
                                // stored and 7 entered it is 3: the line becomes 10 - 3 = 7, and 3
                                // goes back to article and lot stock. With 12 entered it is -2, so
                                // stock drops by 2. The Replace turns a comma decimal from the
                                // current culture back into a dot.
                                string qtecalcul = (float.Parse(QntT, System.Globalization.CultureInfo.InvariantCulture) - float.Parse(QntA, System.Globalization.CultureInfo.InvariantCulture)).ToString().Replace(",", ".");


                                // The WHERE uses the stored line number, NumControle and stored
                                // exit number. The SET moves the line to the current exit number,
                                // so a renamed exit keeps its lines.
                                string cmd = "update tb_LigneSortie set NumeroLigne=" + _codeA + ", NumeroArticle =" + numA + ", NomArticle =" + nomA + ", NumeroLot =" + _LotA + ", DateFabrication =" + _dtFab + ", DatePeremption =" + _dtPer + ", Quantite =(Quantite - " + qtecalcul + "), NumeroSortie =" + _numSrt + " where NumeroLigne=" + codeA + " and NumControle=" + Clef + " and NumeroSortie =" + numSrt + ";";
                                OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                                cmd = "update tb_Article set StockArticle = (StockArticle + " + qtecalcul + ") where NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();

                                cmd = "update tb_LotArticle set QtActuelle = (QtActuelle + " + qtecalcul + "), StockDepot1 = (StockDepot1 + " + qtecalcul + ") where NumeroReference =" + _numRef + " and NumeroLot ="+_LotA+" and NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                            }
                            else
                            {
                                // Unmatched lines are treated like lines of a new exit: they are
                                // inserted, and their quantity is taken from article and lot stock
                                // with Rotation raised by one.
                                string cmd = "insert into tb_LigneSortie (NumeroLigne, NumeroArticle, NomArticle, NumeroLot, DateFabrication, DatePeremption, Quantite, NumeroSortie ) values (" + _codeA + "," + numA + "," + nomA + "," + _LotA + "," + _dtFab + "," + _dtPer + "," + QntA + "," + _numSrt + ");";
                                OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                                cmd = "update tb_Article set StockArticle = (StockArticle - " + QntA + "), Rotation = (Rotation + 1) where NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                                cmd = "update tb_LotArticle  set QtActuelle = (QtActuelle - " + QntA + "), StockDepot1 = (StockDepot1 - " + QntA + ") where NumeroReference =" + _numRef + " and NumeroLot ="+_LotA+" and NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            // Same stop rule as in insert mode. A line missing its article or
                            // quantity rolls back the whole update.
                            msgManip = "La quatité du stock réel est obligatoire...";
                            continuer = false;
                            break;
                        }
                    }
                    // Second pass: each stored line with no matching grid line was removed by the
                    // user. It is deleted, and its quantity goes back to article and lot stock
                    // with Rotation lowered by one.
                    if (continuer)
                    {
                        foreach (DataRow dr in updateTampon.AsEnumerable())
                        {
                            bool estSupprimee = true;
                            foreach (DataRow dr1 in newLigneSortie.AsEnumerable())
                            {
                                if (dr1["NumControle"].ToString() == dr["NumControle"].ToString() && dr1["NomArticle"].ToString() == dr["NomArticle"].ToString())
                                {
                                    estSupprimee = false; break;
                                }
                            }

                            if (estSupprimee)
                            {
                                string Clef = dr["NumControle"].ToString();
                                string codeA = "'" + dr["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                // The stored lot is used as is. Lines are saved with 'lot-unique'
                                // when the lot was empty, so the lot filter still finds the same
                                // lot row.
                                string LotA = "'" + dr["NumeroLot"].ToString().Replace("'", "''") + "'";
                                string numSrt = "'" + dr["NumeroSortie"].ToString().Replace("'", "''") + "'";
                                string nomA = dr["NomArticle"].ToString(); string numA = "'" + dr["NumeroArticle"].ToString().Replace("'", "''") + "'";
                                string _numRef = "'" + _article.Quel_RefLo(nomA).Replace("'", "''") + "'";
                                string QntT = dr["Quantite"].ToString().Replace(",", ".");

                                string cmd = "delete from tb_LigneSortie where NumeroLigne =" + codeA + " and NumeroSortie =" + numSrt + " and NumControle =" + Clef + ";";
                                OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                                cmd = "update tb_Article set StockArticle = (StockArticle + " + QntT + "), Rotation = (Rotation - 1) where NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();

                                cmd = "update tb_LotArticle set QtActuelle = (QtActuelle + " + QntT + "), StockDepot1 = (StockDepot1 + " + QntT + ") where NumeroReference =" + _numRef + " and NumeroLot ="+LotA+" and NumeroArticle =" + numA + ";";
                                _Ligne = new OleDbCommand(cmd, Conn, _transact);
                                _Ligne.ExecuteNonQuery();
                            }
                        }
                        msgManip = "Modification validée avec succès...";
                    }
                }
                if (laManip == 'D')
                {
                    // The lines are chosen by the number in the text box, from the copy
                    // ManipSortie reloaded inside the transaction. The rows were already deleted
                    // from the database, but this in-memory copy still holds them.
                    var rqf = mesLigneSortie.AsEnumerable().Where(mlst => mlst.Field<string>("NumeroSortie") == tbNumeroSortie.Text);
                    foreach (DataRow dr in rqf.AsEnumerable())
                    {
                        string numA = dr["NumeroArticle"].ToString().Replace("'", "''"); string QntA = dr["Quantite"].ToString().Replace(",", ".");
                        // Lines missing an article or quantity are skipped here instead of
                        // stopping, so a delete always commits unless a command throws.
                        if (numA != "" && QntA != "")
                        {
                            string nomA = dr["NomArticle"].ToString();
                            string _numRef = "'" + _article.Quel_RefLo(nomA).Replace("'", "''") + "'";
                            string _LotA = "'" + dr["NumeroLot"].ToString().Replace("'", "''") + "'";
                            string cmd = "update tb_Article set StockArticle = (StockArticle + " + QntA + "), Rotation = (Rotation - 1) where NumeroArticle ='" + numA + "'";
                            OleDbCommand _Ligne = new OleDbCommand(cmd, Conn, _transact);
                            _Ligne.ExecuteNonQuery();
                            cmd = "update tb_LotArticle set QtActuelle = (QtActuelle + " + QntA + "), StockDepot1 = (StockDepot1 + " + QntA + ") where NumeroReference =" + _numRef + " and NumeroLot ="+_LotA+" and NumeroArticle ='" + numA + "';";
                            _Ligne = new OleDbCommand(cmd, Conn, _transact);
                            _Ligne.ExecuteNonQuery();
                        }
                    }
                    msgManip = "Suppression effectuée avec succès...";
                }

                // Success disables saving and enables printing. A validation failure rolls back,
                // and the method returns false so ManipSortie keeps edit mode.
                if (continuer)
                {
                    _transact.Commit();
                    btEnregistrer.IsEnabled = false;
                    btImprimer.IsEnabled = true;
                }
                else
                {
                    _transact.Rollback();
                }
                return continuer;
            }
            catch (Exception ex)
            {
                // Any command failure undoes the header and every line, and the method returns
                // false.
                _transact.Rollback();
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de la sortie existent déjà. Vérifiez vos données et réessayez…";
                MessageBox.Show(ex.Message, "Facture+ : Mise à jour stock", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Writes a value into the DataRowView behind grid row row. col is a position among the
        /// table's columns as returned by select *, not a grid column index. When the row has no
        /// generated container (for example, scrolled out of view) or row is out of range, the
        /// exception is swallowed and nothing is written.
        /// </summary>
        public void SetCellValue(int row, int col, string valeur)
        {
            try
            {
                DataGridRow dgrow = (DataGridRow)dGItems.ItemContainerGenerator.ContainerFromItem(dGItems.Items[row]);
                DataRowView drv = (DataRowView)dgrow.Item;

                drv[col] = valeur;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills the current grid line from the article chosen by name. It numbers the line, gets
        /// the article data, writes the article number, lot and dates, warns once when stock is at
        /// or below the threshold, and sets or caps the quantity. It is called from the grid's
        /// selection and focus events while editing.
        /// </summary>
        public void AjoutLigneSortie()
        {
            contParam = false; alertLogo = false;
            try
            {
                // Reaching a row index not seen before starts a new line: the scratch values
                // reset, the line count grows by one, and the warning is armed again.
                if (indexLigne >= NumLignF)
                {
                    numL = "0"; numA = ""; nomA = ""; lotA = "0"; DtFA = "null"; DtPA = "null"; QntA = "0"; SeuA = "0"; QntC = "0"; le_row = 0; NumLignF++;
                    alerte = true; gotFocus = false; _show = true;
                }

                // The number is written using indexLigne as it stood before the selection is read
                // below: row 0 gets "1", row 1 gets "2".
                SetCellValue(indexLigne, 0, (indexLigne + 1).ToString());

                // Only the first selected row is read. Its name and quantity drive the rest of the
                // method, and its position becomes the row to fill.
                foreach (DataRowView drv in dGItems.SelectedItems)
                {
                    nomA = drv["NomArticle"].ToString();
                    QntC = drv["Quantite"].ToString();
                    DataGridRow dgrow = (DataGridRow)dGItems.ItemContainerGenerator.ContainerFromItem(drv);
                    le_row = dGItems.ItemContainerGenerator.IndexFromContainer(dgrow);
                    indexLigne = le_row;
                    break;
                }

                if (!string.IsNullOrEmpty(nomA))
                {
                    // Quel_Data returns '|'-separated fields, read in this order: article number,
                    // stock quantity, lot, stock threshold, manufacturing date, expiry date. Fewer
                    // than six fields throw, and the catch clears gotFocus.
                    string drv = _article.Quel_Data(nomA);
                    if (_show)
                    {
                        _show = false;
                    }
                    string[] breakdata = drv.Split('|');
                    numA = breakdata[0];
                    QntA = breakdata[1];
                    lotA = breakdata[2];
                    SeuA = breakdata[3];
                    DtFA = breakdata[4];
                    DtPA = breakdata[5];
                    SetCellValue(le_row, 1, numA);
                    SetCellValue(le_row, 3, lotA);
                    SetCellValue(le_row, 4, DtFA);
                    SetCellValue(le_row, 5, DtPA);
                    if (alerte)
                    {
                        alerte = false;
                        // Both values are parsed with the current culture. The warning shows at
                        // most once per line because alerte is cleared first.
                        if (float.Parse(QntA) <= float.Parse(SeuA) && _alA)
                        {
                            MessageBox.Show("Pensez à refaire le stock de ce produit !!! Ce produit sera ajouté au tableau de bord", "Facture+ : Alerte réapprovisionnement", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                    // A line with no quantity gets 1.
                    if (QntC == "")
                    {
                        SetCellValue(le_row, 6, "1");
                    }
                    if (QntC != "1" && QntC != "")
                    {
                        // In insert mode a quantity above the stock is lowered to the stock: with
                        // 15 entered and 10 in stock, 10 is written. int.Parse throws on a decimal
                        // quantity such as "2,5", which ends in the catch without writing.
                        QntC = (_manip == 'I') && int.Parse(QntC) > int.Parse(QntA) ? QntA : QntC;
                        SetCellValue(le_row, 6, QntC);
                    }

                }
                // A successful fill allows the next keyboard focus on a cell to fill again.
                gotFocus = true;
            }
            catch (Exception)
            {
                gotFocus = false;
            }
        }

        #endregion méthodes

        #region événements

        /// <summary>
        /// A selection change while editing starts a fresh fill, so gotFocus is cleared first and
        /// AjoutLigneSortie sets it again if it succeeds.
        /// </summary>
        private void dGItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (manip == true)
            {
                gotFocus = false;
                AjoutLigneSortie();
            }
        }

        /// <summary>
        /// Fills only after the previous fill succeeded, which limits repeated fills as focus moves
        /// between cells.
        /// </summary>
        private void DgCell_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (gotFocus == true)
            {
                AjoutLigneSortie();
            }
        }

        /// <summary>
        /// Leaving a cell refills the line. Leaving the column headed "DatePeremp" moves the
        /// current cell to column 1 of the next row: with row 2 selected it goes to row 3. With
        /// nothing selected the index is -1 + 1 = 0, which is then forced to 1. On the last row
        /// Items throws and the catch ignores it.
        /// </summary>
        private void DgCell_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                if (manip == true)
                {
                    AjoutLigneSortie();
                }
                if (dGItems.CurrentColumn.Header.ToString() == "DatePeremp")
                {
                    _indexAjout = dGItems.SelectedIndex + 1; _indexAjout = _indexAjout == 0 ? 1 : _indexAjout;
                    DataGridCellInfo _dgc = new DataGridCellInfo(dGItems.Items[_indexAjout], dGItems.Columns[1]);
                    dGItems.CurrentCell = _dgc; dGItems.ScrollIntoView(dGItems.Items[_indexAjout]);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Only the first focus after NouvelSortie does this. With an empty table and
        /// CanUserAddRows on, Items[0] is the new-row placeholder.
        /// </summary>
        private void dGItems_GotFocus(object sender, RoutedEventArgs e)
        {
            if (gridFoc)
            {
                gridFoc = false;
                dGItems.SelectedItem = dGItems.Items[0]; dGItems.ScrollIntoView(dGItems.Items[0]);
            }
        }

        #region tb

        /// <summary>
        /// Captures the exit number before the user edits it, outside update mode, so that
        /// ModificationSortie and ManipSortie can still find the stored exit.
        /// </summary>
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            _numReference = (tbNumeroSortie.Text != "" && _manip != 'U') ? tbNumeroSortie.Text : _numReference;
        }

        /// <summary>
        /// Empties the search box, including its hint text, when it gets focus.
        /// </summary>
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            tbRecherche.Text = "";
        }

        /// <summary>
        /// Enter in the search box runs the same search as the button.
        /// </summary>
        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btRechercher_Click(sender, e);
            }
        }

        #endregion

        #region boutons

        private void btNouvelleSortie_Click(object sender, RoutedEventArgs e)
        {
            NouvelSortie();
        }

        private void btModifSortie_Click(object sender, RoutedEventArgs e)
        {
            ModificationSortie();
        }

        /// <summary>
        /// After confirmation, the exit in the text box is deleted with its lines and its stock is
        /// restored. The reload runs after a Yes even when the number is empty, so the screen shows
        /// fresh data.
        /// </summary>
        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string message = "Voulez vous supprimer cette sortie ?";
            MessageBoxResult result = MessageBox.Show(message, "Facture+ : Suppression sortie", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                _manip = 'D';
                if (tbNumeroSortie.Text != "")
                {
                    ManipSortie(_manip);
                    MessageBox.Show(msgManip, "Facture+ : Suppression sortie", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                ChargerDB();
            }
        }

        /// <summary>
        /// Saving needs an exit number and an acquirer index above 0, so the first acquirer row
        /// cannot be saved. In modes other than 'I' and 'U' the click does nothing.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cbAcquereur.SelectedIndex > 0 && tbNumeroSortie.Text != "")
                {
                    if (_manip == 'I')
                    {
                        string message = "Voulez vous enregistrer cette sortie ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Nouvelle sortie", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipSortie(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Nouvelle sortie", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                    if (_manip == 'U')
                    {
                        string message = "Voulez vous valider les modifications sur cette sortie ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Modification sortie", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipSortie(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Modification sortie", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Un numéro de sortie et un acquéreur sont obligatoire!!!", "Facture+ : Enregistrement sortie", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Enregistrement sortie", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Refuses an empty box and the hint text.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            if (tbRecherche.Text != "" && tbRecherche.Text != "Numéro recherche ici !!!")
            {
                RechercheSortie(tbRecherche.Text);
            }
            else
            {
                MessageBox.Show("Saisissez le numéro de référence de la sortie à chercher d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// Searches for the next number in memory: "BS-007" searches "BS-008". If IncrementNum
        /// fails, it returns "" and the search reports that nothing was found.
        /// </summary>
        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroSortie.Text != "")
            {
                string numcour = IncrementNum(tbNumeroSortie.Text);
                RechercheSortie(numcour);
            }
        }

        /// <summary>
        /// Searches for the previous number, never below zero.
        /// </summary>
        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroSortie.Text != "")
            {
                string numcour = DecrementNum(tbNumeroSortie.Text);
                RechercheSortie(numcour);
            }
        }

        /// <summary>
        /// Runs LieParam once, when the first bound value reaches tbNomS.
        /// </summary>
        private void tbNomS_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (contParam)
            {
                LieParam(); contParam = false;
            }
        }

        /// <summary>
        /// Brings the main window forward, then closes this one.
        /// </summary>
        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Activate(); Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The acquirer window receives the current credit, including any decrements made here,
        /// then this window closes.
        /// </summary>
        private void btAjoutAcquereur_Click(object sender, RoutedEventArgs e)
        {
            Acquereur acquereur = new Acquereur(_larechage, _Lutilisateur,_NomLicence); acquereur.Show(); Close();
        }

        /// <summary>
        /// The product window is opened with the same credit, user and licence name, then this
        /// window closes.
        /// </summary>
        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            Produit produit = new Produit(_larechage, _Lutilisateur,_NomLicence);
            produit.Show(); Close();
        }

        private void btlisting_Click(object sender, RoutedEventArgs e)
        {
            LesListings _listSortie = new LesListings("s"); _listSortie.Show();
        }

        /// <summary>
        /// Prints the exit. With _isImprAuto set, it goes straight to the default print queue
        /// without a confirmation or a dialog; otherwise the user confirms and picks a printer. Any
        /// exception is shown in a message box.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.PrintDialog m_PrintDialog = new System.Windows.Controls.PrintDialog();
                if (!_isImprAuto)
                {
                    string mess = "Voulez vous imprimer cette sortie";
                    MessageBoxResult res = MessageBox.Show(mess, "Facture+ : Impression sortie", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        if (m_PrintDialog.ShowDialog() == true)
                        {
                            FlowDocument _fd = documentImpression(true);
                            _fd.Name = "SortieImprime";
                            IDocumentPaginatorSource idpSource = _fd;
                            m_PrintDialog.PrintDocument(idpSource.DocumentPaginator, "Impression sortie N°: " + tbNumeroSortie.Text);
                        }
                    }
                }
                else
                {
                    FlowDocument _fd = documentImpression(true);
                    _fd.Name = "SortieImprime";
                    IDocumentPaginatorSource idpSource = _fd;
                    m_PrintDialog.PrintDocument(idpSource.DocumentPaginator, "Impression sortie N°: " + tbNumeroSortie.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Builds the printed exit slip as a FlowDocument with one 18-column table per page. Each
        /// table holds the company and acquirer header, the column titles, up to 20 line rows, a
        /// separator and a page footer. Lines come from newLigneSortie, not from the grid's current
        /// source. With no lines an empty document is returned, and an exception returns the
        /// document as built so far.
        /// </summary>
        private FlowDocument documentImpression(bool _confirmation)
        {
            FlowDocument flowDoc = new FlowDocument();
            try
            {
                var rq = from num in newLigneSortie.AsEnumerable()
                         select num.Field<string>("NumeroLigne");
                int nbrePG = rq.Count();

                if (nbrePG > 0)
                {
                    // The arrays have 20 extra slots, so indices past the last line read null and
                    // print as blank rows on the last page. drQA, drQC and _artl are only read
                    // when avecPrix is set.
                    string[] drvd = new string[nbrePG + 20]; string[] drQ = new string[nbrePG + 20]; string[] drQA = new string[nbrePG + 20]; string[] drQC = new string[nbrePG + 20];
                    string[] _artl = new string[nbrePG + 20]; string[] _lotA = new string[nbrePG + 20]; string[] _DtFA = new string[nbrePG + 20]; string[] _DtPA = new string[nbrePG + 20];
                    int parcours = 0;
                    foreach (DataRow dre in newLigneSortie.AsEnumerable())
                    {
                        drvd[parcours] = dre["NomArticle"].ToString();
                        drQ[parcours] = dre["Quantite"].ToString();
                        _lotA[parcours] = dre["NumeroLot"].ToString();
                        _DtFA[parcours] = dre["DateFabrication"].ToString();
                        _DtPA[parcours] = dre["DatePeremption"].ToString();
                        parcours++;
                    }

                    string addre1 = "", addre2 = "", numcli;
                    char[] param = { ' ' };
                    // The acquirer number is taken as the combo text up to the first space, so the
                    // combo text is expected to be "number name". If several rows match, the last
                    // one sets the address.
                    string[] resul = cbAcquereur.Text.Split(param);
                    numcli = resul[0];
                    var rCli = from _dCli in mesAcquereur.AsEnumerable()
                               where _dCli.Field<string>("NumeroAcquereur") == numcli
                               select _dCli;

                    foreach (DataRow _DrA in rCli.AsEnumerable())
                    {
                        addre1 = _DrA["AdresseLAcquereur"].ToString() + " " + _DrA["VilleAcquereur"].ToString();
                        // The contact is the first non-empty value among Tel1, Tel2 and email. The
                        // mobile number, or the email when it is missing, is appended after " | ".
                        addre2 = _DrA["Tel1Acquereur"].ToString(); addre2 = (addre2 != "") ? addre2 : _DrA["Tel2Acquereur"].ToString();
                        addre2 = (addre2 != "") ? addre2 : _DrA["EmailAcquereur"].ToString();
                        string addTels = _DrA["PortableAcquereur"].ToString();
                        addTels = (addTels != "") ? addTels : _DrA["EmailAcquereur"].ToString();
                        addre2 = (addTels != "") ? "Contact : " + addre2 + " | " + addTels : "Contact : " + addre2;
                    }

                    flowDoc.Name = "flowDoc";
                    flowDoc.FontFamily = new System.Windows.Media.FontFamily("Arial");
                    flowDoc.FontSize = 12;
                    flowDoc.TextAlignment = TextAlignment.Justify;
                    flowDoc.ColumnWidth = 840;
                    flowDoc.Background = System.Windows.Media.Brushes.White;

                    // refeFaP counts the lines still to place and limite is the number of line
                    // rows per page. avecPrix is false and is never set in this method, so the lot
                    // and date columns are printed instead of price columns.
                    int pagineP = 0, parcourt = 0, refeFaP = nbrePG, noTableauP = 0, limite = 20; bool avecPrix = false;
                    // Each row drawn lowers refeFaP by one, blank rows included. With 25 lines,
                    // page 1 takes indices 0 to 19 and leaves refeFaP at 5. Page 2 takes 20 to 39,
                    // of which 25 to 39 are blank, and ends at -15, which stops the loop.
                    while (refeFaP > 0)
                    {
                        // pagineP is rows taken off the previous page; it is zero unless avecPrix
                        // shortened that page.
                        refeFaP += pagineP;
                        int gre = limite;

                        Table table = new Table();
                        table.BorderThickness = new Thickness(1);
                        table.Margin = new Thickness(52, 0, 58, 0);
                        flowDoc.Blocks.Add(table);

                        int extension1 = 18;
                        int extuneCol = 18;
                        for (int i = 0; i < extension1; i++)
                        {
                            table.Columns.Add(new TableColumn());
                        }

                        table.RowGroups.Add(new TableRowGroup());

                        int extension2 = 5;

                        for (int i = 0; i < extension2; i++)
                        {
                            table.RowGroups[0].Rows.Add(new TableRow());
                        }

                        //remplir sa rangée globale
                        TableCell GLOBALin = new TableCell();
                        GLOBALin.ColumnSpan = extuneCol;
                        GLOBALin.Padding = new Thickness(0, 15, 0, 0);
                        table.RowGroups[0].Rows[0].Cells.Add(GLOBALin);

                        //ajouter à la rangee 0 un tableau de deux colonnes
                        Table tableSoci = new Table();
                        tableSoci.CellSpacing = 0;
                        tableSoci.BorderThickness = new Thickness(1);

                        for (int i = 0; i < 2; i++)
                        {
                            tableSoci.Columns.Add(new TableColumn());
                        }

                        tableSoci.RowGroups.Add(new TableRowGroup());

                        for (int i = 0; i < 3; i++)
                        {
                            tableSoci.RowGroups[0].Rows.Add(new TableRow());
                        }

                        GLOBALin.Blocks.Add(tableSoci);

                        TableCell Socin = new TableCell(); Socin.FontSize = 15;

                        TableCell Clientin = new TableCell(); Clientin.FontSize = 15; Clientin.TextAlignment = TextAlignment.Right;

                        tableSoci.RowGroups[0].Rows[0].Cells.Add(Socin);
                        tableSoci.RowGroups[0].Rows[0].Cells.Add(Clientin);


                        Table tableSoc = new Table();//table sous deux colonnes : societe

                        for (int i = 0; i < 2; i++)
                        {
                            tableSoc.Columns.Add(new TableColumn());
                        }

                        tableSoc.RowGroups.Add(new TableRowGroup());

                        for (int i = 0; i < 2; i++)
                        {
                            tableSoc.RowGroups[0].Rows.Add(new TableRow());
                        }

                        Socin.Blocks.Add(tableSoc);

                        TableCell Logon = new TableCell();
                        Logon.ColumnSpan = 2;

                        tableSoc.RowGroups[0].Rows[0].Cells.Add(Logon);

                        System.Windows.Controls.Image imgSoc = new System.Windows.Controls.Image();
                        imgSoc.Height = 90;
                        imgSoc.Source = imgLogo.Source;

                        Paragraph imge = new Paragraph(); imge.Inlines.Add(imgSoc);

                        string tr = lbNomSociete.Content.ToString(); Paragraph text1 = new Paragraph(new Run(tr));
                        text1.FontSize = 23;

                        // A logo from a "pack" URI, as with the placeholder image, prints the
                        // company name as text instead of an image.
                        if (imgSoc.Source.ToString().Substring(0, 4) == "pack")
                        {
                            Logon.Blocks.Add(text1);
                        }
                        else
                        {
                            Logon.Blocks.Add(imge);
                        }

                        TableCell Addrin = new TableCell();
                        Addrin.Foreground = System.Windows.Media.Brushes.CadetBlue;
                        Addrin.ColumnSpan = 2;

                        tableSoc.RowGroups[0].Rows[1].Cells.Add(Addrin);

                        string text2 = lbAdresse.Content.ToString().ToUpper();

                        if (avecPrix && text2.Length > 47)
                        {
                            gre--;
                        }

                        Paragraph text3 = new Paragraph(new Run(text2));
                        Paragraph text4 = new Paragraph(new Run(_lecourier));
                        // The telephone line is cut to 45 characters.
                        _letefon = _letefon.Length > 45 ? _letefon.Substring(0, 45) : _letefon;
                        Paragraph text6 = new Paragraph(new Run(_letefon));
                        Paragraph text5 = new Paragraph(new Run(_leimail));


                        Addrin.Blocks.Add(text3);
                        Addrin.Blocks.Add(text4);
                        Addrin.Blocks.Add(text6);
                        Addrin.Blocks.Add(text5);


                        Paragraph loin = new Paragraph(new Run(""));
                        Paragraph loin1 = new Paragraph(new Run(""));

                        Paragraph spacetableSoci = new Paragraph(new Run("----------------"));

                        Paragraph daCli = new Paragraph(new Run("Logistique : " + tbChargerLogistique.Text));
                        Paragraph daCom = new Paragraph(new Run("Le " + dpDateSortie.Text));
                        Paragraph apro = new Paragraph(new Run("Ref : " + tbBonCMD.Text));
                        apro.FontWeight = FontWeights.SemiBold;


                        Clientin.Foreground = System.Windows.Media.Brushes.Gray;
                        Clientin.Blocks.Add(loin);
                        Clientin.Blocks.Add(loin1);
                        Clientin.Blocks.Add(daCom);
                        Clientin.Blocks.Add(spacetableSoci);
                        Clientin.Blocks.Add(apro);
                        Clientin.Blocks.Add(daCli);


                        TableCell Factin = new TableCell();
                        Factin.ColumnSpan = 2;
                        Factin.FontWeight = FontWeights.UltraLight;
                        Factin.FontSize = 25;
                        Factin.TextAlignment = TextAlignment.Center;
                        Factin.Foreground = System.Windows.Media.Brushes.CadetBlue;

                        tableSoci.RowGroups[0].Rows[1].Cells.Add(Factin);

                        string text = "BORDEREAU DE SORTIE";

                        Paragraph factTitre = new Paragraph(new Run(text));
                        factTitre.FontSize = 40;
                        Paragraph numfac = new Paragraph(new Run("N° : " + tbNumeroSortie.Text));

                        Factin.Blocks.Add(factTitre);
                        Factin.Blocks.Add(numfac);
                        Factin.Blocks.Add(loin);

                        TableCell footin = new TableCell();

                        TableCell Addrcliin = new TableCell(); Addrcliin.TextAlignment = TextAlignment.Right;
                        Addrcliin.FontSize = 15; Addrcliin.Foreground = System.Windows.Media.Brushes.Gray; Addrcliin.FontWeight = FontWeights.UltraLight;

                        tableSoci.RowGroups[0].Rows[2].Cells.Add(footin);
                        tableSoci.RowGroups[0].Rows[2].Cells.Add(Addrcliin);


                        // The name runs from the first space, leading space included, and is cut
                        // to 35 characters. Text with no space gives IndexOf -1, and Substring
                        // throws, which ends the build in the catch.
                        string clic = cbAcquereur.Text.Substring(cbAcquereur.Text.IndexOf(" "));
                        clic = clic.Length > 35 ? clic.Substring(0, 35) : clic;

                        Paragraph nomcli = new Paragraph(new Run(clic));
                        nomcli.FontSize = 16;
                        nomcli.Foreground = System.Windows.Media.Brushes.Black;

                        if (avecPrix && addre1.Length > 51)
                        {
                            gre--;
                        }

                        Paragraph adclient = new Paragraph(new Run(addre1));
                        Paragraph telclient = new Paragraph(new Run(addre2));
                        // Uses the exit date when no delivery date is set.
                        string texd = (dpDateLivraison.Text != "") ? dpDateLivraison.Text : dpDateSortie.Text;
                        Paragraph toclient = new Paragraph(new Run("Date de livraison : " + texd));

                        Paragraph spaceclient = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                        spaceclient.TextAlignment = TextAlignment.Center;
                        spaceclient.FontWeight = FontWeights.Bold; spaceclient.Foreground = System.Windows.Media.Brushes.LightBlue;

                        Addrcliin.Blocks.Add(nomcli);
                        Addrcliin.Blocks.Add(adclient);
                        Addrcliin.Blocks.Add(telclient);
                        GLOBALin.Blocks.Add(spaceclient);
                        Addrcliin.Blocks.Add(toclient);


                        // The column-title row spans 1+7+3+2+2+3 = 18 columns. Line rows below use
                        // 1+8+2+2+2+3 = 18, so both fill the table's width.
                        TableRow headerR = table.RowGroups[0].Rows[1];
                        headerR.FontSize = 15;
                        headerR.Background = System.Windows.Media.Brushes.CadetBlue;
                        headerR.Foreground = System.Windows.Media.Brushes.Snow;
                        headerR.FontWeight = FontWeights.SemiBold;

                        TableCell TCN = new TableCell(); TCN.Padding = new Thickness(0, 2, 0, 2);
                        TableCell TCD = new TableCell(); TCD.Padding = new Thickness(0, 2, 0, 2);
                        TCD.ColumnSpan = 7;
                        TableCell TCP = new TableCell();
                        TCP.ColumnSpan = 3; TCP.Padding = new Thickness(0, 2, 0, 2);
                        TableCell TCQ = new TableCell();
                        TCQ.ColumnSpan = 2; TCQ.Padding = new Thickness(0, 2, 0, 2);
                        TableCell TCF = new TableCell();
                        TCF.ColumnSpan = 2; TCF.Padding = new Thickness(0, 2, 0, 2);
                        TableCell TCR = new TableCell();
                        TCR.ColumnSpan = 3; TCR.Padding = new Thickness(0, 2, 0, 2);

                        headerR.Cells.Add(TCN);
                        headerR.Cells.Add(TCD);
                        headerR.Cells.Add(TCP);
                        headerR.Cells.Add(TCQ);
                        headerR.Cells.Add(TCF);
                        headerR.Cells.Add(TCR);


                        Paragraph n = new Paragraph(new Run(" N°"));
                        Paragraph d = new Paragraph(new Run("Désignation"));
                        string text0 = avecPrix ? "Prix unitaire" : "Numéro lot";

                        Paragraph c = new Paragraph(new Run(text0));
                        c.TextAlignment = TextAlignment.Right;
                        Paragraph q = new Paragraph(new Run("Quantité"));
                        q.TextAlignment = TextAlignment.Center;
                        string textFab = avecPrix ? "Remise" : "Date fab.";
                        Paragraph r = new Paragraph(new Run(textFab));
                        r.TextAlignment = TextAlignment.Center;
                        string textPer = avecPrix ? "Total " : "Péremption ";
                        Paragraph uti = new Paragraph(new Run(textPer));
                        uti.TextAlignment = TextAlignment.Right;

                        TCN.Blocks.Add(n);
                        TCD.Blocks.Add(d);
                        TCP.Blocks.Add(c); TCQ.Blocks.Add(q); TCF.Blocks.Add(r); TCR.Blocks.Add(uti);


                        TableCell celluleLignes = new TableCell();
                        celluleLignes.ColumnSpan = extuneCol;
                        table.RowGroups[0].Rows[2].Cells.Add(celluleLignes);

                        Table tableL = new Table();
                        tableL.Background = System.Windows.Media.Brushes.White;

                        for (int z = 0; z < 18; z++)
                        {
                            tableL.Columns.Add(new TableColumn());
                        }

                        tableL.RowGroups.Add(new TableRowGroup());

                        for (int i = 0; i < gre; i++)
                        {
                            tableL.RowGroups[0].Rows.Add(new TableRow());

                            TableCell tcN = new TableCell();
                            TableCell tcD = new TableCell();
                            tcD.ColumnSpan = 8;
                            TableCell tcP = new TableCell();
                            tcP.ColumnSpan = 2;
                            TableCell tcQ = new TableCell();
                            tcQ.ColumnSpan = 2;
                            TableCell tcF = new TableCell();
                            tcF.ColumnSpan = 2;
                            TableCell tcT = new TableCell();
                            tcT.ColumnSpan = 3;

                            tcN.Padding = new Thickness(0, 2, 0, 2);
                            tcD.Padding = new Thickness(0, 2, 0, 2);
                            tcP.Padding = new Thickness(0, 2, 0, 2);
                            tcQ.Padding = new Thickness(0, 2, 0, 2);
                            tcF.Padding = new Thickness(0, 2, 0, 2);
                            tcT.Padding = new Thickness(0, 2, 0, 2);

                            tableL.RowGroups[0].Rows[i].Cells.Add(tcN);
                            tableL.RowGroups[0].Rows[i].Cells.Add(tcD);
                            tableL.RowGroups[0].Rows[i].Cells.Add(tcP);
                            tableL.RowGroups[0].Rows[i].Cells.Add(tcQ);
                            tableL.RowGroups[0].Rows[i].Cells.Add(tcF);
                            tableL.RowGroups[0].Rows[i].Cells.Add(tcT);

                            // These offsets affect indice only when avecPrix is set; otherwise the
                            // index is simply nbrePG - refeFaP.
                            noTableauP = (gre < 16) ? parcourt : 0;
                            noTableauP = (gre < 15 && parcourt > 0) ? parcourt + 1 : noTableauP;

                            int indice = avecPrix ? nbrePG - refeFaP + noTableauP : nbrePG - refeFaP;

                            string n1, d1, pu1, qt1, remise1, total1; n1 = ""; d1 = ""; pu1 = ""; qt1 = ""; remise1 = ""; total1 = "";
                            // A null slot means no line at this index, so the row prints empty and
                            // is not shaded. Filled rows are shaded on even positions.
                            if (drvd[indice] != null)
                            {
                                if (i % 2 == 0)
                                {
                                    tableL.RowGroups[0].Rows[i].Background = System.Windows.Media.Brushes.LightBlue;
                                }
                                d1 = drvd[indice];
                                d1 = d1.Replace(" :", "");
                                d1 = d1.Length > 50 ? d1.Substring(0, 50) : d1;
                                n1 = (indice + 1).ToString();

                                pu1 = avecPrix ? _artl[indice] : _lotA[indice];
                                // Lines stored with the 'lot-unique' marker print an empty lot.
                                pu1 = pu1 == "lot-unique" ? "" : pu1;
                                qt1 = drQ[indice];
                                remise1 = drQA[indice];
                                remise1 = (remise1 != "" && remise1 != "0") ? remise1 + "%" : "";
                                // With avecPrix false, the fourth and fifth columns show the
                                // manufacturing and expiry dates instead of discount and total.
                                remise1 = avecPrix ? remise1 : _DtFA[indice];
                                total1 = avecPrix ? drQC[indice] : _DtPA[indice];

                            }

                            Paragraph pn = new Paragraph(new Run(" " + n1));
                            Paragraph pd = new Paragraph(new Run(d1)); pd.TextAlignment = TextAlignment.Left;
                            Paragraph ppu = new Paragraph(new Run(pu1)); ppu.TextAlignment = TextAlignment.Right;
                            Paragraph pqt = new Paragraph(new Run(qt1)); pqt.TextAlignment = TextAlignment.Center;
                            Paragraph pfq = new Paragraph(new Run(remise1)); pfq.TextAlignment = TextAlignment.Center;
                            Paragraph pfd = new Paragraph(new Run(total1 + " ")); pfd.TextAlignment = TextAlignment.Right;

                            tcN.Blocks.Add(pn);
                            tcD.Blocks.Add(pd);
                            tcP.Blocks.Add(ppu);
                            tcQ.Blocks.Add(pqt);
                            tcF.Blocks.Add(pfq);
                            tcT.Blocks.Add(pfd);



                            refeFaP--;
                        }

                        pagineP = limite - gre;
                        celluleLignes.Blocks.Add(tableL);

                        // Page count rounded up: 25 lines over 20 rows gives 1.25, so 1 plus 1 for
                        // the remainder, making 2. The remainder test uses the first two decimals
                        // of the fraction.
                        float nbrePages = (float)nbrePG / gre;
                        int totalPages = (int)nbrePages;
                        int restePages = (int)((nbrePages - totalPages) * 100f);
                        if (restePages > 0)
                        {
                            totalPages++;
                        }

                        #region somme des lignes
                        TableCell GLOBALfo = new TableCell();
                        GLOBALfo.ColumnSpan = 18;

                        table.RowGroups[0].Rows[3].Cells.Add(GLOBALfo);

                        Table tableFoot = new Table();

                        tableFoot.Background = System.Windows.Media.Brushes.White;

                        for (int i = 0; i < 2; i++)
                        {
                            tableFoot.Columns.Add(new TableColumn());
                        }

                        tableFoot.RowGroups.Add(new TableRowGroup());

                        for (int i = 0; i < 2; i++)
                        {
                            tableFoot.RowGroups[0].Rows.Add(new TableRow());

                        }

                        Paragraph spacep = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                        spacep.TextAlignment = TextAlignment.Center;
                        spacep.FontWeight = FontWeights.Bold; spacep.Foreground = System.Windows.Media.Brushes.LightBlue;

                        GLOBALfo.Blocks.Add(spacep);
                        GLOBALfo.Blocks.Add(tableFoot);

                        TableCell endd = new TableCell();
                        endd.ColumnSpan = 18;
                        endd.Foreground = System.Windows.Media.Brushes.CadetBlue;
                        endd.Padding = new Thickness(0, 0, 0, 15);
                        endd.TextAlignment = TextAlignment.Center;

                        table.RowGroups[0].Rows[4].Cells.Add(endd);


                        // At least "1" is shown as the page total, so the first page reads "-1/1-"
                        // or "-1/2-".
                        int pagesAffichees = (totalPages == 0) ? 1 : totalPages;

                        string PagAffi = "-" + (parcourt + 1) + "/" + pagesAffichees + "-";
                        Paragraph spacef = new Paragraph(new Run("___________________________________________________" + PagAffi + "________________________________________________________"));
                        spacef.TextAlignment = TextAlignment.Center;
                        spacef.FontWeight = FontWeights.ExtraBlack;

                        Paragraph taille = new Paragraph(new Run(lbRCCM.Content.ToString() + ", " + lbNIF.Content.ToString()));
                        taille.TextAlignment = TextAlignment.Left;

                        // The licence text from LieParam is printed on each page's footer.
                        Paragraph rester = new Paragraph(new Run("Par le logiciel Facture+ 1.3 >>> " + _theLicence));
                        rester.FontSize = 10;
                        rester.Foreground = System.Windows.Media.Brushes.Gray;
                        rester.TextAlignment = TextAlignment.Right;

                        endd.Blocks.Add(spacef); endd.Blocks.Add(taille); endd.Blocks.Add(rester);


                        #endregion

                        parcourt++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return flowDoc;
        }

        #endregion

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion événements
    }
}
