using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;

namespace Facture_
{
    public partial class Produit : Window
    {
        /// <summary>
        /// Single connection object shared by ChargerProduit and ManipProduit; each opens and
        /// closes it, so one must close it before the other reopens it, because opening an already
        /// open connection throws.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds every loaded table. ChargerProduit clears it and refills it under the same table
        /// names, so after the first load the mes* fields and the panels bound to them keep
        /// referring to tables that are simply refilled.
        /// </summary>
        DataSet dsProduit = new DataSet();
        DataTable mesEmp = new DataTable();
        DataTable mesFournisseur = new DataTable();
        DataTable mesProduit = new DataTable();
        DataTable mesParam = new DataTable();
        DataTable mesTransf = new DataTable();
        DataTable mesLot = new DataTable();
        DataTable tbL_change = new DataTable();
        /// <summary>
        /// ACE OLE DB connection to the database file in the application's base directory, opened
        /// with a database password.
        /// </summary>
        string StrConn = "Provider=" + "Microsoft.ACE.OLEDB.12.0;"
                           + "Data source=" + AppDomain.CurrentDomain.BaseDirectory + @"\bdfbz"
                           + "; Jet OLEDB:Database Password=" + "DB_PASSWORD_PLACEHOLDER" + ";";
        /// <summary>
        /// Credit count given by the caller; LieParam shows it and disables entry, exit and order
        /// buttons when it is zero or below. It is passed on to the Arrivage, SortieStock,
        /// Fournisseur and Acquereur windows, and the user-only constructor leaves it at 0.
        /// </summary>
        int _larechage;

        /// <summary>
        /// Number of R_Transfert rows at the last load. btImprimer uses a value above zero to
        /// choose transfer printing over printing the window, and TransfImpression sizes its arrays
        /// and its pages from it.
        /// </summary>
        int _nbrLigneTotImpr;

        /// <summary>
        /// Header lines for the transfer printout, built by LieParam; TransfImpression cuts
        /// _letefon to 45 characters in place, so the cut persists for later prints.
        /// </summary>
        string _lecourier;
        string _letefon;
        string _leimail;
        /// <summary>
        /// Folder into which btChargrPhoto copies chosen photos; the copy's full path is what gets
        /// stored for the article.
        /// </summary>
        string _dossierFichier = AppDomain.CurrentDomain.BaseDirectory + @"\dossierFichier";
        /// <summary>
        /// Save mode read by btEnregistrer: "A" after btNouveauProduit, "M" after btModifProduit,
        /// "" before either. It is not reset after a save.
        /// </summary>
        string codeModif = "";
        /// <summary>
        /// One-shot flag so tbPhotoProduit_TextChanged runs LieParam only on the first photo-path
        /// change.
        /// </summary>
        bool contParam = true;
        /// <summary>
        /// Default view over mesProduit; its current row is what the article panel bindings show,
        /// so moving it changes tbNumeroArticle and every other article field.
        /// </summary>
        ICollectionView myNav; 
        /// <summary>
        /// View over the filtered lots of the current article; gestionNavLot replaces it on each
        /// call.
        /// </summary>
        ICollectionView myNavLot;
        lesUsers _Lutilisateur = new lesUsers();
        string msgfAjout = "";
        /// <summary>
        /// Article whose lots are shown. It survives reloads, except after an insert or delete,
        /// when ChargerProduit sets it to the last article.
        /// </summary>
        string _numArticle = "";
        /// <summary>
        /// Lot number held when the lot number box gained focus; the 'M' and 'N' saves use it as
        /// the key of the lot row, so a lot can be renumbered and still be found. It is cleared
        /// after a successful save and on lot navigation.
        /// </summary>
        string _LotRefbis = "";
        /// <summary>
        /// Real quantity held when that box gained focus, with a dot decimal; the 'M' save
        /// subtracts the new quantity from it to get the stock change.
        /// </summary>
        string _QuatiteT = "";
        /// <summary>
        /// True until the search box first gains focus, so its initial text is cleared only once.
        /// </summary>
        bool _rech = true;
        bool okTof;
        /// <summary>
        /// Depot names offered in both depot combos; positions 0 to 3 in the source combo
        /// correspond to StockDepot1 to StockDepot4 in btTransfert_Click.
        /// </summary>
        string _Dep1 = "Dépôt1";
        string _Dep2 = "Dépôt2";
        string _Dep3 = "Dépôt3";
        string _Dep4 = "Dépôt4";
        /// <summary>
        /// Codes passed to LesListings; each click flips them ("m"/"z", "ms"/"zs"), so two
        /// successive clicks send different codes.
        /// </summary>
        string _mz = "m";
        string _ms = "ms";
        string _NomLicence = "";
        /// <summary>
        /// False only in the user-only constructor; the GotFocus handlers then leave several lists
        /// unfilled, and cbTypeArticle offers only its first three types.
        /// </summary>
        bool _allType = true;

        /// <summary>
        /// Credit and user are stored before ChargerProduit so they are in place when LieParam, run
        /// from the first photo-path change after binding, reads them.
        /// </summary>
        public Produit(int _threcharge, lesUsers _UserEncours, string Nomlicence)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            _NomLicence = Nomlicence;
            ChargerProduit();
        }
        /// <summary>
        /// Without a licence name, _NomLicence stays empty and is passed on as such to BonCommande,
        /// SortieStock, Fournisseur and Acquereur.
        /// </summary>
        public Produit(int _threcharge, lesUsers _UserEncours)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            ChargerProduit();
        }
        /// <summary>
        /// Reduced window: with no credit argument _larechage stays 0, so LieParam also disables
        /// entry, exit and order buttons; lot, depot and navigation panels are hidden and the
        /// stock-policy fields are locked. _allType is set after the load because only later
        /// GotFocus handlers read it.
        /// </summary>
        public Produit(lesUsers _UserEncours)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _Lutilisateur = _UserEncours;
            ChargerProduit();
            _allType = false;
            wpGestLot.Visibility = Visibility.Hidden;
            wpDepot.Visibility = Visibility.Hidden;
            wpNav.Visibility = Visibility.Hidden;
            btBonCmd.Visibility = Visibility.Hidden;
            btListEntre.IsEnabled = false;
            btListSortie.IsEnabled = false;
            btMouvement.IsEnabled = false;
            lbProduit.Content = "PRODUITS";
            dpDateApproPolitique.IsEnabled = false;
            tbQuantitePolitique.IsEnabled = false;
            tbSeuilAlerteSotck.IsEnabled = false;
            tbStockSecurite.IsEnabled = false;
            ckbGestionLot.IsEnabled = false;
            btMouvS.IsEnabled = false;
            lbRecharge.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Copies company settings from the text boxes bound to mesParam into the header labels and
        /// the print strings, then applies the current user's rights. The two try blocks keep a bad
        /// logo path from stopping the rest of the settings.
        /// </summary>
        public void LieParam()
        {
            try
            {
                // The path in tblogo may be relative or absolute; if building the image from it
                // throws, the bundled placeholder image is shown and the user is told to set the
                // new location.
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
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

                if (tbRaisonS.Text != "")
                {
                    // The first four characters become the label and everything from index 5 the
                    // tooltip, e.g. "SARL Mon Commerce" gives "SARL" and "Mon Commerce"; five
                    // characters or fewer give an empty tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }

                // GSM, fax and email are appended with their leading separator only when filled,
                // so empty settings leave no dangling label.
                string lagsm = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                string lefax = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                string lemail = tbEmail.Text != "" ? ", Email : " + tbEmail.Text : "";

                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPays.Text + lemail;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + lagsm + lefax;
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;

                lbRecharge.Content = "Crédit recharge : " + _larechage;

                // With no credit left, the buttons that open order, exit and entry screens are
                // disabled.
                if (_larechage <= 0)
                {
                    btBonCmd.IsEnabled = false;
                    btSortie.IsEnabled = false;
                    btEntree.IsEnabled = false;
                }

                // Each button follows one right of the user; delete has no right of its own and
                // follows the modify right.
                btNouveauProduit.IsEnabled = _Lutilisateur._AcesAjoutP ? true : false;
                btModifProduit.IsEnabled = _Lutilisateur._AcesModifP ? true : false;
                btTransfert.IsEnabled = _Lutilisateur._AcesTransD ? true : false;
                btSuppression.IsEnabled = btModifProduit.IsEnabled ? true : false;

                //----------------- Controle user - money
                bool ACHAT = _Lutilisateur._AcesPrixAchat, VENTE = _Lutilisateur._AcesPrixVente ;

                tbPrixAchatUnitaire.Foreground = ACHAT ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White);
                tbPrixRevientUnitaire.Foreground = ACHAT ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White);
                tbPrixVenteUnitaire.Foreground = VENTE ? new SolidColorBrush(System.Windows.Media.Colors.Black) : new SolidColorBrush(System.Windows.Media.Colors.White);

                tbPrixAchatUnitaire.IsEnabled = ACHAT ? true : false;
                tbPrixRevientUnitaire.IsEnabled = ACHAT ? true : false;
                tbPrixVenteUnitaire.IsEnabled = VENTE ? true : false ;
                // Print header lines use different separators from the on-screen labels and always
                // include the fax label, even when empty.
                _lecourier = "BP : " + tbBPS.Text + ", " + tbVilleS.Text + " - " + tbPays.Text;
                _letefon = "Tel : " + tbTel1S.Text + ", Fax : " + tbFaxS.Text;
                _leimail = "Email : " + tbEmail.Text;
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reloads all six tables over one open connection, closes it, rebinds the panels and moves
        /// the article view to its last row. Any failure closes the connection and shows a single
        /// message; the tables may then hold only part of the data.
        /// </summary>
        public void ChargerProduit()
        {
            try
            {
                //charger param
                //charger articles
                string _reqArticle = "select * from tb_Article where NumeroArticle <> '--' order by NumControle";
                // Articles whose number is "--" are excluded and the rest are ordered by
                // NumControle; lots are ordered by their status.
                string _reqLots = "select * from tb_LotArticle order by StatutLot;";
                string _reqEmp = "select * from R_Employe; ";
                string _reqFourn = " select * from R_Fournisseur; ";
                string _reqParam = "select * from tb_Param; ";
                string _reqTransf = "select * from R_Transfert; ";

                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Clear removes rows but keeps the tables, so each Fill below repopulates the
                // existing table of that name instead of adding a second one.
                dsProduit.Clear();

                MyAdapter.SelectCommand = new OleDbCommand(_reqTransf, Conn);
                MyAdapter.Fill(dsProduit, "R_Transfert");
                mesTransf = dsProduit.Tables["R_Transfert"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqEmp, Conn);
                MyAdapter.Fill(dsProduit, "R_Employe");
                mesEmp = dsProduit.Tables["R_Employe"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqFourn, Conn);
                MyAdapter.Fill(dsProduit, "R_Fournisseur");
                mesFournisseur = dsProduit.Tables["R_Fournisseur"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqParam, Conn);
                MyAdapter.Fill(dsProduit, "tb_Param");
                mesParam = dsProduit.Tables["tb_Param"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqArticle, Conn);
                MyAdapter.Fill(dsProduit, "tb_Article");
                mesProduit = dsProduit.Tables["tb_Article"];

                MyAdapter.SelectCommand = new OleDbCommand(_reqLots, Conn);
                // Lots are stored under the name "tb_Lot" in the DataSet, not under their database
                // table name.
                MyAdapter.Fill(dsProduit, "tb_Lot");
                mesLot = dsProduit.Tables["tb_Lot"];
                Conn.Close();


                // Counts every transfer row; the Select does not filter, so rows whose reference
                // is null are counted too.
                _nbrLigneTotImpr = mesTransf.AsEnumerable().Select(num => num.Field<string>("ReferenceTransfert")).Count();

                // Parameters are bound before articles, so the settings boxes are filled by the
                // time the photo box changes and LieParam runs.
                wpParam.DataContext = mesParam;
                wpArticle.DataContext = mesProduit;

                // Same view the bindings use, so moving it to the last row shows the last article;
                // callers that need the previous row restore its position after reloading.
                myNav = CollectionViewSource.GetDefaultView(mesProduit);
                myNav.MoveCurrentToLast();

                // When no article is remembered, the loop leaves the number of the last row, the
                // same row the view was just moved to; with no articles the value stays empty and
                // no lots match.
                if(_numArticle == "")
                {
                    foreach (DataRow _ligneProd in mesProduit.AsEnumerable())
                    {
                        _numArticle = _ligneProd["NumeroArticle"].ToString();
                    }
                }

                gestionNavLot(_numArticle);
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name; callers pass the field, so the filter
        /// and the remembered article agree.
        /// </summary>
        public void gestionNavLot(string _numArticle)
        {
            try
            {
                float _sDepot1 = 0, _sDepot2 = 0, _sDepot3 = 0, _sDepot4 = 0;
                // Exact match on the article number; the query is deferred and is enumerated
                // twice, once for the view and once for the totals.
                var rowsL = from _lot in mesLot.AsEnumerable() where _lot.Field<string>("NumeroArticle") == _numArticle select _lot;
                // Both lot panels share one view, so the depot panel follows the lot navigation.
                wpGestLot.DataContext = rowsL.AsDataView();
                wpDepot.DataContext = wpGestLot.DataContext;

                myNavLot = CollectionViewSource.GetDefaultView(wpGestLot.DataContext);
                myNavLot.MoveCurrentToLast();

                // Totals each depot over all lots of the article, counting empty or null cells as
                // 0; e.g. lots with StockDepot1 of 5 and 7.5 give 12.5. Parsing uses the current
                // culture, and since the boxes are written only after the loop, a failing value
                // leaves all four totals as they were.
                foreach (var item in rowsL)
                {
                    _sDepot1 += item["StockDepot1"].ToString() != "" ? float.Parse(item["StockDepot1"].ToString()) : 0;
                    _sDepot2 += item["StockDepot2"].ToString() != "" ? float.Parse(item["StockDepot2"].ToString()) : 0;
                    _sDepot3 += item["StockDepot3"].ToString() != "" ? float.Parse(item["StockDepot3"].ToString()) : 0;
                    _sDepot4 += item["StockDepot4"].ToString() != "" ? float.Parse(item["StockDepot4"].ToString()) : 0;
                }

                // These totals are written back by the 'U' save as the Depot1 to Depot4 columns of
                // every lot of the article.
                tbDepot1.Text = _sDepot1.ToString();
                tbDepot2.Text = _sDepot2.ToString();
                tbDepot3.Text = _sDepot3.ToString();
                tbDepot4.Text = _sDepot4.ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// int.Parse with the current culture accepts a sign and surrounding spaces; a digit string
        /// too large for an int returns false, so it goes to IncrementNum's prefix branch and fails
        /// there too.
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
        /// Returns the next article number after the one given, keeping its prefix and zero
        /// padding, or "" with a message when the number has no usable numeric tail.
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string _resultat = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    // The custom format keeps the original width: "0099" becomes "0100", while
                    // "999" becomes "1000" because a zero pattern never cuts digits.
                    _resultat = (int.Parse(lenum) + 1).ToString(new string('0', lenum.Length));
                }
                else
                {
                    // Counts the non-digits anywhere in the string and treats that many leading
                    // characters as the prefix: "ART007" gives prefix "ART" and tail "007", so
                    // "ART008". For "A1B2" the prefix is "A1" and the tail "B2" does not parse,
                    // which leads to the message.
                    int _rangInc = 0, _lgrTotal = lenum.Length;
                    foreach (char _cara in lenum)
                    {
                        if (!char.IsDigit(_cara))
                            _rangInc += 1;
                    }
                    // The tail is padded back to its own width, so "ART99" becomes "ART100". An
                    // empty input reaches here with an empty tail and fails the same way.
                    _resultat = lenum.Substring(0, _rangInc) + (int.Parse(lenum.Substring(_rangInc, (_lgrTotal - _rangInc))) + 1).ToString(new string('0', _lgrTotal - _rangInc));

                }
            }
            catch (Exception)
            {
                // The empty result is written into the number box by btNouveauProduit, and
                // btEnregistrer refuses to insert an article without a number.
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _resultat;
        }

        /// <summary>
        /// Turns a field into an SQL literal: text that parses as an invariant-culture number is
        /// returned as is, anything else comes back quoted with inner quotes doubled.
        /// </summary>
        private string VerifNombre(string leNombre)
        {
            double _valeur;
            // "12.5" and "1e3" are returned unquoted; "12a" becomes '12a', so the statement
            // carries text where a number is expected and the database's error lands in
            // ManipProduit's catch.
            return double.TryParse(leNombre, NumberStyles.Float, CultureInfo.InvariantCulture, out _valeur) ? leNombre : "'" + leNombre.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Writes the form to the database: 'I' inserts an article, 'D' deletes an article and its
        /// lots, 'U' updates an article, 'M' updates a lot, 'S' deletes a lot, 'N' records a depot
        /// transfer and 'V' marks transfers printed. It returns true after commit and reload, false
        /// on any exception; msgfAjout holds the message the caller shows in both cases.
        /// </summary>
        public bool ManipProduit(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Every command below is given this transaction, so each action's statements are
                // committed together; closing the connection in the catch rolls back whatever
                // already ran.
                OleDbTransaction _transaction = Conn.BeginTransaction(); 
                string _requete = "";

                // Text fields become quoted literals with inner quotes doubled: O'Neil becomes
                // 'O''Neil'.
                string _NumeroArticle = "'" + tbNumeroArticle.Text.Replace("'", "''") + "'";
                string _DateCreation = "'" + dpDateCreation.Text.Replace("'", "''") + "'";
                // An empty date box yields '' here, which is swapped for an SQL null.
                _DateCreation = _DateCreation != "''" ? _DateCreation : "null";
                string _NomArticle = "'" + tbNomArticle.Text.Replace("'", "''") + "'";
                string _DescriptionArticle = "'" + tbDescriptionArticle.Text.Replace("'", "''") + "'";
                string _TypeArticle = "'" + cbTypeArticle.Text.Replace("'", "''") + "'";
                // The nullable check state prints as True or False and is written unquoted.
                string _GestionLot = ckbGestionLot.IsChecked.ToString();
                // Numeric fields take a dot for the decimal comma, become 0 when empty and go
                // through VerifNombre: "12,5" is written as 12.5.
                string _PrixAchatUnitaire = tbPrixAchatUnitaire.Text.Replace(",", ".");
                _PrixAchatUnitaire = _PrixAchatUnitaire != "" ? VerifNombre(_PrixAchatUnitaire) : "0";
                string _PrixRevientUnitaire = tbPrixRevientUnitaire.Text.Replace(",", ".");
                _PrixRevientUnitaire = _PrixRevientUnitaire != "" ? VerifNombre(_PrixRevientUnitaire) : "0";
                string _PrixVenteUnitaire = tbPrixVenteUnitaire.Text.Replace(",", ".");
                _PrixVenteUnitaire = _PrixVenteUnitaire != "" ? VerifNombre(_PrixVenteUnitaire) : "0";
                string _StockArticle = tbStockArticle.Text.Replace(",", ".");
                _StockArticle = _StockArticle != "" ? VerifNombre(_StockArticle) : "0";
                string _StockSecurite = tbStockSecurite.Text.Replace(",", ".");
                _StockSecurite = _StockSecurite != "" ? VerifNombre(_StockSecurite) : "0";
                string _SeuilAlerteSotck = tbSeuilAlerteSotck.Text.Replace(",", ".");
                _SeuilAlerteSotck = _SeuilAlerteSotck != "" ? VerifNombre(_SeuilAlerteSotck) : "0";
                string _PolitiqueAppro = "'" + cbPolitiqueAppro.Text.Replace("'", "''") + "'";
                string _DateApproPolitique = "'" + dpDateApproPolitique.Text.Replace("'", "''") + "'";
                _DateApproPolitique = _DateApproPolitique != "''" ? _DateApproPolitique : "null";
                string _QuantitePolitique = tbQuantitePolitique.Text.Replace(",", ".");
                _QuantitePolitique = _QuantitePolitique != "" ? VerifNombre(_QuantitePolitique) : "0";
                string _PolitiqueSortie = "'" + cbPolitiqueSortie.Text.Replace("'", "''") + "'";
                string _DepotPrincipal = "'" + tbDepotPrincipal.Text.Replace("'", "''") + "'";
                string _PhotoArticle = "'" + tbPhotoArticle.Text.Replace("'", "''") + "'";
                string _Gestionnaire = "'" + cbGestionnaire.Text.Replace("'", "''") + "'";
                string _StatutArticle = "'" + cbStatutArticle.Text.Replace("'", "''") + "'";
                // Unlike the other numeric fields, rotation gets no comma replacement before
                // VerifNombre.
                string _Rotation = tbRotation.Text;
                _Rotation = _Rotation != "" ? VerifNombre(_Rotation) : "0";
                string _Observation = "'" + tbObservation.Text.Replace("'", "''") + "'";
                string _NumeroLot = "'" + tbNumeroLot.Text.Replace("'", "''") + "'";
                // Quoted into a local, so a failed save leaves the remembered lot number unquoted.
                string _LotRefSql = _LotRefbis != "" ? "'" + _LotRefbis.Replace("'", "''") + "'" : _NumeroLot;
                string _NumeroReference = "'" + tbNumeroReference.Text.Replace("'", "''") + "'";
                string _FournisseurLot = "'" + cbFournisseurLot.Text.Replace("'", "''") + "'";
                string _DateArrivage = "'" + dpDateArrivage.Text.Replace("'", "''") + "'";
                _DateArrivage = _DateArrivage != "''" ? _DateArrivage : "null";
                string _DateFabrication = "'" + dpDateFabrication.Text.Replace("'", "''") + "'";
                _DateFabrication = _DateFabrication != "''" ? _DateFabrication : "null";
                string _DatePeremption = "'" + dpDatePeremption.Text.Replace("'", "''") + "'";
                _DatePeremption = _DatePeremption != "''" ? _DatePeremption : "null";
                string _DateAlertePeremp = "'" + dpDateAlertePeremp.Text.Replace("'", "''") + "'";
                _DateAlertePeremp = _DateAlertePeremp != "''" ? _DateAlertePeremp : "null";
                string _QtReelle = tbQtReelle.Text.Replace(",", ".");
                _QtReelle = _QtReelle != "" ? VerifNombre(_QtReelle) : "0";
                // New real quantity; _QuatiteT keeps the quantity held when the box gained focus,
                // or this same value when it never did, which makes the 'M' difference 0.
                string _xQtReelle = _QtReelle;
                _QuatiteT = _QuatiteT != "" ? _QuatiteT : _xQtReelle;
                string _QtTheorique = tbQtTheorique.Text.Replace(",", ".");
                _QtTheorique = _QtTheorique != "" ? VerifNombre(_QtTheorique) : "0";
                string _QtActuelle = tbQtActuelle.Text.Replace(",", ".");
                _QtActuelle = _QtActuelle != "" ? VerifNombre(_QtActuelle) : "0";
                string _StatutLot = "'" + cbStatutLot.Text.Replace("'", "''") + "'";
                // tbDepot1 to tbDepot4 show the depot totals computed by gestionNavLot.
                string _Depot1 = "'" + tbDepot1.Text.Replace("'", "''") + "'";
                string _StockDepot1 = tbStockDepot1.Text.Replace(",", ".");
                _StockDepot1 = _StockDepot1 != "" ? VerifNombre(_StockDepot1) : "0";
                string _Depot2 = "'" + tbDepot2.Text.Replace("'", "''") + "'";
                string _StockDepot2 = tbStockDepot2.Text.Replace(",", ".");
                _StockDepot2 = _StockDepot2 != "" ? VerifNombre(_StockDepot2) : "0";
                string _Depot3 = "'" + tbDepot3.Text.Replace("'", "''") + "'";
                string _StockDepot3 = tbStockDepot3.Text.Replace(",", ".");
                _StockDepot3 = _StockDepot3 != "" ? VerifNombre(_StockDepot3) : "0";
                string _Depot4 = "'" + tbDepot4.Text.Replace("'", "''") + "'";
                string _StockDepot4 = tbStockDepot4.Text.Replace(",", ".");
                _StockDepot4 = _StockDepot4 != "" ? VerifNombre(_StockDepot4) : "0";

                if (laManip == 'I')
                {
                    _requete = "insert into tb_Article(NumeroArticle, DateCreation, NomArticle, DescriptionArticle, TypeArticle, GestionLot, PrixAchatUnitaire, PrixRevientUnitaire, PrixVenteUnitaire, StockArticle, StockSecurite, SeuilAlerteSotck, PolitiqueAppro, DateApproPolitique, QuantitePolitique, PolitiqueSortie, DepotPrincipal, PhotoArticle, Gestionnaire, StatutArticle, Rotation, Observation ) values (" + _NumeroArticle + "," + _DateCreation + "," + _NomArticle + "," + _DescriptionArticle + "," + _TypeArticle + "," + _GestionLot + "," + _PrixAchatUnitaire + "," + _PrixRevientUnitaire + "," + _PrixVenteUnitaire + "," + _StockArticle + "," + _StockSecurite + "," + _SeuilAlerteSotck + "," + _PolitiqueAppro + "," + _DateApproPolitique + "," + _QuantitePolitique + "," + _PolitiqueSortie + "," + _DepotPrincipal + "," + _PhotoArticle + "," + _Gestionnaire + "," + _StatutArticle + "," + _Rotation + "," + _Observation + ");";
                    msgfAjout = "Produit ajouté avec succès...";
                }
                // Lots are deleted first and inside the same transaction, so an article never
                // loses its lots without also being deleted.
                if (laManip == 'D')
                {
                    string reqLot = "delete from tb_LotArticle where NumeroArticle =" + _NumeroArticle + ";";
                    OleDbCommand ligneLot = new OleDbCommand(reqLot, Conn, _transaction);
                    ligneLot.ExecuteNonQuery();

                    _requete = "delete from tb_Article where NumeroArticle =" + _NumeroArticle + ";";
                    msgfAjout = "Produit supprimé avec succès...";
                }
                // The article number appears only in the WHERE clause, so an update cannot
                // renumber an article; the lot update that follows sets the depot columns on all
                // lots of the article.
                if (laManip == 'U')
                {
                    _requete = "update tb_Article set DateCreation=" + _DateCreation + ", NomArticle=" + _NomArticle + ", DescriptionArticle=" + _DescriptionArticle + ", TypeArticle=" + _TypeArticle + ", GestionLot=" + _GestionLot + ", PrixAchatUnitaire=" + _PrixAchatUnitaire + ", PrixRevientUnitaire=" + _PrixRevientUnitaire + ", PrixVenteUnitaire=" + _PrixVenteUnitaire + ", StockArticle=" + _StockArticle + ", StockSecurite=" + _StockSecurite + ", SeuilAlerteSotck=" + _SeuilAlerteSotck + ", PolitiqueAppro=" + _PolitiqueAppro + ", DateApproPolitique=" + _DateApproPolitique + ", QuantitePolitique=" + _QuantitePolitique + ", PolitiqueSortie=" + _PolitiqueSortie + ", DepotPrincipal=" + _DepotPrincipal + ", PhotoArticle=" + _PhotoArticle + ", Gestionnaire=" + _Gestionnaire + ", StatutArticle=" + _StatutArticle + ", Rotation=" + _Rotation + ", Observation=" + _Observation + " where NumeroArticle=" + _NumeroArticle + "; ";

                    // OLE DB matches ? placeholders by position, so the parameter name given below
                    // is not what binds it.
                    string reqModif = "update tb_LotArticle set Depot1=" + _Depot1 + ", Depot2=" + _Depot2 + ", Depot3=" + _Depot3 + ", Depot4=" + _Depot4 + " where NumeroArticle=?";
                    OleDbCommand cmdModif = new OleDbCommand(reqModif, Conn, _transaction);
                    cmdModif.Parameters.AddWithValue("@NumeroArticle", tbNumeroArticle.Text);
                    cmdModif.ExecuteNonQuery();

                    msgfAjout = "Modification effectuée avec succès...";
                }
                // The difference is old minus new real quantity and is subtracted from the lot's
                // current quantity, its first depot and the article stock. Old 100 and new 80 give
                // 20, lowering all three by 20; new 120 gives -20, and "(QtActuelle - -20)" raises
                // them by 20.
                if (laManip == 'M')
                {
                    // Formatted in the current culture and then given a dot, so a decimal comma
                    // culture still yields an SQL number.
                    string _diffQtStock = (float.Parse(_QuatiteT, CultureInfo.InvariantCulture) - float.Parse(_xQtReelle, CultureInfo.InvariantCulture)).ToString().Replace(",", ".");

                    // StockDepot1 moves by the difference while StockDepot2 to StockDepot4 are
                    // overwritten from their boxes, and the value in the StockDepot1 box is not
                    // used. The WHERE uses the lot number held at focus, so a renamed lot still
                    // matches its old row.
                    _requete = "update tb_LotArticle set NumeroLot=" + _NumeroLot + ", NumeroReference=" + _NumeroReference + ", FournisseurLot=" + _FournisseurLot + ", DateArrivage=" + _DateArrivage + ", DateFabrication=" + _DateFabrication + ", DatePeremption=" + _DatePeremption + ", DateAlertePeremp=" + _DateAlertePeremp + ", QtReelle=" + _QtReelle + ", QtTheorique=" + _QtTheorique + ", QtActuelle=(QtActuelle - " + _diffQtStock + "), StatutLot=" + _StatutLot + ", StockDepot1=(StockDepot1 - " + _diffQtStock + "), StockDepot2=" + _StockDepot2 + ", StockDepot3=" + _StockDepot3 + ", StockDepot4=" + _StockDepot4 + " where NumeroArticle=" + _NumeroArticle + " and NumeroReference=" + _NumeroReference + " and NumeroLot=" + _LotRefSql + "; ";

                    string _reqProdModif = "update tb_Article set StockArticle = (StockArticle - " + _diffQtStock + ") where NumeroArticle =" + _NumeroArticle + ";";
                    OleDbCommand _cmdProdModif = new OleDbCommand(_reqProdModif, Conn, _transaction);
                    _cmdProdModif.ExecuteNonQuery();

                    msgfAjout = "Modification sur le lot effectuée avec succès...";
                }
                // The lot's current quantity is removed from the article stock before the lot row
                // itself is deleted; both keys and the article number must match.
                if (laManip == 'S')
                {
                    _requete = "delete from tb_LotArticle where NumeroLot =" + _NumeroLot + " and NumeroReference =" + _NumeroReference + " and NumeroArticle =" + _NumeroArticle + "; ";

                    string _reqProdModif = "update tb_Article set StockArticle = (StockArticle - " + _QtActuelle + ") where NumeroArticle =" + _NumeroArticle + ";";
                    OleDbCommand _cmdProdModif = new OleDbCommand(_reqProdModif, Conn, _transaction);
                    _cmdProdModif.ExecuteNonQuery();

                    msgfAjout = "Suppression du lot effectuée avec succès...";
                }

                // The four depot stock boxes already hold the new values computed by
                // btTransfert_Click; this action stores them and logs the move.
                if (laManip == 'N')
                {
                    _requete = "update tb_LotArticle set StockDepot1=" + _StockDepot1 + ", StockDepot2=" + _StockDepot2 + ", StockDepot3=" + _StockDepot3 + ", StockDepot4=" + _StockDepot4 + " where NumeroArticle=" + _NumeroArticle + " and NumeroReference=" + _NumeroReference + " and NumeroLot=" + _LotRefSql + "; ";

                    // Reference is "TF", the four-digit year, two-digit month and day, "-" and the
                    // two-digit hour, each part below 10 getting a leading zero, so all transfers
                    // made within the same hour share a reference.
                    string _ReferenceTransfert = "TF";
                    _ReferenceTransfert += DateTime.Today.Year.ToString().Length > 1 ? DateTime.Today.Year.ToString() : "0" + DateTime.Today.Year.ToString();
                    _ReferenceTransfert += DateTime.Today.Month.ToString().Length > 1 ? DateTime.Today.Month.ToString() : "0" + DateTime.Today.Month.ToString();
                    _ReferenceTransfert += DateTime.Today.Day.ToString().Length > 1 ? DateTime.Today.Day.ToString() : "0" + DateTime.Today.Day.ToString();
                    _ReferenceTransfert += "-";
                    _ReferenceTransfert += DateTime.Now.Hour.ToString().Length > 1 ? DateTime.Now.Hour.ToString() : "0" + DateTime.Now.Hour.ToString();

                    // Description is article number, name and, when set, " Lot: " with the lot
                    // number, with quotes already doubled.
                    string _TransfDescription = tbNumeroArticle.Text.Replace("'", "''") + "-" + tbNomArticle.Text.Replace("'", "''");
                    string _Lot = tbNumeroLot.Text.Replace("'", "''");
                    _Lot = _Lot != "" ? " Lot: " + _Lot : "";
                    _TransfDescription += _Lot;
                    // The date is written as the current culture's text of today's date, in
                    // quotes.
                    string _DateTransfert = "'" + DateTime.Today + "'";
                    string _ReferenceTransfertbis = "'" + _ReferenceTransfert + "'";
                    string _DepotFournisseur = "'" + cbDepotFournisseur.Text.Replace("'", "''") + "'";
                    string _DepotClient = "'" + cbDepotClient.Text.Replace("'", "''") + "'";
                    string _TransfertDescriptionbis = "'" + _TransfDescription + "'";
                    // The quantity goes through VerifNombre without the comma replacement used for
                    // the other numbers, so a decimal comma makes it a quoted text value.
                    string _QuantiteTansfert = VerifNombre(tbQuantiteTransfert.Text);
                    // New transfers start unprinted; the 'V' action sets the flag to 1.
                    string _imprimerTransfert = "0";
                    string _nomUser = "'" + _Lutilisateur._nomUser.Replace("'", "''") + " " + _Lutilisateur._prenomUser.Replace("'", "''") + "'";
                    // The insert has no column list, so its eight values must follow the column
                    // order of tb_Transfert.
                    string _reqInsTransf = "insert into tb_Transfert values(" +
                                      _DateTransfert + "," +
                                      _ReferenceTransfertbis + "," +
                                      _DepotFournisseur + "," +
                                      _DepotClient + "," +
                                      _TransfertDescriptionbis + "," +
                                      _QuantiteTansfert + "," +
                                      _imprimerTransfert + "," +
                                      _nomUser + ")";


                    OleDbCommand _cmdtransfert = new OleDbCommand(_reqInsTransf, Conn, _transaction);
                    _cmdtransfert.ExecuteNonQuery();

                    msgfAjout = "Transfert effectué avec succès...\n Vous pouvez effectuer d'autres transfert avant de les imprimer";
                }

                if (laManip == 'V')
                {
                    // No WHERE clause: every transfer row is flagged as printed, not only the ones
                    // just printed.
                    _requete = "update tb_Transfert set imprimer = 1";
                }

                // Main statement of the chosen action. For a code not handled above it is empty,
                // ExecuteNonQuery throws and the method returns false.
                OleDbCommand cmd = new OleDbCommand(_requete, Conn, _transaction);
                cmd.ExecuteNonQuery();
                _transaction.Commit();
                // Captured values are cleared only after a commit; after a failure they are kept,
                // so a retry uses the same base.
                _QuatiteT = "";
                // Closed before ChargerProduit, which opens this same connection again.
                Conn.Close();
                _LotRefbis = "";
                // After an add or a delete the reload shows the last article: its lots follow it.
                if (laManip == 'I' || laManip == 'D') _numArticle = "";
                // The reload moves the article view to its last row; callers that saved positions
                // restore them after this returns.
                ChargerProduit();
                return true;
            }
            catch (Exception)
            {
                Conn.Close();
                // Stored for the caller, which shows it in a second message box after this one.
                msgfAjout = "Cela peut arriver si un type de données n'est pas correct..\nUn caractère à la place d'un entier par exemple";
                MessageBox.Show("Erreur survenue lors de la mise jour de la base de données. \nVérifiez vos données...", "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            // The main window is brought forward before this one closes, so focus returns there.
            Application.Current.MainWindow.Activate();
            Close();
        }


        // The buttons of wpNav are hidden one by one, so the reduced window keeps wpNav hidden.
        void cacheImprime()
        {
            // Hides the editing and navigation controls so PrintVisual prints only the product
            // sheet; apresImprime must list the same controls to restore them.
            wPanelManip.Visibility = System.Windows.Visibility.Hidden;
            wrapPanel1.Visibility = System.Windows.Visibility.Hidden;
            btAcceuil.Visibility = System.Windows.Visibility.Hidden;
            btQuitter.Visibility = System.Windows.Visibility.Hidden;
            btClient.Visibility = System.Windows.Visibility.Hidden;
            btSortie.Visibility = System.Windows.Visibility.Hidden;
            btFournisseur.Visibility = System.Windows.Visibility.Hidden;
            btEntree.Visibility = System.Windows.Visibility.Hidden;
            imgFactureplus.Visibility = System.Windows.Visibility.Hidden;
            btListEntre.Visibility = System.Windows.Visibility.Hidden;
            btListSortie.Visibility = System.Windows.Visibility.Hidden;
            btMouvS.Visibility = System.Windows.Visibility.Hidden;
            btEnregistrer.Visibility = System.Windows.Visibility.Hidden;
            btListing.Visibility = System.Windows.Visibility.Hidden;
            btMouvement.Visibility = System.Windows.Visibility.Hidden;
            btImprimer.Visibility = System.Windows.Visibility.Hidden;
        }

        void apresImprime()
        {
            // Restores exactly the controls cacheImprime hid; btBonCmd is in neither list, so in
            // the reduced window it stays hidden after printing.
            wPanelManip.Visibility = System.Windows.Visibility.Visible;
            wrapPanel1.Visibility = System.Windows.Visibility.Visible;
            btAcceuil.Visibility = System.Windows.Visibility.Visible;
            btQuitter.Visibility = System.Windows.Visibility.Visible;
            btClient.Visibility = System.Windows.Visibility.Visible;
            btSortie.Visibility = System.Windows.Visibility.Visible;
            btFournisseur.Visibility = System.Windows.Visibility.Visible;
            btEntree.Visibility = System.Windows.Visibility.Visible;
            imgFactureplus.Visibility = System.Windows.Visibility.Visible;
            btListEntre.Visibility = System.Windows.Visibility.Visible;
            btListSortie.Visibility = System.Windows.Visibility.Visible;
            btMouvS.Visibility = System.Windows.Visibility.Visible;
            btEnregistrer.Visibility = System.Windows.Visibility.Visible;
            btListing.Visibility = System.Windows.Visibility.Visible;
            btMouvement.Visibility = System.Windows.Visibility.Visible;
            btImprimer.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Builds one FlowDocument listing every loaded transfer row. Each pass of the loop adds
        /// one framed table holding the company header, title, column headings, up to 15 or 20 rows
        /// and a footer with page number and registration numbers. Any exception shows its message
        /// and returns the document built so far.
        /// </summary>
        private FlowDocument TransfImpression()
        {
            FlowDocument _doc = new FlowDocument();
            try
            {
                // A page reads up to 19 rows past the transfers left, so the tables hold 20 more.
                string[] _depDep = new string[_nbrLigneTotImpr + 20];
                string[] _depArr = new string[_nbrLigneTotImpr + 20];
                string[] _proDes = new string[_nbrLigneTotImpr + 20];
                string[] _qtTrans = new string[_nbrLigneTotImpr + 20];
                string[] _ordo = new string[_nbrLigneTotImpr + 20];
                string[] _datOp = new string[_nbrLigneTotImpr + 20];
                int _rangDetailTab = 0;
                // Columns 1 to 6 of each row are copied by position and column 0 is never printed;
                // the column 1 value appears first in each row, under the "Ref" heading.
                foreach (DataRow _lignRq in mesTransf.AsEnumerable())
                {
                    _datOp[_rangDetailTab] = _lignRq[1].ToString();
                    _depDep[_rangDetailTab] = _lignRq[2].ToString();
                    _depArr[_rangDetailTab] = _lignRq[3].ToString();
                    _proDes[_rangDetailTab] = _lignRq[4].ToString();
                    _qtTrans[_rangDetailTab] = _lignRq[5].ToString();
                    _ordo[_rangDetailTab] = _lignRq[6].ToString();
                    _rangDetailTab += 1;
                }

                _doc.Name = "flowDoc";
                _doc.FontFamily = new System.Windows.Media.FontFamily("Arial");
                _doc.FontSize = 12;
                _doc.TextAlignment = TextAlignment.Justify;
                _doc.ColumnWidth = 840;
                _doc.Background = System.Windows.Media.Brushes.White;

                // _restant counts rows still to print; lalimit is the usual row count per table.
                int _decalage = 0;
                int _numPage = 0;
                int _restant = _nbrLigneTotImpr;
                int lalimit = 15;

                // With 22 transfers the first table prints rows 0 to 14 and leaves 7; the second,
                // with fewer than 10 left, gets 20 slots, of which 7 are filled and 13 blank.
                while (_restant > 0)
                {
                    _restant += _decalage;

                    Table tableEnTete = new Table();
                    tableEnTete.BorderThickness = new Thickness(1);
                    tableEnTete.Margin = new Thickness(52, 0, 58, 0);
                    _doc.Blocks.Add(tableEnTete);

                    // When fewer than 10 rows remain, the table gets 20 slots, so the last rows
                    // share one table instead of spilling into another short one.
                    int limit = _restant < 10 ? 20 : lalimit;

                    // All tables use an 18-column grid; headings and body cells span 3, 3, 3, 4, 2
                    // and 3 columns, which adds up to 18.
                    for (int iColumns = 0, iTotalColumns = 18; iColumns < iTotalColumns; iColumns++)
                    {
                        tableEnTete.Columns.Add(new TableColumn());
                    }

                    TableRowGroup trgUnique = new TableRowGroup();
                    tableEnTete.RowGroups.Add(trgUnique);
                    for (int irow = 0, irowMax = 5; irow < irowMax; irow++)
                    {
                        trgUnique.Rows.Add(new TableRow());
                    }
                    // Row 0 of the outer table holds the whole header, built as a nested
                    // two-column table.
                    TableCell logo = new TableCell();
                    logo.ColumnSpan = 18;
                    logo.Padding = new Thickness(0, 15, 0, 0);
                    trgUnique.Rows[0].Cells.Add(logo);

                    Table enTeteDt = new Table();
                    enTeteDt.CellSpacing = 0;
                    enTeteDt.BorderThickness = new Thickness(1);

                    for (int iColumns = 0, iTotalColumns = 2; iColumns < iTotalColumns; iColumns++)
                    {
                        enTeteDt.Columns.Add(new TableColumn());
                    }

                    TableRowGroup entetTrg = new TableRowGroup();
                    enTeteDt.RowGroups.Add(entetTrg);
                    for (int irow = 0; irow < 3; irow++)
                    {
                        entetTrg.Rows.Add(new TableRow());
                    }

                    logo.Blocks.Add(enTeteDt);

                    TableCell entetIntGauche = new TableCell();
                    entetIntGauche.FontSize = 15.0;
                    TableCell entetIntDroite = new TableCell();
                    entetIntDroite.FontSize = 15.0;
                    entetIntDroite.TextAlignment = TextAlignment.Right;

                    entetTrg.Rows[0].Cells.Add(entetIntGauche);
                    entetTrg.Rows[0].Cells.Add(entetIntDroite);

                    // Left header cell: a two-column table with logo and company name on its first
                    // row and address lines on its second.
                    Table enteLogotDt = new Table();
                    for (int iColumns = 0, iTotalColumns = 2; iColumns < iTotalColumns; iColumns++)
                    {
                        enteLogotDt.Columns.Add(new TableColumn());
                    }
                    TableRowGroup entetLogotrg = new TableRowGroup();
                    enteLogotDt.RowGroups.Add(entetLogotrg);
                    for (int irow = 0; irow < 2; irow++)
                    {
                        entetLogotrg.Rows.Add(new TableRow());
                    }

                    entetIntGauche.Blocks.Add(enteLogotDt);

                    TableCell entetLoGauche = new TableCell();
                    TableCell entetLoDroite = new TableCell();
                    entetLoDroite.FontWeight = FontWeights.Bold;
                    entetLoDroite.TextAlignment = TextAlignment.Center;
                    entetLoDroite.FontSize = 17;

                    entetLogotrg.Rows[0].Cells.Add(entetLoGauche);
                    entetLogotrg.Rows[0].Cells.Add(entetLoDroite);

                    Image _theLogo = new Image();
                    _theLogo.Height = 90;
                    _theLogo.Source = imgLogo.Source;
                    Paragraph _leImgLo = new Paragraph();
                    _leImgLo.Inlines.Add(_theLogo);
                    string _lesSocietes = lbNomSociete.Content + " " + lbRaisonSociale.Content;
                    Paragraph _lesSic = new Paragraph(new Run(_lesSocietes));

                    // When the logo source is a WPF pack URI, the name goes on the left and the
                    // image held by imgControle on the right; otherwise the configured logo goes
                    // left and the name right.
                    if (_theLogo.Source.ToString().Substring(0, 4) == "pack")
                    {
                        entetLoGauche.Blocks.Add(_lesSic);
                        _theLogo.Source = imgControle.Source;
                        _theLogo.Height = 90;
                        entetLoDroite.Blocks.Add(_leImgLo);
                    }
                    else
                    {
                        entetLoGauche.Blocks.Add(_leImgLo);
                        entetLoDroite.Blocks.Add(_lesSic);
                    }

                    TableCell logoTrgDroite = new TableCell();
                    logoTrgDroite.ColumnSpan = 2;
                    entetLogotrg.Rows[1].Cells.Add(logoTrgDroite);

                    string _lasoc = lbAdresse.Content.ToString();

                    Paragraph _lereferlibo = new Paragraph(new Run(_lasoc));
                    Paragraph _lecoulibo = new Paragraph(new Run(_lecourier));
                    // Cut to 45 characters so the phone line fits; the field itself is shortened.
                    _letefon = _letefon.Length > 45 ? _letefon.Substring(0, 45) : _letefon;
                    Paragraph _letellibo = new Paragraph(new Run(_letefon));
                    Paragraph _lemailibo = new Paragraph(new Run(_leimail));
                    logoTrgDroite.Blocks.Add(_lereferlibo);
                    logoTrgDroite.Blocks.Add(_lecoulibo);
                    logoTrgDroite.Blocks.Add(_letellibo);
                    logoTrgDroite.Blocks.Add(_lemailibo);

                    Paragraph _paraphCorpoVide = new Paragraph(new Run(""));
                    Paragraph _paraphCorpoVide2 = new Paragraph(new Run(""));
                    Paragraph _corpoBorodDroit = new Paragraph(new Run("----------------"));
                    Paragraph _corpoBorodDroit1 = new Paragraph(new Run("----------------"));
                    // Right header cell: two empty lines, today's date and dash lines left as a
                    // signature space.
                    Paragraph _corpoPlaceDroite = new Paragraph(new Run("Le " + DateTime.Today.ToString("dd/MM/yyyy")));
                    Paragraph _corpoPlaceSignature = new Paragraph(new Run("----------------"));
                    _corpoPlaceSignature.FontWeight = FontWeights.SemiBold;
                    
                    entetIntDroite.Blocks.Add(_paraphCorpoVide);
                    entetIntDroite.Blocks.Add(_paraphCorpoVide2);
                    entetIntDroite.Blocks.Add(_corpoPlaceDroite);
                    entetIntDroite.Blocks.Add(_corpoBorodDroit);
                    entetIntDroite.Blocks.Add(_corpoBorodDroit1);
                    entetIntDroite.Blocks.Add(_corpoPlaceSignature);


                    TableCell titreCol = new TableCell();
                    titreCol.ColumnSpan = 2;
                    titreCol.FontWeight = FontWeights.Bold;
                    titreCol.FontSize = 16;
                    titreCol.TextAlignment = TextAlignment.Center;
                    entetTrg.Rows[1].Cells.Add(titreCol);
                    Paragraph _paraphEnTeteTitre = new Paragraph(new Run("TRANSFERT"));
                    _paraphEnTeteTitre.FontSize = 25;
                    Paragraph _paraphEnTeteTitre2 = new Paragraph(new Run("ENTRE DEPOT"));
                    titreCol.Blocks.Add(_paraphEnTeteTitre);
                    titreCol.Blocks.Add(_paraphEnTeteTitre2);

                    // Row 2 of the header table gets an empty cell.
                    TableCell GauchedepotCol = new TableCell();
                    GauchedepotCol.TextAlignment = TextAlignment.Right;
                    GauchedepotCol.FontSize = 15;
                    entetTrg.Rows[2].Cells.Add(GauchedepotCol);
                    Paragraph _paraphEnTeteCentreGauche = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                    _paraphEnTeteCentreGauche.TextAlignment = TextAlignment.Center;
                    _paraphEnTeteCentreGauche.FontWeight = FontWeights.Bold;
                    _paraphEnTeteCentreGauche.Foreground = System.Windows.Media.Brushes.LightBlue;
                    logo.Blocks.Add(_paraphEnTeteCentreGauche);

                    // Column headings whose spans match the body cells below, so each value lines
                    // up under its heading.
                    TableCell refCol = new TableCell();
                    refCol.ColumnSpan = 3;
                    TableCell debutCol = new TableCell();
                    debutCol.ColumnSpan = 3;
                    TableCell milieuCol = new TableCell();
                    milieuCol.ColumnSpan = 3;
                    TableCell neufCol = new TableCell();
                    neufCol.ColumnSpan = 4;
                    TableCell sixCol = new TableCell();
                    sixCol.ColumnSpan = 2;
                    TableCell dixDixCol = new TableCell();
                    dixDixCol.ColumnSpan = 3;
                    trgUnique.Rows[1].FontSize = 15;
                    trgUnique.Rows[1].FontWeight = FontWeights.DemiBold;
                    trgUnique.Rows[1].Cells.Add(refCol);
                    trgUnique.Rows[1].Cells.Add(debutCol);
                    trgUnique.Rows[1].Cells.Add(milieuCol);
                    trgUnique.Rows[1].Cells.Add(neufCol);
                    trgUnique.Rows[1].Cells.Add(sixCol);
                    trgUnique.Rows[1].Cells.Add(dixDixCol);
                    Paragraph _paraphEnTeteCentretired = new Paragraph(new Run("Ref"));
                    refCol.Blocks.Add(_paraphEnTeteCentretired);
                    Paragraph _paraphEnTeteCentretired2 = new Paragraph(new Run("Dépôt départ"));
                    debutCol.Blocks.Add(_paraphEnTeteCentretired2);
                    Paragraph _paraphEnTeteCentretired3 = new Paragraph(new Run("Depôt arrivé"));
                    milieuCol.Blocks.Add(_paraphEnTeteCentretired3);
                    Paragraph _paraphEnTeteCentretired4 = new Paragraph(new Run("Produit"));
                    _paraphEnTeteCentretired4.TextAlignment = TextAlignment.Center;
                    neufCol.Blocks.Add(_paraphEnTeteCentretired4);
                    Paragraph _paraphEnTeteCentretired5 = new Paragraph(new Run("Quantité"));
                    _paraphEnTeteCentretired5.TextAlignment = TextAlignment.Center;
                    sixCol.Blocks.Add(_paraphEnTeteCentretired5);
                    Paragraph _paraphEnTeteCentretired6 = new Paragraph(new Run("Ordonnateur"));
                    _paraphEnTeteCentretired6.TextAlignment = TextAlignment.Right;
                    dixDixCol.Blocks.Add(_paraphEnTeteCentretired6);

                    TableCell tdd = new TableCell();
                    tdd.ColumnSpan = 18;
                    trgUnique.Rows[2].Cells.Add(tdd);
                    Paragraph _paraphEnTeteCentreTitre0 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                    _paraphEnTeteCentreTitre0.TextAlignment = TextAlignment.Center;
                    _paraphEnTeteCentreTitre0.FontWeight = FontWeights.Bold;
                    _paraphEnTeteCentreTitre0.Foreground = System.Windows.Media.Brushes.LightBlue;
                    Table corpoDt = new Table();
                    corpoDt.Background = System.Windows.Media.Brushes.White;
                    for (int iColumns1 = 0, iTotalColumns = 18; iColumns1 < iTotalColumns; iColumns1++)
                    {
                        corpoDt.Columns.Add(new TableColumn());
                    }

                    TableRowGroup corpoTrg = new TableRowGroup();
                    corpoDt.RowGroups.Add(corpoTrg);
                    // Adds one row per slot of this table; slots beyond the transfers stay empty
                    // so every table of the same size has the same height.
                    for (int irow = 0; irow < limit; irow++)
                    {
                        // Gestion des lignes
                        corpoTrg.Rows.Add(new TableRow());
                        TableCell ccd = new TableCell();
                        ccd.ColumnSpan = 3;
                        TableCell ccd2 = new TableCell();
                        ccd2.ColumnSpan = 3;
                        TableCell ccd3 = new TableCell();
                        ccd3.ColumnSpan = 3;
                        TableCell ccd4 = new TableCell();
                        ccd4.ColumnSpan = 4;
                        TableCell ccd5 = new TableCell();
                        ccd5.ColumnSpan = 2;
                        TableCell ccd6 = new TableCell();
                        ccd6.ColumnSpan = 3;
                        ccd.Padding = new Thickness(0, 3, 0, 3);
                        ccd2.Padding = new Thickness(0, 3, 0, 3);
                        ccd3.Padding = new Thickness(0, 3, 0, 3);
                        ccd4.Padding = new Thickness(0, 3, 0, 3);
                        ccd5.Padding = new Thickness(0, 3, 0, 3);
                        ccd6.Padding = new Thickness(0, 3, 0, 3);
                        corpoTrg.Rows[irow].Cells.Add(ccd);
                        corpoTrg.Rows[irow].Cells.Add(ccd2);
                        corpoTrg.Rows[irow].Cells.Add(ccd3);
                        corpoTrg.Rows[irow].Cells.Add(ccd4);
                        corpoTrg.Rows[irow].Cells.Add(ccd5);
                        corpoTrg.Rows[irow].Cells.Add(ccd6);

                        // Index of the transfer for this slot: with 22 transfers, the first table
                        // reads 0 to 14 and the second starts at 15.
                        int rangeéquivalent = _nbrLigneTotImpr - _restant;

                        string _equidéDép = "";
                        string _equidéArr = "";
                        string _equiProd = "";
                        string _equiQtt = "";
                        string _equiLib = "";
                        string _equiDate = "";

                        // A null entry means the slot is past the last transfer; such rows stay
                        // blank and are not shaded, while filled rows at even positions get a
                        // light blue background.
                        if (_datOp[rangeéquivalent] != null)
                        {
                            if (irow % 2 == 0)
                            {
                                corpoTrg.Rows[irow].Background = System.Windows.Media.Brushes.LightBlue;
                            }
                            _equidéDép = _depDep[rangeéquivalent];
                            _equidéArr = _depArr[rangeéquivalent];
                            _equiProd = _proDes[rangeéquivalent];
                            _equiQtt = _qtTrans[rangeéquivalent];
                            _equiLib = _ordo[rangeéquivalent];
                            _equiDate = _datOp[rangeéquivalent];
                        }
                        Paragraph _corpoCol = new Paragraph(new Run(" " + _equiDate));
                        Paragraph _carde = new Paragraph(new Run( _equidéDép));
                        Paragraph _corpoCol1 = new Paragraph(new Run(_equidéArr));
                        Paragraph _corpoCol2 = new Paragraph(new Run( _equiProd));
                        _corpoCol2.TextAlignment = TextAlignment.Center;
                        Paragraph _corpoCol3 = new Paragraph(new Run( _equiQtt));
                        _corpoCol3.TextAlignment = TextAlignment.Center;
                        Paragraph _corpoCol4 = new Paragraph(new Run(_equiLib+ " "));
                        ccd.Blocks.Add(_corpoCol);
                        ccd2.Blocks.Add(_carde);
                        ccd3.Blocks.Add(_corpoCol1);
                        ccd4.Blocks.Add(_corpoCol2);
                        ccd5.Blocks.Add(_corpoCol3);
                        ccd6.Blocks.Add(_corpoCol4);
                        

                        _restant -= 1;
                    }

                    // Nonzero only after a 20-slot table, which always leaves _restant below zero
                    // and ends the loop.
                    _decalage = lalimit - limit;

                    tdd.Blocks.Add(_paraphEnTeteCentreTitre0);
                    tdd.Blocks.Add(corpoDt);

                    // Page count is the transfer total divided by this table's slot count, rounded
                    // up: 22 over 15 is 1.47, giving 2.
                    float _nbrPol = float.Parse(_nbrLigneTotImpr.ToString()) / limit;
                    int _entrerPol = (int)_nbrPol;
                    int _decimalss = (int)((_nbrPol - _entrerPol) * 100);
                    int _nbrTourPol = _decimalss > 0 ? _entrerPol + 1 : _entrerPol;
                    // PIED DE PAGE

                    TableCell piedPage = new TableCell();
                    piedPage.ColumnSpan = 18;
                    trgUnique.Rows[3].Cells.Add(piedPage);

                    Table _tableComm = new Table();
                    _tableComm.Background = System.Windows.Media.Brushes.White;
                    for (int iColumns = 0, iTotalColumns = 2; iColumns < iTotalColumns; iColumns++)
                    {
                        _tableComm.Columns.Add(new TableColumn());
                    }

                    TableRowGroup _foots = new TableRowGroup();
                    _tableComm.RowGroups.Add(_foots);
                    for (int irow = 0; irow < 2; irow++)
                    {
                        // Gestion des lignes
                        _foots.Rows.Add(new TableRow());
                    }
                    Paragraph _paraphPiedDePage1 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                    _paraphPiedDePage1.TextAlignment = TextAlignment.Center;
                    _paraphPiedDePage1.FontWeight = FontWeights.Bold;
                    _paraphPiedDePage1.Foreground = System.Windows.Media.Brushes.LightBlue;

                    piedPage.Blocks.Add(_paraphPiedDePage1);
                    piedPage.Blocks.Add(_tableComm);

                    TableCell piedPage1 = new TableCell();
                    piedPage1.ColumnSpan = 18;
                    piedPage1.Padding = new Thickness(0, 0, 0, 15);
                    piedPage1.TextAlignment = TextAlignment.Center;
                    trgUnique.Rows[4].Cells.Add(piedPage1);

                    // A zero page count is shown as 1, so the footer never reads "/0".
                    int denomin = _nbrTourPol == 0 ? 1 : _nbrTourPol;
                    string _pospos = "-" + (_numPage + 1).ToString() + "/" + denomin.ToString() + "-";
                    Paragraph _paraphPiedDePage = new Paragraph(new Run("_________________________________________________" + _pospos + "______________________________________________________"));
                    _paraphPiedDePage.TextAlignment = TextAlignment.Center;
                    _paraphPiedDePage.FontWeight = FontWeights.ExtraBlack;
                    Paragraph _paraphPiedDePage1bis = new Paragraph(new Run(lbRCCM.Content.ToString() + ", " + lbNIF.Content.ToString()));

                    piedPage1.Blocks.Add(_paraphPiedDePage);
                    piedPage1.Blocks.Add(_paraphPiedDePage1bis);
                    _numPage++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _doc;
        }

        /// <summary>
        /// Saves the article form according to codeModif after a confirmation: "M" updates the
        /// current article, "A" inserts the new one once number, name and type are filled. The save
        /// button is disabled only after a successful write.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "M")
                    {
                        string _msgInfo = "Voulez vous porter les modifications sur ce produit ?";
                        MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Modification produit", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (_vraiFalsIfo == MessageBoxResult.Yes)
                        {
                            // Positions are saved because the reload inside ManipProduit moves
                            // both views to their last rows.
                            int row = myNav.CurrentPosition;
                            int rowbis = myNavLot.CurrentPosition;

                            bool _enregistre = ManipProduit('U');

                            myNav.MoveCurrentToPosition(row);
                            myNavLot.MoveCurrentToPosition(rowbis);
                            MessageBox.Show(msgfAjout, "Facture+ : Modification produit", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            if (_enregistre) btEnregistrer.IsEnabled = false;
                        }
                    }

                    if (codeModif == "A")
                    {
                        string _msgInfo = "Voulez vous enregistrer ce produit ?";
                        MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Nouveau produit", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (_vraiFalsIfo == MessageBoxResult.Yes)
                        {
                            // These three fields are required for an insert; the other fields
                            // default to 0, null or empty text.
                            if (tbNumeroArticle.Text != "" && tbNomArticle.Text != "" && cbTypeArticle.Text != "")
                            {
                                bool _enregistre = ManipProduit('I');
                                MessageBox.Show(msgfAjout, "Facture+ : Nouveau produit", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                if (_enregistre) btEnregistrer.IsEnabled = false;
                            }
                            else
                            {
                                MessageBox.Show("Un produit doit avoir un numéro, un nom et un type", "Facture+ : Nouveau produit", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                        }
                    }
                }
                // The lot panels, disabled by btNouveauProduit, are enabled again whatever the
                // outcome, including a No answer.
                wpGestLot.IsEnabled = true;
                wpDepot.IsEnabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Enregistrement produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only the first focus clears the box, so a typed search is kept on later visits.
            if (_rech)
            {
                tbRecherche.Text = "";
                _rech = false;
            }
        }

        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the search box runs the same search as the button.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btRechercher_Click(sender, e);
            }
        }

        private void tbQuantiteTransfert_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter starts a transfer only when the user's right has enabled the transfer button.
            if (e.Key == System.Windows.Input.Key.Return && btTransfert.IsEnabled)
            {
                btTransfert_Click(sender, e);
            }
        }

        private void cbDepotFournisseur_GotFocus(object sender, RoutedEventArgs e)
        {
            // The four depots are listed afresh on each focus.
            try
            {
                cbDepotFournisseur.Items.Clear();
                cbDepotFournisseur.Items.Add(_Dep1);
                cbDepotFournisseur.Items.Add(_Dep2);
                cbDepotFournisseur.Items.Add(_Dep3);
                cbDepotFournisseur.Items.Add(_Dep4);
            }
            catch (Exception)
            {
            }
        }

        private void cbDepotClient_GotFocus(object sender, RoutedEventArgs e)
        {
            // The destination list gets the four depots minus the one chosen as source, so its
            // positions 0 to 2 are the remaining depots in order; nothing is listed until a source
            // is chosen.
            try
            {
                if (cbDepotFournisseur.Text != "")
                {
                    cbDepotClient.Items.Clear();
                    cbDepotClient.Items.Add(cbDepotFournisseur.Items[0]);
                    cbDepotClient.Items.Add(cbDepotFournisseur.Items[1]);
                    cbDepotClient.Items.Add(cbDepotFournisseur.Items[2]);
                    cbDepotClient.Items.Add(cbDepotFournisseur.Items[3]);
                    // Removes the entry at the source's position; a source that is typed rather
                    // than picked has index -1, and the exception that follows is swallowed.
                    cbDepotClient.Items.Remove(cbDepotClient.Items[cbDepotFournisseur.SelectedIndex]);
                }
                
            }
            catch (Exception)
            {
            }
        }
        private void cbPolitiqueAppro_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the reduced window this and the following lists are not filled, so their
                // combos keep whatever items they already had.
                if (_allType)
                {
                    cbPolitiqueAppro.Items.Clear();
                    cbPolitiqueAppro.Items.Add("XXXX - Aucune politique de réappro");
                    cbPolitiqueAppro.Items.Add("DFQF - Date Fixe Quantité Fixe");
                    cbPolitiqueAppro.Items.Add("DFQV - Date Fixe Quantité Variable");
                    cbPolitiqueAppro.Items.Add("DVQF - Date Variable Quantité Fixe");
                    cbPolitiqueAppro.Items.Add("DVQV - Date Variable Quantité Variable");
                }
            }
            catch (Exception)
            {
            }
        }
        private void cbPolitiqueSortie_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_allType)
                {
                    cbPolitiqueSortie.Items.Clear();
                    cbPolitiqueSortie.Items.Add("XXXX - Aucune politique de sortie ");
                    cbPolitiqueSortie.Items.Add("PEPS - Premier Expiré Premier Sorti");
                    cbPolitiqueSortie.Items.Add("FIFO - Premier Entré Premier Sorti");
                    cbPolitiqueSortie.Items.Add("DEPS - Dernier Entré Premier Sorti");
                    cbPolitiqueSortie.Items.Add("CMPS - Coût Moyen Ponderé Stockage");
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
                if (_allType)
                {
                    cbStatutArticle.Items.Clear();
                    cbStatutArticle.Items.Add("Actif - En Mouvement");
                    cbStatutArticle.Items.Add("Actif - En vente");
                    cbStatutArticle.Items.Add("Actif - En attente");
                    cbStatutArticle.Items.Add("Inactif - En attente");
                    cbStatutArticle.Items.Add("Inactif - Abandonné");
                    cbStatutArticle.Items.Add("Consigne");
                }
            }
            catch (Exception)
            {
            }
        }
        private void cbStatutLot_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Lot statuses are listed in every mode, with the same values as article statuses.
                cbStatutLot.Items.Clear();
                cbStatutLot.Items.Add("Actif - En Mouvement");
                cbStatutLot.Items.Add("Actif - En vente");
                cbStatutLot.Items.Add("Actif - En attente");
                cbStatutLot.Items.Add("Inactif - En attente");
                cbStatutLot.Items.Add("Inactif - Abandonné");
                cbStatutLot.Items.Add("Consigne");
            }
            catch (Exception)
            {
            }
        }
        private void cbFournisseur_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Suppliers come from the loaded supplier table. Once ItemsSource is set, a later
                // Clear throws because the source is in use, and the empty catch leaves the
                // existing source in place.
                cbFournisseurLot.Items.Clear();
                cbFournisseurLot.ItemsSource = mesFournisseur.AsDataView();
            }
            catch (Exception)
            {
            }

        }
        private void cbGestionnaire_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_allType)
                {
                    cbGestionnaire.Items.Clear();
                    cbGestionnaire.Items.Add("Cat-1");
                    cbGestionnaire.Items.Add("Cat-2");
                    cbGestionnaire.Items.Add("Cat-3");
                    cbGestionnaire.Items.Add("Cat-4");
                    cbGestionnaire.Items.Add("Cat-5");
                    cbGestionnaire.Items.Add("Cat-6");
                    cbGestionnaire.Items.Add("Cat-7");
                    cbGestionnaire.Items.Add("Cat-8");
                    cbGestionnaire.Items.Add("Cat-9");
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Prepares the form for a new article: the policy, stock, status, depot and type values on
        /// screen are kept as defaults, the number is the last article's number plus one, prices
        /// and quantities reset to 0 and the lot fields are cleared.
        /// </summary>
        private void btNouveauProduit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Defaults are read before the view moves, so they come from the article that was
                // displayed, not the last one.
                string _PolitiqueSortie = cbPolitiqueSortie.Text;
                string _PolitiqueAppro = cbPolitiqueAppro.Text;
                string _QuantitePolitique = tbQuantitePolitique.Text;
                string _DateApproPolitique = dpDateApproPolitique.Text;
                string _StockSecurite = tbStockSecurite.Text;
                string _SeuilAlerteSotck = tbSeuilAlerteSotck.Text;
                string _StatutArticle = cbStatutArticle.Text;
                string _DepotPrincipal = tbDepotPrincipal.Text;
                string _Gestionnaire = cbGestionnaire.Text;
                string _TypeArticle = cbTypeArticle.Text;

                // The increment must read the last row's number, so the view moves there first;
                // moving next then goes past the end, where no row is current and the bound fields
                // no longer show an existing article.
                myNav.MoveCurrentToLast();
                string _incrementé = IncrementNum(tbNumeroArticle.Text);
                myNav.MoveCurrentToNext();
                codeModif = "A";
                // Written after leaving the last row so the new number is not stored into that row
                // through its binding.
                tbNumeroArticle.Text = _incrementé;

                cbPolitiqueSortie.Text = _PolitiqueSortie;
                cbPolitiqueAppro.Text = _PolitiqueAppro;
                tbStockSecurite.Text = _StockSecurite;
                tbSeuilAlerteSotck.Text = _SeuilAlerteSotck;
                tbStockArticle.Text = "0";
                cbStatutArticle.Text = _StatutArticle;
                tbDepotPrincipal.Text = _DepotPrincipal;
                dpDateCreation.SelectedDate = DateTime.Today;
                cbTypeArticle.Text = _TypeArticle;
                cbGestionnaire.Text = _Gestionnaire;

                tbPrixAchatUnitaire.Text = "0"; 
                tbPrixRevientUnitaire.Text = "0";
                tbPrixVenteUnitaire.Text = "0";
                tbQuantitePolitique.Text = _QuantitePolitique != "" ? _QuantitePolitique : "0";
                dpDateApproPolitique.Text = _DateApproPolitique;
                tbRotation.Text = "0";
                // Default photo path, relative to the application folder; writing it triggers the
                // photo display.
                tbPhotoArticle.Text = @"Resources\photoproduit.png";
                // gestion des lot
                tbNumeroLot.Text = "";
                tbNumeroReference.Text = "";
                dpDateArrivage.Text = dpDateFabrication.Text = dpDatePeremption.Text = dpDateAlertePeremp.Text = "";
                cbFournisseurLot.Text = "";
                tbQtActuelle.Text = tbQtTheorique.Text = tbQtReelle.Text = "0";
                tbStockDepot4.Text = tbStockDepot3.Text = tbStockDepot2.Text = tbStockDepot1.Text = "0";
                cbStatutLot.Text = _StatutArticle;

                // Lot and depot panels stay disabled until btEnregistrer runs, since the insert
                // writes only the article.
                wpGestLot.IsEnabled = false;
                wpDepot.IsEnabled = false;
                btEnregistrer.IsEnabled = true;

            }
            catch (Exception)
            {
            }
        }
        private void btModifProduit_Click(object sender, RoutedEventArgs e)
        {
            // Only switches the save mode; the changes typed afterwards are written when
            // btEnregistrer is clicked.
            codeModif = "M";
            btEnregistrer.IsEnabled = true;
        }
        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string _msgInfo = "Voulez vous supprimer ce produit ?";
            MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Suppression produit", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_vraiFalsIfo == MessageBoxResult.Yes)
            {
                // The result is not checked: msgfAjout holds either the success text or the error
                // hint, and it is shown in both cases.
                ManipProduit('D');
                MessageBox.Show(msgfAjout, "Facture+ : Suppression facture", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        private void btImporter_Click(object sender, RoutedEventArgs e)
        {
            // The code sent alternates between "ms" and "zs" from one click to the next.
            LesListings _Llistings = new LesListings(_ms);
            _Llistings.Show();
            _ms = _ms == "ms" ? "zs" : "ms";       
        }

        /// <summary>
        /// Looks for an article whose number or name equals the search text, ignoring case,
        /// stepping the view from the first row and refreshing its lots at each step.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i = -1; int total = mesProduit.Rows.Count;
                if (tbRecherche.Text != "")
                {
                    // The displayed article is tested first, so when it already matches the view
                    // does not move.
                    while (tbNumeroArticle.Text.ToUpper() != tbRecherche.Text.ToUpper() && tbNomArticle.Text.ToUpper() != tbRecherche.Text.ToUpper())
                    {
                        i += 1;
                        // After the last row the view moves past the end and the user is told
                        // nothing matched.
                        if (i >= total)
                        {
                            myNav.MoveCurrentToNext();
                            MessageBox.Show("Aucun produit ne correspond à vos données de recherche !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            break;
                        }
                        else
                        {
                            myNav.MoveCurrentToPosition(i);
                            _numArticle = tbNumeroArticle.Text;
                            gestionNavLot(_numArticle);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Saisissez un numéro ou un nom de produit d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception)
            {
            }

        }

        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            // Moving before the first row leaves no current article and an empty number, which
            // sends the view back to the first row; the lots of whatever is shown are then
            // reloaded.
            myNav.MoveCurrentToPrevious();
            if (tbNumeroArticle.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
            _numArticle = tbNumeroArticle.Text;
            gestionNavLot(_numArticle);
        }

        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            // Same bound on the other side: going past the last row is undone by moving back to
            // it.
            myNav.MoveCurrentToNext();
            if (tbNumeroArticle.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
            _numArticle = tbNumeroArticle.Text;
            gestionNavLot(_numArticle);
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            LesListings _Llistings = new LesListings("p");
            _Llistings.Show();
        }

        /// <summary>
        /// Moves a quantity of the current lot from one depot to another: it recomputes the four
        /// depot stock boxes, then the 'N' save stores them and logs the transfer. Source and
        /// destination must differ and the quantity must be positive.
        /// </summary>
        private void btTransfert_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The quantity is parsed in the current culture; text that does not parse throws,
                // and the catch shows the exception message.
                if (cbDepotFournisseur.Text != cbDepotClient.Text && tbQuantiteTransfert.Text != "" && float.Parse(tbQuantiteTransfert.Text) > 0)
                {
                    int row = myNav.CurrentPosition;
                    int rowbis = myNavLot.CurrentPosition;
                    string _Lot = tbNumeroLot.Text != "" ? " Lot " + tbNumeroLot.Text : "";
                    string _msgInfo = "Vous allez effectuer un transfert de " + tbQuantiteTransfert.Text + " " + tbNomArticle.Text + _Lot + " du " + cbDepotFournisseur.Text + " vers " + cbDepotClient.Text;
                    string _msginfobis = ", voulez vous continuer ?";
                    MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo + _msginfobis, "Facture+ : Transfert entre dépôt", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_vraiFalsIfo == MessageBoxResult.Yes)
                    {
                        // Empty stock boxes count as 0 and are written back as "0" before parsing.
                        tbStockDepot1.Text = tbStockDepot1.Text != "" ? tbStockDepot1.Text : "0";
                        tbStockDepot2.Text = tbStockDepot2.Text != "" ? tbStockDepot2.Text : "0";
                        tbStockDepot3.Text = tbStockDepot3.Text != "" ? tbStockDepot3.Text : "0";
                        tbStockDepot4.Text = tbStockDepot4.Text != "" ? tbStockDepot4.Text : "0";

                        float _QuantTransf = float.Parse(tbQuantiteTransfert.Text);
                        float _Sdepot1 = float.Parse(tbStockDepot1.Text);
                        float _Sdepot2 = float.Parse(tbStockDepot2.Text);
                        float _Sdepot3 = float.Parse(tbStockDepot3.Text);
                        float _Sdepot4 = float.Parse(tbStockDepot4.Text);

                        // The destination index refers to the shortened destination list, which
                        // lacks the source, so each source below maps it to a different depot.
                        int leDepart = cbDepotFournisseur.SelectedIndex;
                        int leRecepteur = cbDepotClient.SelectedIndex;

                        // Example: source Dépôt1 with 10, destination index 1, which is Dépôt3
                        // with 4, and a quantity of 3 leave StockDepot1 at 7 and StockDepot3 at 7.
                        if (leDepart == 0)
                        {
                            tbStockDepot1.Text = (_Sdepot1 - _QuantTransf).ToString();
                            switch (leRecepteur)
                            {
                                case 0: tbStockDepot2.Text = (_Sdepot2 + _QuantTransf).ToString(); break;
                                case 1: tbStockDepot3.Text = (_Sdepot3 + _QuantTransf).ToString(); break;
                                case 2: tbStockDepot4.Text = (_Sdepot4 + _QuantTransf).ToString(); break;
                            }
                        }
                        if (leDepart == 1)
                        {
                            tbStockDepot2.Text = (_Sdepot2 - _QuantTransf).ToString();
                            switch (leRecepteur)
                            {
                                case 0: tbStockDepot1.Text = (_Sdepot1 + _QuantTransf).ToString(); break;
                                case 1: tbStockDepot3.Text = (_Sdepot3 + _QuantTransf).ToString(); break;
                                case 2: tbStockDepot4.Text = (_Sdepot4 + _QuantTransf).ToString(); break;
                            }
                        }
                        if (leDepart == 2)
                        {
                            tbStockDepot3.Text = (_Sdepot3 - _QuantTransf).ToString();
                            switch (leRecepteur)
                            {
                                case 0: tbStockDepot1.Text = (_Sdepot1 + _QuantTransf).ToString(); break;
                                case 1: tbStockDepot2.Text = (_Sdepot2 + _QuantTransf).ToString(); break;
                                case 2: tbStockDepot4.Text = (_Sdepot4 + _QuantTransf).ToString(); break;
                            }
                        }
                        if (leDepart == 3)
                        {
                            tbStockDepot4.Text = (_Sdepot4 - _QuantTransf).ToString();
                            switch (leRecepteur)
                            {
                                case 0: tbStockDepot1.Text = (_Sdepot1 + _QuantTransf).ToString(); break;
                                case 1: tbStockDepot2.Text = (_Sdepot2 + _QuantTransf).ToString(); break;
                                case 2: tbStockDepot3.Text = (_Sdepot3 + _QuantTransf).ToString(); break;
                            }
                        }
                        // Positions are restored after the reload inside ManipProduit so the same
                        // article and lot stay on screen.
                        ManipProduit('N');
                        myNav.MoveCurrentToPosition(row);
                        myNavLot.MoveCurrentToPosition(rowbis);
                        MessageBox.Show(msgfAjout, "Facture+ : Transfert entre dépôt", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    MessageBox.Show("Vérifiez la quantité et/ou sélectionnez le dépôt destionation ou récepteur du produit", "Facture+ : Transfert entre dépôt", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Transfert entre dépôt", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btChargrPhoto_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The chosen image is copied into the application's photo folder, and the copy's
                // path is kept rather than the original's.
                Microsoft.Win32.OpenFileDialog _leDossier = new Microsoft.Win32.OpenFileDialog();
                _leDossier.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
                if (_leDossier.ShowDialog() == true)
                {
                    okTof = true;
                    if (!Directory.Exists(_dossierFichier))
                    {
                        Directory.CreateDirectory(_dossierFichier);
                    }
                    String prefileName = _leDossier.SafeFileName;
                    String targetPath = Path.Combine(_dossierFichier, prefileName);
                    // A file of the same name already in the folder is overwritten.
                    System.IO.File.Copy(_leDossier.FileName, targetPath, true);
                    // The path is written to the database only when the article is saved; changing
                    // the text already updates the displayed photo.
                    tbPhotoArticle.Text = targetPath;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de votre photo", "Facture+ : Chargement photo", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }

        private void tbPhotoProduit_TextChanged(object sender, TextChangedEventArgs e)
        {
            // First change of the photo path occurs during the first binding, when the settings
            // boxes are already filled, so LieParam runs then and only then.
            if (contParam)
            {
                LieParam();
                contParam = false;
            }
            try
            {
                // A missing or invalid path falls back to the default photo and asks the user to
                // set its new location.
                imgPhotoProduit.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tbPhotoArticle.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgPhotoProduit.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Resources\photoproduit.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("La photo du prroduit a été deplacée, vous devez indiquer le nouvel emplacement", "Facture+ : Photo produit", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Picks a rotation indicator image from 0 to 5: the stored rotation minus a quarter of the
        /// days since the lot arrived (integer division).
        /// </summary>
        private void tbRotationProduit_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (tbRotation.Text != "")
                {
                    int _rotate = int.Parse(tbRotation.Text);
                    // Example: rotation 40 and an arrival 24 days ago give 40 - 6 = 34, above 25,
                    // so image 3; an empty arrival date subtracts nothing.
                    int _TimeInStock = dpDateArrivage.Text != "" ? (DateTime.Today - DateTime.Parse(dpDateArrivage.Text)).Days : 0;
                    _rotate -= (_TimeInStock / 4);
                    // Thresholds are strict: exactly 50 gives 4 and exactly 5 gives 0.
                    string _graduation = _rotate > 50 ? "5" : _rotate > 35 ? "4" : _rotate > 25 ? "3" : _rotate > 15 ? "2" : _rotate > 5 ? "1" : "0";
                    string _srcImg = @"Resources\Rotation" + _graduation + ".png";
                    imgRotation.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_srcImg, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only warns: the date is neither cleared nor refused, and the check is skipped when
        /// either date is empty. Equal dates pass.
        /// </summary>
        private void dpDatePremption_LostFocus(object sender, RoutedEventArgs e)
        {
            DateTime? _DatePer = dpDatePeremption.SelectedDate;
            DateTime? _DateFab = dpDateFabrication.SelectedDate;
            if (_DatePer < _DateFab && _DatePer.HasValue && _DateFab.HasValue)
            {
                MessageBox.Show("La date de péremption doit forcement être supérieur ou égale à la date de fabrication...", "Facture+ : Avertissement date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Checks fabrication against both expiry and arrival, showing one warning per violated
        /// rule.
        /// </summary>
        private void dpDateFabrication_LostFocus(object sender, RoutedEventArgs e)
        {
            DateTime? _DatePer = dpDatePeremption.SelectedDate;
            DateTime? _DateFab = dpDateFabrication.SelectedDate;
            if (_DatePer < _DateFab && _DatePer.HasValue && _DateFab.HasValue)
            {
                MessageBox.Show("La date de fabrication doit forcement être inférieur ou égale à la date de péremption...", "Facture+ : Avertissement date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            DateTime? _DateArriv = dpDateArrivage.SelectedDate;
            if (_DateArriv < _DateFab && _DateArriv.HasValue && _DateFab.HasValue)
            {
                MessageBox.Show("La date d'arrivage d'un lot doit forcement être supérieur ou égale à sa date de fabrication...", "Facture+ : Avertissement date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The alert date must fall between fabrication and expiry; with strict comparisons, a date
        /// equal to either bound passes.
        /// </summary>
        private void dpDateAlertePeremp_LostFocus(object sender, RoutedEventArgs e)
        {
            DateTime? _DateAlertP = dpDateAlertePeremp.SelectedDate;
            DateTime? _DateFab = dpDateFabrication.SelectedDate;
            if (_DateAlertP < _DateFab && _DateAlertP.HasValue && _DateFab.HasValue)
            {
                MessageBox.Show("La date d'Alerte doit forcement être supérieur à la date de fabrication...", "Facture+ : Avertissement date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            DateTime? _DatePer = dpDatePeremption.SelectedDate;
            _DateAlertP = dpDateAlertePeremp.SelectedDate;
            if (_DateAlertP > _DatePer && _DateAlertP.HasValue && _DatePer.HasValue)
            {
                MessageBox.Show("La date d'Alerte doit forcement être inférieur à la date de péremption...", "Facture+ : Avertissement date", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void btLotSuiv_Click(object sender, RoutedEventArgs e)
        {
            // Captured lot number and quantity are cleared so they are not applied to the lot that
            // becomes visible.
            _LotRefbis = ""; _QuatiteT = "";
            myNavLot.MoveCurrentToNext();
            // Moving past the last lot leaves an empty lot number, which moves the view back to
            // the last lot.
            if (tbNumeroLot.Text == "")
            {
                myNavLot.MoveCurrentToLast();
            }
        }
        private void btLotPrec_Click(object sender, RoutedEventArgs e)
        {
            _LotRefbis = ""; _QuatiteT = "";
            myNavLot.MoveCurrentToPrevious();
            if (tbNumeroLot.Text == "")
            {
                myNavLot.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Saves the edited lot through 'M' after a confirmation and keeps the same article and lot
        /// on screen; an empty lot number does nothing.
        /// </summary>
        private void btModifLot_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Without a lot number there is no lot to match, so nothing is saved.
                if (!string.IsNullOrEmpty(tbNumeroLot.Text))
                {
                    string _msgInfo = "Voulez vous modifier ce lot du produit ?";
                    MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Modification Lot", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_vraiFalsIfo == MessageBoxResult.Yes)
                    {
                        int rowbis = myNavLot.CurrentPosition;
                        int row = myNav.CurrentPosition;
                        ManipProduit('M');
                        myNav.MoveCurrentToPosition(row);
                        myNavLot.MoveCurrentToPosition(rowbis);
                        MessageBox.Show(msgfAjout, "Facture+ : Modification Lot", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void btSupprLot_Click(object sender, RoutedEventArgs e)
        {
            // Deleting a lot also lowers the article stock by that lot's current quantity, inside
            // the same transaction.
            if (!string.IsNullOrEmpty(tbNumeroLot.Text))
            {
                string _msgInfo = "Voulez vous supprimer ce Lot du produit ?";
                MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Suppression Lot", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (_vraiFalsIfo == MessageBoxResult.Yes)
                {
                    ManipProduit('S');
                    MessageBox.Show(msgfAjout, "Facture+ : Suppression Lot", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }
        private void cbTypeArticle_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // The first three types, Prestation, Service and Infini, are always offered; the
                // two stocked types only outside the reduced window.
                cbTypeArticle.Items.Clear();
                cbTypeArticle.Items.Add("Prestation");
                cbTypeArticle.Items.Add("Service");
                cbTypeArticle.Items.Add("Infini");

                if (_allType)
                {
                    cbTypeArticle.Items.Add("Périssable");
                    cbTypeArticle.Items.Add("Non Périssable");
                }
                
            }
            catch (Exception)
            {
            }
        }
        private void cbTypeArticle_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting one of the first three types unchecks lot management and disables the
                // stock, policy and lot fields. Any other index, including -1 when nothing is
                // selected, enables them all, even those the reduced window locked.
                if (cbTypeArticle.SelectedIndex == 0 || cbTypeArticle.SelectedIndex == 1|| cbTypeArticle.SelectedIndex == 2)
                {
                    ckbGestionLot.IsChecked = false;
                    ckbGestionLot.IsEnabled = false;
                    tbStockSecurite.IsEnabled = false;
                    tbSeuilAlerteSotck.IsEnabled = false;
                    tbStockArticle.IsEnabled = false;
                    cbPolitiqueAppro.IsEnabled = false;
                    tbQuantitePolitique.IsEnabled = false;
                    dpDateApproPolitique.IsEnabled = false;
                    cbPolitiqueSortie.IsEnabled = false;
                    tbDepotPrincipal.IsEnabled = false;
                    cbGestionnaire.IsEnabled = false; 
                    cbStatutArticle.IsEnabled = false;
                    wpGestLot.IsEnabled = false;
                    wpDepot.IsEnabled = false;
                }
                else
                {
                    ckbGestionLot.IsEnabled = true;
                    tbStockSecurite.IsEnabled = true;
                    tbSeuilAlerteSotck.IsEnabled = true;
                    tbStockArticle.IsEnabled = true;
                    cbPolitiqueAppro.IsEnabled = true;
                    tbQuantitePolitique.IsEnabled = true;
                    dpDateApproPolitique.IsEnabled = true;
                    cbPolitiqueSortie.IsEnabled = true;
                    tbDepotPrincipal.IsEnabled = true;
                    cbGestionnaire.IsEnabled = true;
                    cbStatutArticle.IsEnabled = true;
                    wpGestLot.IsEnabled = true;
                    wpDepot.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Holds the lot number as it was before editing; the 'M' and 'N' saves use it to find
            // the row.
            _LotRefbis = tbNumeroLot.Text;
        }
        private void tbQR_GotFocus(object sender, RoutedEventArgs e)
        {
            // Each focus recaptures the box, so the base of the stock difference is whatever the
            // box held when it last gained focus.
            _QuatiteT = tbQtReelle.Text.Replace(",", ".");
        }
        /// <summary>
        /// With transfers loaded, offers to print them all and then flags them printed; otherwise
        /// offers to print the window itself as a product sheet.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_nbrLigneTotImpr > 0) 
                {
                    string _msgInfo = "Vous avez des transferts encours, voulez vous les imprimer ?";
                    MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Impression transfert", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_vraiFalsIfo == MessageBoxResult.Yes)
                    {
                        System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();
                        if (printDlg.ShowDialog() == true)
                        {
                            // The document is built after the print dialog is accepted, so a
                            // cancelled dialog leaves the transfers unprinted and unflagged.
                            FlowDocument grpDoc = TransfImpression();
                            grpDoc.Name = "ImprTransert";
                            IDocumentPaginatorSource source = grpDoc;
                            printDlg.PrintDocument(source.DocumentPaginator, "Impression Transfert");
                            ManipProduit('V');
                            // Zeroed after marking so the next click prints the product sheet
                            // until a reload counts new transfers.
                            _nbrLigneTotImpr = 0;
                        }
                    }
                }
                else 
                {
                    string _msgInfo = "Voulez vous imprimer le visuel de ce produit ?";
                    MessageBoxResult _vraiFalsIfo = MessageBox.Show(_msgInfo, "Facture+ : Impression visual", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_vraiFalsIfo == MessageBoxResult.Yes)
                    {
                        System.Windows.Controls.PrintDialog printDlg = new System.Windows.Controls.PrintDialog();
                        if (printDlg.ShowDialog() == true)
                        {
                            // Controls are hidden only while the window is printed and are shown
                            // again right after.
                            cacheImprime();
                            printDlg.PrintVisual(this, "Impression produit N°: " + tbNumeroArticle.Text);
                            apresImprime();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Brings the hidden controls back when printing fails midway.
                apresImprime();
                
            }
        }

        private void btListSortie_Click(object sender, RoutedEventArgs e)
        {
            LesListings _Llistings = new LesListings("s");
            _Llistings.Show();
        }

        private void btListEntre_Click(object sender, RoutedEventArgs e)
        {
            LesListings _Llistings = new LesListings("a");
            _Llistings.Show();
        }

        private void btEntree_Click(object sender, RoutedEventArgs e)
        {
            // Opens the entry screen with the same credit and user, then closes this window.
            Arrivage _LeArrivage = new Arrivage(_larechage, _Lutilisateur);
            _LeArrivage.Show();
            Close();
        }

        private void btBonCmd_Click(object sender, RoutedEventArgs e)
        {
            // The order screen receives only the licence name.
            BonCommande _LeBonCMD = new BonCommande(_NomLicence);
            _LeBonCMD.Show();
        }

        private void btSortie_Click(object sender, RoutedEventArgs e)
        {
            // Opens the exit screen with credit, user and licence, then closes this window.
            SortieStock _laSortie = new SortieStock(_larechage, _Lutilisateur, _NomLicence);
            _laSortie.Show();
            Close();
        }

        private void btFournisseur_Click(object sender, RoutedEventArgs e)
        {
            // Supplier and client screens open alongside this window instead of replacing it.
            Fournisseur _leFournisseur = new Fournisseur(_larechage, _Lutilisateur, _NomLicence);
            _leFournisseur.Show();
        }

        private void btClient_Click(object sender, RoutedEventArgs e)
        {
            Acquereur _leClient = new Acquereur(_larechage, _Lutilisateur, _NomLicence);
            _leClient.Show();
        }

        private void btMouvement_Click(object sender, RoutedEventArgs e)
        {
            // An information message comes first, then a listing opens with a code that alternates
            // between "m" and "z" on each click.
            System.Windows.MessageBox.Show("Les graphiques des mouvements du stock sont fonctionnels du module de reporting que vous pouvez commander sur mesure chez Quatetor…\nSinon, vous avez la rotation produit, un indicatif puissant qui vous renseigne sur la fréquence de mouvement du produit et l’alerte appro pour ne pas tomber en rupture", "Facture+ : Mouvement de stock", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            
            LesListings _Llistings = new LesListings(_mz);
            _Llistings.Show();
            _mz = _mz == "m" ? "z" : "m";
        }

        private void tbShow_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows whether lot management is on; when it is off, the lot quantity and depot stock
            // values stay in their boxes but are drawn transparent.
            if (ckbGestionLot.IsChecked.Value)
            {
                ckbGestionLot.Content = "Activée";
                tbQtActuelle.Foreground = System.Windows.Media.Brushes.Black;
                tbStockDepot1.Foreground = System.Windows.Media.Brushes.Black;
                tbStockDepot2.Foreground = System.Windows.Media.Brushes.Black;
                tbStockDepot3.Foreground = System.Windows.Media.Brushes.Black;
                tbStockDepot4.Foreground = System.Windows.Media.Brushes.Black;
            }
            else
            {
                ckbGestionLot.Content = "Désactivée";
                tbQtActuelle.Foreground = System.Windows.Media.Brushes.Transparent;
                tbStockDepot1.Foreground = System.Windows.Media.Brushes.Transparent;
                tbStockDepot2.Foreground = System.Windows.Media.Brushes.Transparent;
                tbStockDepot3.Foreground = System.Windows.Media.Brushes.Transparent;
                tbStockDepot4.Foreground = System.Windows.Media.Brushes.Transparent;
            }
        }
    }
}
