/*
 * Shows one of ten listings read from the application's database over OLE DB, chosen by a short
 * code passed to the constructor, and lets the user open, export or print it. ChargerLesListings
 * turns the code into a number kept in _codeDet, runs the matching query into the shared DataSet
 * and reads the company parameters. It then either binds the rows to the data grid or, for the two
 * stock-movement families, builds a striped grid of text blocks with a totals row. The constructor
 * must call it before LieParam, because LieParam displays the company name and logo that the load
 * reads. Later handlers reuse _codeDet and mesListing: a double-click opens a detail window for
 * codes 1 to 4, Change reloads the other movement family named in _xchange, export hands over the
 * table, and print builds a grouped stock document for products or prints the window itself.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Windows.Input;
using System.Collections.Generic;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour LesListings.xaml
    /// </summary>
    public partial class LesListings : Window
    {
        /// <summary>
        /// Single connection reused by every load. ChargerLesListings opens it, runs all its fills
        /// and closes it again, on failure as well.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// One adapter serves all queries. Its SelectCommand is replaced before each Fill, so each
        /// assignment must come right before its Fill.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds the tables named tb_Geslo, tb_LesListing and tb_Param. Clear() at the start of
        /// each load empties their rows but keeps their columns, which is why Change_Click strips
        /// the listing's columns before a reload.
        /// </summary>
        DataSet dsLesListing = new DataSet();
        /// <summary>
        /// After a load this points at the dataset's tb_LesListing table. The grid, the movement
        /// panel, export and both print methods all read from it.
        /// </summary>
        DataTable mesListing = new DataTable();
        /// <summary>
        /// Parameter rows from tb_Param. Only the last row's logo, name and address end up in the
        /// fields below.
        /// </summary>
        DataTable mesParam = new DataTable();

        /// <summary>
        /// Detail windows. Each is created only when its listing code (1 to 4) is loaded, and
        /// recreated by the double-click handler when reusing it throws. For the other codes they
        /// stay null, and no code path touches them.
        /// </summary>
        SortieStock _detSortie;
        Arrivage _detArrivage;
        BonCommande _detBonCmd;
        Consigne _detConsigne;

        /// <summary>
        /// Export helper that receives the current listing table.
        /// </summary>
        Import_Export _Export = new Import_Export();
        DataTable tbL_change = new DataTable();

        /// <summary>
        /// Row panel being built for the movement grid. It is reused in turn for the header, each
        /// data row and the totals row.
        /// </summary>
        StackPanel _item;
        /// <summary>
        /// Listing number from 1 to 10, worked out from the code string. It selects the query on
        /// load, the detail window on double-click and the print layout.
        /// </summary>
        int _codeDet;
        /// <summary>
        /// Points at the database file bdfbz in the application's base directory, so the file is
        /// found next to the executable whatever the working directory is.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz" + "; Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER;";
        public string codeListe = "l";
        /// <summary>
        /// First column of the movement grid that is displayed. Nothing here assigns it, so it
        /// keeps zero and every column is shown. Column zero is treated as the row label and is not
        /// summed.
        /// </summary>
        int colx;
        /// <summary>
        /// Column count of the current movement listing, shared by the header, row and total loops.
        /// </summary>
        int j;
        /// <summary>
        /// Movement family marker. The load sets it to "m" or "z" for listings 9 and 10 and uses it
        /// to choose how long cells are cut. It then flips it so that it names the other family for
        /// Change_Click. For all other listings it keeps its starting value.
        /// </summary>
        string _xchange = "mz"; 
        /// <summary>
        /// Defaults used until a parameter row is read. _cheminLogo may then be replaced by a path
        /// from tb_Param.
        /// </summary>
        string _cheminLogo = @"Resources\logoToReplace.png", _nom = "", _adress = "";
        /// <summary>
        /// True when at least one article has lot management switched on. It chooses both the
        /// product query with lots and the lot print layout.
        /// </summary>
        bool _isGesLo;
        public LesListings(string _codeListe)
        {
            // Named controls such as lbTitre, dgListing and imgLogo exist only after this call, so
            // it has to come first.
            InitializeComponent();

            // The label receives a DateTime at midnight and shows it through its default text
            // form.
            lbDateJour.Content = DateTime.Today;
            // Loading comes before LieParam because it fills _nom and _cheminLogo from tb_Param.
            // In the other order the defaults would be displayed.
            ChargerLesListings(_codeListe);
            LieParam();
        }

        #region Programmes de validation de saisie
        /// <summary>
        /// is numeric
        /// </summary>
        /// <param name="leString"></param>
        /// <returns></returns>
        public bool IsNumeric(string leString)
        {
            // Succeeds only for text that int.Parse accepts as a 32-bit integer under the current
            // culture. " 12 " and "-3" return true. "1.5", "", null and "99999999999" (too large)
            // return false, because each makes int.Parse throw and the catch turns that into
            // false.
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
        #endregion

        /// <summary>
        /// charger les paramètres
        /// </summary>
        public void LieParam()
        {
            // Shows the company name and loads the logo from _cheminLogo. If building the image
            // throws, the default image is loaded instead and the user is asked to give the new
            // location in the parameters.
            try
            {
                    // The company name shows in upper case.
                    lbNomSociete.Content = _nom.ToUpper();
                    // RelativeOrAbsolute accepts both a relative path like the default and an
                    // absolute path stored in the parameters.
                    imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(_cheminLogo, UriKind.RelativeOrAbsolute));

            }
            catch (Exception)
            {
                // Falls back to the same default path the field starts with.
                imgLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// charger code
        /// </summary>
        /// <param name="_codeListe"></param>
        public void ChargerLesListings(string _codeListe)
        {
            // Loads one listing from the code. It opens the connection, checks lot management,
            // picks a query and titles, fills tb_LesListing and tb_Param, closes the connection,
            // then displays the result. Any exception in any step lands in the final catch,
            // including a cell that isn't a whole number in a movement listing. That catch closes
            // the connection and shows a connection error, leaving the display as far as it got.
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Empties the rows of all dataset tables so the fills below don't add to rows from
                // an earlier load. The columns remain.
                dsLesListing.Clear();
                //check geslo
                MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Article where GestionLot= True", Conn);
                MyAdapter.Fill(dsLesListing, "tb_Geslo");
                _isGesLo = dsLesListing.Tables["tb_Geslo"].Rows.Count > 0;


                //requette
                string _requetSql = "";
                // Parameter query, run after the listing query. Its last row supplies the logo,
                // name and address.
                string _reqParam = "select * from tb_Param; ";
                // Maps the code to a number: "s" 1, "a" 2, "b" 3, "o" 4, "c" 5, "p" 6, "q" 7, "f"
                // 8, "m" or "ms" 9, and anything else 10. For example "z" gives 10. So does an
                // unknown code such as "x", which then loads the R_MouvementS2 query, because only
                // "z" picks R_Mouvement2.
                _codeDet = _codeListe == "s" ? 1 : _codeListe == "a" ? 2 : _codeListe == "b" ? 3 : _codeListe == "o" ? 4 : _codeListe == "c" ? 5 : _codeListe == "p" ? 6 : _codeListe == "q" ? 7 : _codeListe == "f" ? 8 : _codeListe == "m" || _codeListe == "ms" ? 9 : 10;

                // Each case appends to Title and lbTitre and sets the query. Some cases also
                // create the detail window or enable print buttons. The queries for codes 1 to 8
                // alias their key column as Numéro, the name the double-click handler reads.
                switch (_codeDet)
                {
                    case 1:
                        // Created up front so that a double-click can reuse the same window.
                        _detSortie = new SortieStock();
                        Title += " Sortie de stock";
                        lbTitre.Content += " sorties de stocks";
                        // Dates come back already formatted as dd/MM/yyyy text, so the grid shows
                        // and sorts them as strings. Rows with NumControle 2 are left out.
                        _requetSql = "select NumeroSortie as Numéro, Acquereur as Acquéreur, format(DateSortie, 'dd/MM/yyyy') as [Date de sortie], format(DateLivraison, 'dd/MM/yyyy') as [Date de livraison], RefBonCmd as [Référence Bon Cmd], ChargerLogistique as [Chargé logistique], Observation from tb_SortieStock where NumControle <> 2;";
                        break;

                    case 2:
                        _detArrivage = new Arrivage();
                        Title += " Arrivage de stock";
                        lbTitre.Content += " arrivages de stocks";
                        // Arrivals are listed without any filter.
                        _requetSql = "select NumeroReference as Numéro, Fournisseur, format(DateArrivage, 'dd/MM/yyyy') as [Date d'arrivage], ValeurArrivage as [Valeur arrivage], ChargerTransit as [Chargé transit], ChargerLogistique as [Chargé logistique], Observation from tb_Arrivage;";

                        break;

                    case 3:
                        _detBonCmd = new BonCommande();
                        Title += " Bon de commande";
                        lbTitre.Content += " bon de commandes";
                        // Purchase orders with NumControle 1 are left out, as in the consigne
                        // query.
                        _requetSql = "select NumeroBonCmd as Numéro, Fournisseur as Fournisseur, format(DateBonCmd, 'dd/MM/yyyy') as [Date du bon Cmd], AdresseLivraison as [Adresse de livraison], format(DateLivraison, 'dd/MM/yyyy') as [Date livraison], Ordonnateur, Emisseur, ModeReglement as [Mode réglement], format(DateReglement, 'dd/MM/yyyy') as [Date réglement], Observation from tb_BonCommande where NumControle <> 1;";

                        break;
                    case 4:
                        _detConsigne = new Consigne();
                        Title += " Consignes";
                        lbTitre.Content += " consignes";
                        // distinct collapses rows whose selected fields are all equal, so
                        // identical consigne lines show once.
                        _requetSql = "select distinct NumeroConsigne as Numéro, Client, format(DateConsigne, 'dd/MM/yyyy') as [Date consigne], ResponsableConsigne as [Responsable consigne], Observation from tb_Consigne where NumControle <> 1;";

                        break;

                    case 5: //Client
                        Title += " Client";
                        lbTitre.Content += " clients";
                        // The row whose number is '--' is excluded, as in the article, acquéreur
                        // and fournisseur queries.
                        _requetSql = "select NumeroClient as Numéro, NomClient as Nom, PrenomClient as Prénom, RaisonSocialeClient as [Raison sociale], StatutClient as Statut, SexeClient as Genre, VilleClient as Ville, PaysClient as Pays, BPClient as BP, AdresseLocalClient as [Adresse sociale], AdresseFacturationClient as [Adresse de facturation], AdresseLivraisonClient as [Adresse de livraison], Tel1Client as [Téléphone principale], Tel2Client as [Téléphone secondaire], FaxClient as Fax, PortableClient as [Téléphone portable], EmailClient as Email, WebClient as [Site web], NumeroMarketing as [Code marketing], ResponsableComD as [Responsable de Cmd], Commercial, Observation, format(DateCreationClient, 'dd/MM/yyyy') as [Date création du client] from tb_Client where NumeroClient <> '--';";

                        break;
                    case 6: //Article
                        Title += " Produit";
                        lbTitre.Content += " produits";
                        // With lot management, the left join gives one row per lot, and an article
                        // without any lot still appears once with empty lot columns. Without it
                        // there is one row per article. The print methods read the aliases
                        // Gestionnaire, Nom, Description and Stock disponible, and for lots also
                        // Date peremption, Quantité actuelle, Numéro du lot and Référence.
                        // Renaming any of them breaks printing.
                        if (_isGesLo)
                        {
                            _requetSql = "select ar.NumeroArticle as Numéro, ar.NomArticle as Nom, ar.DescriptionArticle as Description, ar.TypeArticle as Type, ar.GestionLot as [Gestion lot], ar.PrixAchatUnitaire as [Prix d'achat], ar.PrixRevientUnitaire as [Prix de revient], ar.PrixVenteUnitaire as [Prix de vente], ar.StockArticle as [Stock disponible], ar.StockSecurite as [Stock de sécurité], ar.SeuilAlerteSotck as [Seuil d'alerte stock], ar.PolitiqueAppro as [Politique d'approvisionnement], format(ar.DateApproPolitique, 'dd/MM/yyyy') as [Date d'appro], ar.QuantitePolitique as [Quantité d'appro], ar.PolitiqueSortie as [Politique de sortie], ar.DepotPrincipal as [Dépôt principal], ar.Gestionnaire, ar.StatutArticle as Statut, ar.Rotation, ar.Observation, format(ar.DateCreation, 'dd/MM/yyyy') as [Date création du produit], lo.NumeroLot as [Numéro du lot], lo.NumeroReference as [Référence], format(lo.DateArrivage, 'dd/MM/yyyy') as [Date d'arrivage], format(lo.DateFabrication, 'dd/MM/yyyy') as [Date fabrication], format(lo.DatePeremption, 'dd/MM/yyyy') as [Date peremption], lo.QtReelle as [Quantité réelle], lo.QtTheorique as [Quantité théorique], lo.QtActuelle as [Quantité actuelle], lo.StatutLot as [Statut du lot], lo.StockDepot1 as [Stock dépôt 1], lo.StockDepot2 as [Stock dépôt 2], lo.StockDepot3 as [Stock dépôt 3], lo.StockDepot4 as [Stock dépôt 4] from tb_Article as ar left join R_lotArticle as lo on ar.NumeroArticle = lo.NumeroArticle where ar.NumeroArticle <> '--' order by ar.NumControle;";
                        }
                        else
                        {
                            _requetSql = "select ar.NumeroArticle as Numéro, ar.NomArticle as Nom, ar.DescriptionArticle as Description, ar.TypeArticle as Type, ar.GestionLot as [Gestion lot], ar.PrixAchatUnitaire as [Prix d'achat], ar.PrixRevientUnitaire as [Prix de revient], ar.PrixVenteUnitaire as [Prix de vente], ar.StockArticle as [Stock disponible], ar.StockSecurite as [Stock de sécurité], ar.SeuilAlerteSotck as [Seuil d'alerte stock], ar.PolitiqueAppro as [Politique d'approvisionnement], format(ar.DateApproPolitique, 'dd/MM/yyyy') as [Date d'appro], ar.QuantitePolitique as [Quantité d'appro], ar.PolitiqueSortie as [Politique de sortie], ar.DepotPrincipal as [Dépôt principal], ar.Gestionnaire, ar.StatutArticle as Statut, ar.Rotation, ar.Observation, format(ar.DateCreation, 'dd/MM/yyyy') as [Date création du produit] from tb_Article as ar where ar.NumeroArticle <> '--' order by ar.NumControle;";
                        }

                        // Only the product listing enables grouping. The inventory print is also
                        // enabled for the movement listings below.
                        btInventaire.IsEnabled = true;
                        btGrouper.IsEnabled = true;
                        break;

                    case 7: //Acquéreur
                        Title += " Acquéreur";
                        lbTitre.Content += " acquéreurs";
                        _requetSql = "select NumeroAcquereur as Numéro, NomAcquereur as Nom, PrenomAcquereur as Prénom, SexeAcquereur as Genre, RaisonSocialeAcquereur as [Raison social], StatutAcquereur as Statut, BPAcquereur as BP, VilleAcquereur as Ville, PaysAcquereur as Pays, AdresseAcquereur as [Adresse sociale], AdresseLAcquereur as [Adresse de livraison], Tel1Acquereur as [Téléphone principale], Tel2Acquereur as [Téléphone secondaire], PortableAcquereur as [Téléphone portable], FaxAcquereur as Fax, EmailAcquereur as Email, WebAcquereur as [Site web], ResponsableCmdAcquereur as [Responsable de Cmd], Observation, format(DateCreationAcquereur, 'dd/MM/yyyy') as [Date création] from tb_Acquereur where NumeroAcquereur <> '--';";

                        break;

                    case 8: //Fournisseur
                        Title += " Fournisseur";
                        lbTitre.Content += " fournisseurs";
                        _requetSql = "select NumeroFournisseur as Numéro, NomFournisseur as Nom, PrenomFournisseur as Prénom, SexeFournisseur as Genre, RaisonSocialeFournisseur as [Raison social], StatutFournisseur as Statut, BPFournisseur as BP, VilleFournisseur as Ville, PaysFournisseur as Pays, AdresseFournisseur as [Adresse sociale], AdresseSCFournisseur as [Adresse service client], Tel1Fournisseur as [Téléphone principale], Tel2Fournisseur as [Téléphone secondaire], Portable1Fournisseur as [Téléphone portable], Fax1Fournisseur as Fax, Email1Fournisseur as Email, WebFournisseur as [Site web], CompteBanKFournisseur as [Compte bancaire], Observation, format(DateCreationFournisseur, 'dd/MM/yyyy') as [Date création du founisseur] from tb_Fournisseur where NumeroFournisseur <> '--';";

                        break;

                    case 9:
                        //charger les articles en stock et leurs mouvements
                        Title += " Mouvement de stock";

                        // Within family 9, "m" shows movements on invoicing and "ms" movements on
                        // stock exits.
                        if (_codeListe == "m")
                        {
                            lbTitre.Content += " mouvements de stock sur facturation";
                            // Saved queries are selected whole. The movement grid expects column
                            // zero to be a label and every later column to hold whole numbers or
                            // nothing.
                            _requetSql = "select * from R_Mouvement;";
                        }
                        else
                        {
                            lbTitre.Content += " mouvements sur sortie de stock";
                            _requetSql = "select * from R_MouvementS1;";
                        }
                        // Set before the rows are drawn, because the cell cutting rule reads it.
                        // It is flipped at the end of the movement display.
                        _xchange = "m";

                        btInventaire.IsEnabled = true;
                        break;

                    case 10:
                        //charger les articles en stock et leurs mouvements
                        Title += " Mouvement de stock";

                        // Within family 10, only "z" shows the invoicing movements. Any other code
                        // that fell through to 10 shows stock-exit movements.
                        if (_codeListe == "z")
                        {
                            lbTitre.Content += " mouvements de stock sur facturation";
                            _requetSql = "select * from R_Mouvement2;";
                        }
                        else
                        {
                            lbTitre.Content += " mouvements sur sortie de stock";
                            _requetSql = "select * from R_MouvementS2;";
                        }
                        _xchange = "z";

                        btInventaire.IsEnabled = true;
                        break;
                }



                // The first fill creates tb_LesListing from the query's columns. Later fills reuse
                // the table and only add missing columns to it, which is why Change_Click removes
                // the old ones first.
                MyAdapter.SelectCommand = new OleDbCommand(_requetSql, Conn);
                MyAdapter.Fill(dsLesListing, "tb_LesListing");
                mesListing = dsLesListing.Tables["tb_LesListing"];

                // Reuses the adapter for the parameter table once the listing is filled.
                MyAdapter.SelectCommand = new OleDbCommand(_reqParam, Conn);
                MyAdapter.Fill(dsLesListing, "tb_Param");
                mesParam = dsLesListing.Tables["tb_Param"];


                // Closed before the display work, which needs only the in-memory tables. The Close
                // in the catch does no harm when the connection is already closed.
                Conn.Close();
                //recurperer les parametres
                foreach (DataRow drP in mesParam.AsEnumerable())
                {
                    _cheminLogo = drP["LogoSociete"].ToString();
                    _nom = drP["NomSociete"].ToString();
                    _adress = drP["AdresseSociete"].ToString();
                }
                // Codes 1 to 8 are bound to the data grid as they are. Codes 9 and 10 build the
                // movement panel by hand so that long texts can be cut and a totals row added.
                if (_codeDet != 9 && _codeDet != 10)
                {
                    // The grid shows the table's columns through a DataView, under the aliases set
                    // in the query.
                    dgListing.ItemsSource = mesListing.AsDataView();
                }
                else
                {
                    // Clearing first lets a reload, such as the one from Change_Click, replace the
                    // panel instead of adding below it.
                    ltbMovement.Items.Clear();

                    _item = new StackPanel();
                    _item.Orientation = System.Windows.Controls.Orientation.Horizontal;

                    _item.Name = "_item" + 0;
                    j = mesListing.Columns.Count;
                    int i = 1;
                    string _text = "";

                    // Running sum per column index, sized to the column count so that index k
                    // matches column k. All sums start at zero.
                    int[] _jour = new int[j];
                    // Header row: one right-aligned block per column name, from colx to the last
                    // column.
                    for (int m = colx; m < j; m++)
                    {
                        TextBlock linea = new TextBlock();
                        linea.Name = "tb_" + 0 + m;
                        // Fixed widths of 100 keep header, rows and totals aligned, since each
                        // line is a separate horizontal panel.
                        linea.Width = 100;
                        linea.Height = 25;
                        linea.Padding = new Thickness(0, 4, 0, 0);
                        linea.TextAlignment = TextAlignment.Right;

                        _text = mesListing.Columns[m].ColumnName.ToString();
                        // An empty column name is shown as "0".
                        _text = _text != "" ? _text : "0";
                        // Column names longer than ten characters, except column zero, are cut
                        // before their first colon. For example "Entrees:Qte" shows as "Entrees".
                        // A longer name with no colon makes Remove throw, which ends the load in
                        // the catch.
                        _text = _text.Length > 10 && m != 0 ? _text.Remove(_text.IndexOf(":")) : _text;
                        linea.Text = _text;

                        _item.Children.Add(linea);
                    }
                    ltbMovement.Items.Add(_item);

                    // One row panel per data row. i starts at 1 because index 0 was used for the
                    // header names.
                    foreach (DataRow dr in mesListing.AsEnumerable())
                    {
                        int _toti = 0;

                        _item = new StackPanel();
                        _item.Children.Clear();

                        _item.Orientation = System.Windows.Controls.Orientation.Horizontal;
                        _item.Name = "_item" + i;
                        // Odd rows are transparent and even rows light blue, so the first data row
                        // is plain and the second is shaded.
                        _item.Background = i % 2 != 0 ? Brushes.Transparent : Brushes.LightBlue;
                        for (int k = colx; k < j; k++)
                        {
                            _text = dr[k].ToString() != "" ? dr[k].ToString() : "0";
                            // Values longer than ten characters are cut: at the first space for
                            // the "z" family, at the first colon otherwise; a value without that
                            // separator is kept whole. For example "ABCDEFGH
                            // IJ:KL" (14 characters) shows as "ABCDEFGH" under "z" and as
                            // "ABCDEFGH IJ" otherwise. Empty cells were turned into "0" on the
                            // line above, so they count as zero in the totals.
                            _text = _text.Length > 10 && _xchange != "z" && _text.Contains(":") ? _text.Remove(_text.IndexOf(":")) : _text.Length > 10 && _xchange == "z" && _text.Contains(" ") ? _text.Remove(_text.IndexOf(" ")) : _text;

                            TextBlock tb = new TextBlock();
                            tb.Name = "tb_" + i + k;
                            tb.Width = 100;
                            tb.Height = 20;
                            tb.Padding = new Thickness(0, 0, 5, 0);
                            tb.TextAlignment = TextAlignment.Right;

                            tb.Text = _text;

                            _item.Children.Add(tb);

                            // Column colx holds the row label and is not summed. Every other cell
                            // must parse as an int. Two rows with 4 and "0" in column 3 leave
                            // _jour[3] at 4, while a value like "2,5" makes int.Parse throw and
                            // sends the load to the catch.
                            if (k != colx)
                            {
                                _toti = _jour[k] + int.Parse(_text);
                                _jour[k] = _toti;
                            }
                        }
                        ltbMovement.Items.Add(_item);
                        i++;
                    }

                    //total
                    _item = new StackPanel();
                    // Totals row: a bold label in the first slot, then one sum per column.
                    _item.Children.Clear();
                    _item.Orientation = System.Windows.Controls.Orientation.Horizontal;
                    _item.Name = "_itemTotal";
                    _item.Background = Brushes.CadetBlue;

                    TextBlock tbt = new TextBlock();
                    tbt.Name = "tb_Tl" + 0;
                    tbt.Width = 100;
                    tbt.Height = 25;
                    tbt.Padding = new Thickness(0, 4, 5, 0);
                    tbt.TextAlignment = TextAlignment.Right;
                    tbt.FontWeight = FontWeights.Bold;
                    tbt.Foreground = Brushes.Snow;
                    tbt.Text = "Total :";
                    _item.Children.Add(tbt);
                    // Starts at 1 because slot zero holds the "Total :" label, which lines up with
                    // the data while colx is zero. For two rows with 4 and 3 in column 2, this
                    // block shows 7.
                    for (int y = 1; y < j; y++)
                    {
                        TextBlock tb = new TextBlock();
                        tb.Name = "tb_Tl" + y;
                        tb.Width = 100;
                        tb.Height = 25;
                        tb.Padding = new Thickness(0, 4, 5, 0);
                        tb.TextAlignment = TextAlignment.Right;
                        tb.FontWeight = FontWeights.Bold;
                        tb.Foreground = Brushes.Snow;
                        tb.Text = _jour[y].ToString();
                        _item.Children.Add(tb);
                    }
                    ltbMovement.Items.Add(_item);

                    ltbMovement.Visibility = Visibility.Visible;
                    // Flips the marker to the other family: after a 9 load it becomes "z", after a
                    // 10 load "m". Change_Click passes it back as the code, so "m" switches to
                    // R_Mouvement2 and that switches back to R_Mouvement. An "ms" load also
                    // switches to "z". Once switched, only the two invoicing queries alternate.
                    _xchange = _xchange == "mz" || _xchange == "m" ? "z" : "m";
                }
            }
            catch (Exception)
            {
                // Reached by any failure in the load, not only connection failures, so this
                // message can also appear for data problems.
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        #region Les evenements du clique sur les buttons
        /// <summary>
        /// enregistrer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// export excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            // Hands over the table from the last load, including one made by a Change switch.
            _Export.Exporter_Exl(mesListing);
        }


        /// <summary>
        /// double clic
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DgCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Opens the detail window for the selected row of listings 1 to 4. Other listings
            // ignore the double-click. With several rows selected, the last item in SelectedItems
            // supplies the Numéro. With none, an empty number is passed on.
            try
            {
                string _numDet = "";
                foreach (DataRowView dr in dgListing.SelectedItems)
                {
                    _numDet = dr["Numéro"].ToString();
                }


                switch (_codeDet)
                {
                    case 1:
                        // The same window is hidden, searched and shown again for each row. A
                        // window the user has closed can't be shown again and throws. The catch
                        // then replaces it, so the next double-click works.
                        _detSortie.Hide();
                        _detSortie.RechercheSortie(_numDet);
                        _detSortie.Show();
                        break;
                    case 2:
                        _detArrivage.Hide();
                        _detArrivage.RechercheArrivage(_numDet);
                        _detArrivage.Show();
                        break;
                    case 3:
                        _detBonCmd.Hide();
                        _detBonCmd.RechercheBonCmd(_numDet);
                        _detBonCmd.Show();
                        break;
                    case 4:
                        _detConsigne.Hide();
                        _detConsigne.RechercheConsigne(_numDet);
                        _detConsigne.Show();
                        break;
                }



            }
            catch (Exception)
            {
                // Creates a fresh detail window of the same kind. The row that failed isn't
                // opened, so the user has to double-click again.
                switch (_codeDet)
                {
                    case 1:
                        _detSortie = new SortieStock();
                        break;
                    case 2:
                        _detArrivage = new Arrivage();
                        break;
                    case 3:
                        _detBonCmd = new BonCommande();
                        break;
                    case 4:
                        _detConsigne = new Consigne();
                        break;
                }
            }
        }

        /// <summary>
        /// click change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Change_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int i = 1;
                // Removes every column, last to first, so the next fill builds tb_LesListing from
                // the other query's columns instead of merging them with these.
                for (i = mesListing.Columns.Count; i >= 1; i--)
                {
                    mesListing.Columns.RemoveAt(i - 1);
                }
                mesListing.AcceptChanges();
                // The titles are reset to the window's own, since the reload appends to them.
                Title = "Facture+ :"; lbTitre.Content = "Liste des";
                // Reloads with the family name left in _xchange by the previous load. After a
                // listing from 1 to 8 the marker still holds its start value "mz", which maps to
                // listing 10.
                ChargerLesListings(_xchange);
            }
            catch (Exception)
            {

            }
        }
        #endregion

        #region Les evenements d'impression
        /// <summary>
        /// impression du stock
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btInventaire_Click(object sender, RoutedEventArgs e) //impression
        {
            // Asks for confirmation, then for the printer. Product listings print a generated
            // stock document. The movement listings, the only other ones that enable this button,
            // print the window as shown.
            string _msg = "Voulez vous imprimer le stock?";
            MessageBoxResult _result = MessageBox.Show(_msg, "Facture+ : Impression stock", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_result == MessageBoxResult.Yes)
            {
                System.Windows.Controls.PrintDialog ordonnanceimpression = new System.Windows.Controls.PrintDialog();
                if (ordonnanceimpression.ShowDialog() == true)
                {
                    // The lot layout is used when any article has lot management, as decided at
                    // load.
                    if (_codeDet == 6)
                    {
                        FlowDocument flowDoc = _isGesLo ? StockGesLoImpression(_codeDet) : StockImpression(_codeDet);
                        flowDoc.Name = "stock";
                        // A FlowDocument supplies its own paginator, which splits the stock table
                        // across pages.
                        IDocumentPaginatorSource idpSource = flowDoc;
                        ordonnanceimpression.PrintDocument(idpSource.DocumentPaginator, "Impression stock");
                    }
                    else
                    {
                        // Prints the window's visual as it appears on screen.
                        ordonnanceimpression.PrintVisual(this, "Impression Facture+");
                    }
                }
            }
        }


        #region Inventaires
        /// <summary>
        /// impression stock seu
        /// </summary>
        /// <param name="_codeImp"></param>
        /// <returns></returns>
        private FlowDocument StockImpression(int _codeImp)
        {
            // Builds the stock document for listings without lots. It has a header with logo or
            // name, address, date and title, then column headings, then one line per article
            // sorted by Gestionnaire, with a subtotal after each group and a grand total. On any
            // exception it shows the message and returns the document built so far, which the
            // caller still prints.
            FlowDocument flow = new FlowDocument();
            try
            {
                #region données
                // Sorting by Gestionnaire puts each group's rows next to each other, and the
                // subtotal logic below depends on that. Field<string> requires the column to be
                // text.
                var _lignesStock = from _lst in mesListing.AsEnumerable()
                               orderby _lst.Field<string>("Gestionnaire")
                               select _lst;
                flow.Name = "flowDoc";
                flow.FontFamily = new System.Windows.Media.FontFamily("Arial");
                flow.FontSize = 12;
                // A column width this large keeps the content in a single column on the page
                // instead of the several columns a flow document lays out by default.
                flow.ColumnWidth = 840;
                flow.Background = Brushes.White;

                Table tableOrdonance = new Table();
                tableOrdonance.BorderThickness = new Thickness(1);
                tableOrdonance.Margin = new Thickness(52, 0, 58, 0);

                flow.Blocks.Add(tableOrdonance);
                // The outer table and the lines table both use 18 columns. Every row's cell spans
                // have to add up to this, here 3+2+1+7+2+3.
                int NB = 18;
                for (int i = 0; i < NB; i++)
                {
                    tableOrdonance.Columns.Add(new TableColumn());
                }
                TableRowGroup tableroup = new TableRowGroup();
                tableOrdonance.RowGroups.Add(tableroup);

                // Rows 0 to 3 receive the header, the headings, an empty spacer and the lines. Row
                // 4 stays empty.
                int NBrows = 5;
                for (int i = 0; i < NBrows; i++)
                {
                    tableroup.Rows.Add(new TableRow());
                }

                // Row one ==================
                TableCell RowOneCellOne = new TableCell();
                RowOneCellOne.ColumnSpan = 18;
                RowOneCellOne.Padding = new Thickness(0, 15, 0, 0);
                tableroup.Rows[0].Cells.Add(RowOneCellOne);

                //tableau dans la cellule
                Table tabCelOne = new Table();
                // Header table of two columns and three rows. Row 0 holds the company block and
                // the date block, row 1 the title, and row 2 an empty small cell.
                tabCelOne.CellSpacing = 0;
                tabCelOne.BorderThickness = new Thickness(1);

                for (int i = 0; i < 2; i++) //definir nb colonne
                {
                    tabCelOne.Columns.Add(new TableColumn());
                }
                TableRowGroup groupeTabCelOne = new TableRowGroup();
                tabCelOne.RowGroups.Add(groupeTabCelOne);

                for (int i = 0; i < 3; i++) //definir nb de rows
                {
                    groupeTabCelOne.Rows.Add(new TableRow());
                }
                RowOneCellOne.Blocks.Add(tabCelOne);


                TableCell cellOne = new TableCell();

                cellOne.FontSize = 15;
                TableCell cellOne2 = new TableCell();
                cellOne2.FontSize = 15;
                cellOne2.TextAlignment = TextAlignment.Right;
                groupeTabCelOne.Rows[0].Cells.Add(cellOne);
                groupeTabCelOne.Rows[0].Cells.Add(cellOne2);

                //sous tableau
                Table tabCelleOne1 = new Table();
                // Inner two-row table in the left header cell: logo or name on top, address below.
                for (int i = 0; i < 2; i++) //definir nb colonne
                {
                    tabCelleOne1.Columns.Add(new TableColumn());
                }
                TableRowGroup groupetableCelOne1 = new TableRowGroup();
                tabCelleOne1.RowGroups.Add(groupetableCelOne1);
                for (int i = 0; i < 2; i++) //definir nb de rows
                {
                    groupetableCelOne1.Rows.Add(new TableRow());
                }
                cellOne.Blocks.Add(tabCelleOne1);

                TableCell cellOne2pa = new TableCell();
                cellOne2pa.ColumnSpan = 2;
                cellOne2pa.FontWeight = FontWeights.Bold;
                cellOne2pa.TextAlignment = TextAlignment.Left;
                cellOne2pa.FontSize = 20;
                groupetableCelOne1.Rows[0].Cells.Add(cellOne2pa);

                // A new Image element is needed because an element can have only one parent, and
                // imgLogo already sits in the window. Both share the same source.
                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.Height = 90;
                img.Source = imgLogo.Source;

                // When the source's text begins with "pack", the company name is printed in place
                // of the picture. Any other source, such as a file path from the parameters, is
                // printed as the image.
                if (img.Source.ToString().Substring(0, 4) == "pack")
                {
                    Paragraph cellOne2pa1 = new Paragraph(new Run(_nom));
                    cellOne2pa1.TextAlignment = TextAlignment.Left;
                    cellOne2pa.Blocks.Add(cellOne2pa1);
                }
                else
                {
                    Paragraph cellOne2pa1 = new Paragraph();
                    cellOne2pa1.Inlines.Add(img);
                    cellOne2pa.Blocks.Add(cellOne2pa1);
                }

                TableCell cellOne2pb = new TableCell();
                cellOne2pb.ColumnSpan = 2;
                groupetableCelOne1.Rows[1].Cells.Add(cellOne2pb);
                Paragraph cellOne2pb1 = new Paragraph(new Run(_adress.ToUpper()));
                cellOne2pb.Blocks.Add(cellOne2pb1);



                Paragraph cellOne2p = new Paragraph(new Run(""));
                Paragraph cellOne2p1 = new Paragraph(new Run(""));
                // The date block shows today's date as dd/MM/yyyy under two empty lines, followed
                // by a separator and a small signature line.
                Paragraph cellOne2p2 = new Paragraph(new Run("Le " + DateTime.Today.ToString("dd/MM/yyyy")));
                Paragraph cellOne2p3 = new Paragraph(new Run("----------------"));
                Paragraph cellOne2p4 = new Paragraph(new Run("Par Facture+ 1.3"));
                cellOne2p4.Foreground = Brushes.LightBlue;
                cellOne2p4.FontSize = 11;
                cellOne2.Blocks.Add(cellOne2p);
                cellOne2.Blocks.Add(cellOne2p1);
                cellOne2.Blocks.Add(cellOne2p2);
                cellOne2.Blocks.Add(cellOne2p3);
                cellOne2.Blocks.Add(cellOne2p4);


                TableCell cellOne2pc = new TableCell();
                cellOne2pc.ColumnSpan = 2;
                cellOne2pc.FontWeight = FontWeights.Bold;
                cellOne2pc.FontSize = 14;
                cellOne2pc.TextAlignment = TextAlignment.Center;
                groupeTabCelOne.Rows[1].Cells.Add(cellOne2pc);

                // The print handler calls this method only with 6, so the first title is the one
                // printed.
                string _titre = _codeImp == 6 ? "STOCK THEORIQUE" : "AUTRE IMPRESSION";
                Paragraph cellOne2pc1 = new Paragraph(new Run(_titre));
                cellOne2pc1.FontSize = 25;

                // Uses DateTime.Now, so the time is shown as well, unlike the date block.
                Paragraph cellOne2pc2 = new Paragraph(new Run("Du " + DateTime.Now));

                cellOne2pc.Blocks.Add(cellOne2pc1);
                cellOne2pc.Blocks.Add(cellOne2pc2);


                TableCell cellOne4 = new TableCell();
                cellOne4.TextAlignment = TextAlignment.Right;
                cellOne4.FontSize = 10;
                groupeTabCelOne.Rows[2].Cells.Add(cellOne4);

                Paragraph prag9 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag9.TextAlignment = TextAlignment.Center;
                prag9.FontWeight = FontWeights.Bold;
                prag9.Foreground = Brushes.LightBlue;
                RowOneCellOne.Blocks.Add(prag9);
                #endregion

                #region Row2

                // 1 cell One
                TableCell cellRow3 = new TableCell();
                // Heading cells span 3, 2, 1, 7, 2 and 3 columns, the same spans as the data cells
                // below. Only the first, fourth and fifth get text: N°, Produit and Quantité.
                cellRow3.ColumnSpan = 3;

                // 2 cell Row
                TableCell cellRow3d = new TableCell();
                cellRow3d.ColumnSpan = 2;

                // cell 3 Row
                TableCell cellRow3c = new TableCell();

                // cell 4Row
                TableCell cellRow4 = new TableCell();
                cellRow4.ColumnSpan = 7;

                // cell 5 Row
                TableCell cellRow5 = new TableCell();
                cellRow5.ColumnSpan = 2;

                // cell 6Row
                TableCell cellRow6 = new TableCell();
                cellRow6.ColumnSpan = 3;

                tableroup.Rows[1].FontSize = 15;
                tableroup.Rows[1].FontWeight = FontWeights.DemiBold;
                tableroup.Rows[1].Background = Brushes.CadetBlue;
                tableroup.Rows[1].Foreground = Brushes.Snow;
                tableroup.Rows[1].Cells.Add(cellRow3);
                tableroup.Rows[1].Cells.Add(cellRow3d);
                tableroup.Rows[1].Cells.Add(cellRow3c);
                tableroup.Rows[1].Cells.Add(cellRow4);
                tableroup.Rows[1].Cells.Add(cellRow5);
                tableroup.Rows[1].Cells.Add(cellRow6);

                Paragraph kisah1 = new Paragraph(new Run(" N°"));

                Paragraph kisah4 = new Paragraph(new Run("Produit"));
                kisah4.TextAlignment = TextAlignment.Left;

                Paragraph kisah6 = new Paragraph(new Run("Quantité"));
                kisah6.TextAlignment = TextAlignment.Right;

                Paragraph kisah7 = new Paragraph(new Run("Ordonnateur"));
                kisah7.TextAlignment = TextAlignment.Right;

                cellRow3.Blocks.Add(kisah1);

                cellRow4.Blocks.Add(kisah4);
                cellRow5.Blocks.Add(kisah6);

                #endregion
                //_Row3
                #region Row3

                //rowsill
                TableCell RowFourcelltwo = new TableCell();
                // Row 2 gets an empty cell spanning all columns, used as spacing.
                RowFourcelltwo.ColumnSpan = 18;
                tableroup.Rows[2].Cells.Add(RowFourcelltwo);
                Paragraph prag6 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag6.TextAlignment = TextAlignment.Center;
                prag6.FontWeight = FontWeights.Bold;
                prag6.Foreground = Brushes.LightBlue;

                Paragraph prag7 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag7.TextAlignment = TextAlignment.Center;
                prag7.FontWeight = FontWeights.Bold;
                prag7.Foreground = Brushes.LightBlue;
                #endregion
                //_Row3b
                #region Row3b

                Table tableau = new Table();
                // Lines table placed inside row 3 of the outer table. Its rows are indexed by _i,
                // which counts every row added, subtotals included.
                tableau.Background = Brushes.White;
                for (int i = 0; i < NB; i++)
                {
                    tableau.Columns.Add(new TableColumn());
                }
                TableRowGroup tableTbtete = new TableRowGroup();
                tableau.RowGroups.Add(tableTbtete);
                // _i is the index of the next row in tableTbtete, _num the article line number,
                // _total the current group's sum and _totalGeneral the grand total.
                int _i = 0;
                int _num = 0; double _totalGeneral = 0, _total = 0;
                string _grupPro = "", _xgroupPro = "";
                bool _issousTotal = false;
                foreach (DataRow dr_art in _lignesStock)
                {
                    _grupPro = dr_art["Gestionnaire"].ToString();
                    // On the first line the previous group is set to the current one, so no
                    // subtotal comes before the first group.
                    _xgroupPro = _i == 0 ? _grupPro : _xgroupPro;
                    // A group change closes the previous group with its subtotal and resets the
                    // running sum. For quantities A: 2 and 3, then B: 5, the lines read A, A,
                    // "Sous total (A) : 5", B. After the loop come "Sous total (B) : 5" and "TOTAL
                    // GENERAL : 10".
                    if (_grupPro != _xgroupPro)
                    {
                        tableTbtete.Rows.Add(new TableRow());
                        TableCell RowFite2 = new TableCell();
                        // The subtotal cell spans 15 of the 18 columns and is right-aligned.
                        RowFite2.ColumnSpan = 15;
                        RowFite2.TextAlignment = TextAlignment.Right;
                        tableTbtete.Rows[_i].Cells.Add(RowFite2);
                        tableTbtete.Rows[_i].Background = Brushes.LightBlue;

                        Paragraph prag8 = new Paragraph(new Run("Sous total (" + _xgroupPro + ") : " + _total));
                        prag8.Foreground = Brushes.Black;

                        RowFite2.Blocks.Add(prag8);


                        _xgroupPro = _grupPro;
                        _total = 0;
                        _issousTotal = true;
                        _i++;
                    }
                    tableTbtete.Rows.Add(new TableRow());
                    //cellule
                    // 1 cell One
                    TableCell cellow19 = new TableCell();
                    cellow19.ColumnSpan = 3;

                    // 2 cell Row
                    TableCell cellow20 = new TableCell();
                    cellow20.ColumnSpan = 2;

                    // cell 3 _Row
                    TableCell cellow21 = new TableCell();
                    cellow21.ColumnSpan = 1;

                    // cell 1_Row
                    TableCell celltow22 = new TableCell();
                    celltow22.ColumnSpan = 7;


                    // cell 4 _Row
                    TableCell cellow23 = new TableCell();
                    cellow23.ColumnSpan = 2;

                    // cel 5_row
                    TableCell cellow24 = new TableCell();
                    cellow24.ColumnSpan = 3;

                    cellow19.Padding = new Thickness(0, 3, 0, 3);
                    cellow20.Padding = new Thickness(0, 3, 0, 3);
                    cellow21.Padding = new Thickness(0, 3, 0, 3);
                    celltow22.Padding = new Thickness(0, 3, 0, 3);
                    cellow23.Padding = new Thickness(0, 3, 0, 3);
                    cellow24.Padding = new Thickness(0, 3, 0, 3);

                    tableTbtete.Rows[_i].Cells.Add(cellow19);
                    tableTbtete.Rows[_i].Cells.Add(cellow20);
                    tableTbtete.Rows[_i].Cells.Add(cellow21);
                    tableTbtete.Rows[_i].Cells.Add(celltow22);
                    tableTbtete.Rows[_i].Cells.Add(cellow23);
                    tableTbtete.Rows[_i].Cells.Add(cellow24);

                    string _c = "", _num1 = "", _art = "", _art1 = "", _qte = "", _ordon = "";
                    // _num is tested before it is incremented, so lines numbered 1, 3, 5 and so on
                    // get the mint background.
                    if (_num % 2 == 0)
                    {
                        tableTbtete.Rows[_i].Background = Brushes.MintCream;
                    }

                    _i++;
                    _num++;
                    _num1 = _num.ToString();
                    // Product text is the name and the description joined by a space. The quantity
                    // is the available stock.
                    _art = dr_art["Nom"].ToString() + " " + dr_art["Description"].ToString();
                    _qte = dr_art["Stock disponible"].ToString();

                    Paragraph kisabese = new Paragraph(new Run(" " + _num1));
                    // The second, third and last cells carry empty strings, so only number,
                    // product and quantity are visible.
                    Paragraph kisabese1 = new Paragraph(new Run(_c));
                    Paragraph kisabese2 = new Paragraph(new Run(_art1));
                    Paragraph kisabese3 = new Paragraph(new Run(_art));
                    kisabese3.TextAlignment = TextAlignment.Left;
                    Paragraph kisabese5 = new Paragraph(new Run(_qte));
                    kisabese5.TextAlignment = TextAlignment.Right;
                    Paragraph kisabese6 = new Paragraph(new Run(_ordon + " "));

                    cellow19.Blocks.Add(kisabese);
                    cellow20.Blocks.Add(kisabese1);
                    cellow21.Blocks.Add(kisabese2);
                    celltow22.Blocks.Add(kisabese3);
                    cellow23.Blocks.Add(kisabese5);
                    cellow24.Blocks.Add(kisabese6);

                    // Quantities, fractional ones included, are summed into both the group and the
                    // overall total.
                    _totalGeneral += double.Parse(_qte);
                    // double.Parse reads the text in the current culture. An empty stock value
                    // throws, and the document ends at this point through the catch.
                    _total += double.Parse(_qte);
                }
                // The last group's subtotal is written only when at least one group change
                // happened. A listing with a single Gestionnaire therefore shows just the grand
                // total.
                if (_issousTotal)
                {
                    tableTbtete.Rows.Add(new TableRow());
                    TableCell RowFite2 = new TableCell();
                    RowFite2.ColumnSpan = 15;
                    RowFite2.TextAlignment = TextAlignment.Right;
                    tableTbtete.Rows[_i].Cells.Add(RowFite2);
                    tableTbtete.Rows[_i].Background = Brushes.LightBlue;
                    Paragraph prag8 = new Paragraph(new Run("Sous total (" + _xgroupPro + ") : " + _total));
                    prag8.Foreground = Brushes.Black;

                    RowFite2.Blocks.Add(prag8);


                    _xgroupPro = _grupPro;
                    _total = 0;

                    _i++;
                }
                // Final row, in the darker colour, holds a separator and the grand total of all
                // quantities.
                tableTbtete.Rows.Add(new TableRow());
                TableCell RowFite22 = new TableCell();
                RowFite22.ColumnSpan = 15;
                RowFite22.TextAlignment = TextAlignment.Right;
                tableTbtete.Rows[_i].Cells.Add(RowFite22);
                Paragraph kisabesab = new Paragraph(new Run("---------------------------------------------------------------------"));
                kisabesab.Foreground = Brushes.LightBlue;
                tableTbtete.Rows[_i].Background = Brushes.CadetBlue;
                tableTbtete.Rows[_i].Foreground = Brushes.Snow;
                //tableau à gauche
                Paragraph kisabsab = new Paragraph(new Run("TOTAL GENERAL : " + _totalGeneral));
                //fin tableau à gauche
                Paragraph ksb1 = new Paragraph(new Run("---------------------------------------------------------------------"));
                ksb1.Foreground = Brushes.LightBlue;
                RowFite22.Blocks.Add(kisabesab);
                RowFite22.Blocks.Add(kisabsab);

                #region Footer
                // Row 3 of the outer table receives the lines table followed by a separator line.
                TableCell cellow17lp = new TableCell();
                cellow17lp.ColumnSpan = 18;
                tableroup.Rows[3].Cells.Add(cellow17lp);
                cellow17lp.Blocks.Add(tableau);
                cellow17lp.Blocks.Add(prag7);
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Shows the exception text. The partly built flow is still returned and printed.
                MessageBox.Show(ex.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return flow;
        }


        /// <summary>
        /// impression stock geslo
        /// </summary>
        /// <param name="_codeImp"></param>
        /// <returns></returns>
        private FlowDocument StockGesLoImpression(int _codeImp)
        {
            // Same layout and grouping as StockImpression, but with one line per lot. The columns
            // are N° (1), Produit (7), Quantité (2), Date Per. (3) and Référence (5), which add up
            // to 18, and subtotals span 10 columns. The quantity is the lot's current quantity,
            // and the last column joins lot number and reference.
            FlowDocument flow = new FlowDocument();
            try
            {
                #region données
                var _lignesStock = from _lst in mesListing.AsEnumerable()
                               orderby _lst.Field<string>("Gestionnaire")
                               select _lst;
                flow.Name = "flowDoc";
                flow.FontFamily = new System.Windows.Media.FontFamily("Arial");
                flow.FontSize = 12;
                flow.ColumnWidth = 840;
                flow.Background = Brushes.White;

                Table tableOrdonance = new Table();
                tableOrdonance.BorderThickness = new Thickness(1);
                tableOrdonance.Margin = new Thickness(52, 0, 58, 0);

                flow.Blocks.Add(tableOrdonance);
                int NB = 18;
                for (int i = 0; i < NB; i++)
                {
                    tableOrdonance.Columns.Add(new TableColumn());
                }
                TableRowGroup tableroup = new TableRowGroup();
                tableOrdonance.RowGroups.Add(tableroup);

                int NBrows = 5;
                for (int i = 0; i < NBrows; i++)
                {
                    tableroup.Rows.Add(new TableRow());
                }

                // Row one ==================
                TableCell RowOneCellOne = new TableCell();
                RowOneCellOne.ColumnSpan = 18;
                RowOneCellOne.Padding = new Thickness(0, 15, 0, 0);
                tableroup.Rows[0].Cells.Add(RowOneCellOne);

                //tableau dans la cellule
                Table tabCelOne = new Table();
                tabCelOne.CellSpacing = 0;
                tabCelOne.BorderThickness = new Thickness(1);

                for (int i = 0; i < 2; i++) //definir nb colonne
                {
                    tabCelOne.Columns.Add(new TableColumn());
                }
                TableRowGroup groupeTabCelOne = new TableRowGroup();
                tabCelOne.RowGroups.Add(groupeTabCelOne);

                for (int i = 0; i < 3; i++) //definir nb de rows
                {
                    groupeTabCelOne.Rows.Add(new TableRow());
                }
                RowOneCellOne.Blocks.Add(tabCelOne);


                TableCell cellOne = new TableCell();

                cellOne.FontSize = 15;
                TableCell cellOne2 = new TableCell();
                cellOne2.FontSize = 15;
                cellOne2.TextAlignment = TextAlignment.Right;
                groupeTabCelOne.Rows[0].Cells.Add(cellOne);
                groupeTabCelOne.Rows[0].Cells.Add(cellOne2);

                //sous tableau
                Table tabCelleOne1 = new Table();
                for (int i = 0; i < 2; i++) //definir nb colonne
                {
                    tabCelleOne1.Columns.Add(new TableColumn());
                }
                TableRowGroup groupetableCelOne1 = new TableRowGroup();
                tabCelleOne1.RowGroups.Add(groupetableCelOne1);
                for (int i = 0; i < 2; i++) //definir nb de rows
                {
                    groupetableCelOne1.Rows.Add(new TableRow());
                }
                cellOne.Blocks.Add(tabCelleOne1);

                TableCell cellOne2pa = new TableCell();
                cellOne2pa.ColumnSpan = 2;
                cellOne2pa.FontWeight = FontWeights.Bold;
                cellOne2pa.TextAlignment = TextAlignment.Left;
                cellOne2pa.FontSize = 20;
                groupetableCelOne1.Rows[0].Cells.Add(cellOne2pa);

                System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                img.Height = 90;
                img.Source = imgLogo.Source;

                if (img.Source.ToString().Substring(0, 4) == "pack")
                {
                    Paragraph cellOne2pa1 = new Paragraph(new Run(_nom));
                    cellOne2pa1.TextAlignment = TextAlignment.Left;
                    cellOne2pa.Blocks.Add(cellOne2pa1);
                }
                else
                {
                    Paragraph cellOne2pa1 = new Paragraph();
                    cellOne2pa1.Inlines.Add(img);
                    cellOne2pa.Blocks.Add(cellOne2pa1);
                }

                TableCell cellOne2pb = new TableCell();
                cellOne2pb.ColumnSpan = 2;
                groupetableCelOne1.Rows[1].Cells.Add(cellOne2pb);
                Paragraph cellOne2pb1 = new Paragraph(new Run(_adress.ToUpper()));
                cellOne2pb.Blocks.Add(cellOne2pb1);



                Paragraph cellOne2p = new Paragraph(new Run(""));
                Paragraph cellOne2p1 = new Paragraph(new Run(""));
                Paragraph cellOne2p2 = new Paragraph(new Run("Le " + DateTime.Today.ToString("dd/MM/yyyy")));
                Paragraph cellOne2p3 = new Paragraph(new Run("----------------"));
                Paragraph cellOne2p4 = new Paragraph(new Run("Par Facture+ 1.3"));
                cellOne2p4.Foreground = Brushes.LightBlue;
                cellOne2p4.FontSize = 11;
                cellOne2.Blocks.Add(cellOne2p);
                cellOne2.Blocks.Add(cellOne2p1);
                cellOne2.Blocks.Add(cellOne2p2);
                cellOne2.Blocks.Add(cellOne2p3);
                cellOne2.Blocks.Add(cellOne2p4);


                TableCell cellOne2pc = new TableCell();
                cellOne2pc.ColumnSpan = 2;
                cellOne2pc.FontWeight = FontWeights.Bold;
                cellOne2pc.FontSize = 14;
                cellOne2pc.TextAlignment = TextAlignment.Center;
                groupeTabCelOne.Rows[1].Cells.Add(cellOne2pc);

                string _titre = _codeImp == 6 ? "STOCK THEORIQUE" : "AUTRE IMPRESSION";
                Paragraph cellOne2pc1 = new Paragraph(new Run(_titre));
                cellOne2pc1.FontSize = 25;

                Paragraph cellOne2pc2 = new Paragraph(new Run("Du " + DateTime.Now));

                cellOne2pc.Blocks.Add(cellOne2pc1);
                cellOne2pc.Blocks.Add(cellOne2pc2);


                TableCell cellOne4 = new TableCell();
                cellOne4.TextAlignment = TextAlignment.Right;
                cellOne4.FontSize = 10;
                groupeTabCelOne.Rows[2].Cells.Add(cellOne4);

                Paragraph prag9 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag9.TextAlignment = TextAlignment.Center;
                prag9.FontWeight = FontWeights.Bold;
                prag9.Foreground = Brushes.LightBlue;
                RowOneCellOne.Blocks.Add(prag9);
                #endregion

                #region Row2

                // 1 cell One
                TableCell cellRow3 = new TableCell();
                // Heading cells are added in the order N°, Produit, Quantité, Date Per.,
                // Référence, and that is the order they print in. The variable names don't follow
                // that order.
                cellRow3.ColumnSpan = 1;

                // 2 cell Row
                TableCell cellRow3d = new TableCell();
                cellRow3d.ColumnSpan = 3;

                // cell 3 Row
                TableCell cellRow3c = new TableCell();
                cellRow3c.ColumnSpan = 7;

                // cell 4Row
                TableCell cellRow4 = new TableCell();
                cellRow4.ColumnSpan = 2;

                // cell 5 Row
                TableCell cellRow5 = new TableCell();
                cellRow5.ColumnSpan = 5;

                tableroup.Rows[1].FontSize = 15;
                tableroup.Rows[1].FontWeight = FontWeights.DemiBold;
                tableroup.Rows[1].Background = Brushes.CadetBlue;
                tableroup.Rows[1].Foreground = Brushes.Snow;
                tableroup.Rows[1].Cells.Add(cellRow3);
                tableroup.Rows[1].Cells.Add(cellRow3c);
                tableroup.Rows[1].Cells.Add(cellRow4);
                tableroup.Rows[1].Cells.Add(cellRow3d);
                tableroup.Rows[1].Cells.Add(cellRow5);

                Paragraph kisah1 = new Paragraph(new Run(" N°"));

                Paragraph kisah2 = new Paragraph(new Run("Date Per."));
                kisah2.TextAlignment = TextAlignment.Right;

                Paragraph kisah4 = new Paragraph(new Run("Produit"));
                kisah4.TextAlignment = TextAlignment.Left;

                Paragraph kisah6 = new Paragraph(new Run("Quantité"));
                kisah6.TextAlignment = TextAlignment.Right;

                Paragraph kisah7 = new Paragraph(new Run("Référence "));
                kisah7.TextAlignment = TextAlignment.Right;

                cellRow3.Blocks.Add(kisah1);
                cellRow3d.Blocks.Add(kisah2);
                cellRow3c.Blocks.Add(kisah4);
                cellRow4.Blocks.Add(kisah6);
                cellRow5.Blocks.Add(kisah7);

                #endregion
                //_Row3
                #region Row3

                //rowsill
                TableCell RowFourcelltwo = new TableCell();
                RowFourcelltwo.ColumnSpan = 18;
                tableroup.Rows[2].Cells.Add(RowFourcelltwo);
                Paragraph prag6 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag6.TextAlignment = TextAlignment.Center;
                prag6.FontWeight = FontWeights.Bold;
                prag6.Foreground = Brushes.LightBlue;

                Paragraph prag7 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                prag7.TextAlignment = TextAlignment.Center;
                prag7.FontWeight = FontWeights.Bold;
                prag7.Foreground = Brushes.LightBlue;
                #endregion
                //_Row3b
                #region Row3b

                Table tableau = new Table();
                tableau.Background = Brushes.White;
                for (int i = 0; i < NB; i++)
                {
                    tableau.Columns.Add(new TableColumn());
                }
                TableRowGroup tableTbtete = new TableRowGroup();
                tableau.RowGroups.Add(tableTbtete);
                int _i = 0;
                int _num = 0; double _totalGeneral = 0, _total = 0;
                string _grupPro = "", _xgroupPro = "";
                bool _issousTotal = false;
                foreach (DataRow dr_art in _lignesStock)
                {
                    _grupPro = dr_art["Gestionnaire"].ToString();
                    // As in StockImpression, the first line sets the previous group so that no
                    // subtotal is written before it.
                    _xgroupPro = _i == 0 ? _grupPro : _xgroupPro;
                    if (_grupPro != _xgroupPro)
                    {
                        tableTbtete.Rows.Add(new TableRow());
                        TableCell RowFite2 = new TableCell();
                        // The subtotal cell spans 10 of the 18 columns here and is right-aligned.
                        RowFite2.ColumnSpan = 10;
                        RowFite2.TextAlignment = TextAlignment.Right;
                        tableTbtete.Rows[_i].Cells.Add(RowFite2);
                        tableTbtete.Rows[_i].Background = Brushes.LightBlue;

                        Paragraph prag8 = new Paragraph(new Run("Sous total (" + _xgroupPro + ") : " + _total));
                        prag8.Foreground = Brushes.Black;

                        RowFite2.Blocks.Add(prag8);


                        _xgroupPro = _grupPro;
                        _total = 0;
                        _issousTotal = true;
                        _i++;
                    }
                    tableTbtete.Rows.Add(new TableRow());
                    //cellule
                    // 1 cell One
                    TableCell cellow19 = new TableCell();
                    cellow19.ColumnSpan = 1;

                    // 2 cell Row
                    TableCell cellow20 = new TableCell();
                    cellow20.ColumnSpan = 3;

                    // cell 3 _Row
                    TableCell cellow21 = new TableCell();
                    cellow21.ColumnSpan = 7;

                    // cell 4 _Row
                    TableCell cellow23 = new TableCell();
                    cellow23.ColumnSpan = 2;

                    // cel 5_row
                    TableCell cellow24 = new TableCell();
                    cellow24.ColumnSpan = 5;

                    cellow19.Padding = new Thickness(0, 3, 0, 3);
                    cellow20.Padding = new Thickness(0, 3, 0, 3);
                    cellow21.Padding = new Thickness(0, 3, 0, 3);
                    cellow23.Padding = new Thickness(0, 3, 0, 3);
                    cellow24.Padding = new Thickness(0, 3, 0, 3);

                    // Data cells are added in the same order as the headings, so cellow20, the
                    // expiry date, lands in the fourth position.
                    tableTbtete.Rows[_i].Cells.Add(cellow19);
                    tableTbtete.Rows[_i].Cells.Add(cellow21);
                    tableTbtete.Rows[_i].Cells.Add(cellow23);
                    tableTbtete.Rows[_i].Cells.Add(cellow20);
                    tableTbtete.Rows[_i].Cells.Add(cellow24);

                    string _num1 = "", _DatePer = "", _art = "", _qte = "", _ordon = "";
                    if (_num % 2 == 0)
                    {
                        tableTbtete.Rows[_i].Background = Brushes.MintCream;
                    }

                    _i++;
                    _num++;
                    _num1 = _num.ToString();
                    // Expiry date as text. For an article with no lot, the left join leaves it
                    // empty.
                    _DatePer = dr_art["Date peremption"].ToString();
                    _art = dr_art["Nom"].ToString() + " " + dr_art["Description"].ToString();
                    _qte = dr_art["Quantité actuelle"].ToString();
                    // An article with no lot has no current quantity. It is printed and summed as
                    // 0, so double.Parse doesn't fail on it.
                    _qte = _qte != "" ? _qte : "0";
                    // Last column: lot number and reference separated by a space.
                    _ordon = dr_art["Numéro du lot"].ToString() + " " + dr_art["Référence"].ToString();

                    Paragraph kisabese = new Paragraph(new Run(" " + _num1));
                    Paragraph kisabese1 = new Paragraph(new Run(_DatePer));
                    kisabese1.TextAlignment = TextAlignment.Right;
                    Paragraph kisabese2 = new Paragraph(new Run(_art));
                    kisabese2.TextAlignment = TextAlignment.Left;
                    Paragraph kisabese3 = new Paragraph(new Run(_qte));
                    kisabese3.TextAlignment = TextAlignment.Right;
                    Paragraph kisabese6 = new Paragraph(new Run(_ordon + " "));
                    kisabese6.TextAlignment = TextAlignment.Right;

                    cellow19.Blocks.Add(kisabese);
                    cellow20.Blocks.Add(kisabese1);
                    cellow21.Blocks.Add(kisabese2);
                    cellow23.Blocks.Add(kisabese3);
                    cellow24.Blocks.Add(kisabese6);

                    _totalGeneral += double.Parse(_qte);
                    _total += double.Parse(_qte);
                }
                // As above, a closing subtotal appears only after at least one group change.
                if (_issousTotal)
                {
                    tableTbtete.Rows.Add(new TableRow());
                    TableCell RowFite2 = new TableCell();
                    RowFite2.ColumnSpan = 10;
                    RowFite2.TextAlignment = TextAlignment.Right;
                    tableTbtete.Rows[_i].Cells.Add(RowFite2);
                    tableTbtete.Rows[_i].Background = Brushes.LightBlue;
                    Paragraph prag8 = new Paragraph(new Run("Sous total (" + _xgroupPro + ") : " + _total));
                    prag8.Foreground = Brushes.Black;

                    RowFite2.Blocks.Add(prag8);


                    _xgroupPro = _grupPro;
                    _total = 0;

                    _i++;
                }
                // Final row with a separator and the grand total of all lot quantities.
                tableTbtete.Rows.Add(new TableRow());
                TableCell RowFite22 = new TableCell();
                RowFite22.ColumnSpan = 10;
                RowFite22.TextAlignment = TextAlignment.Right;
                tableTbtete.Rows[_i].Cells.Add(RowFite22);
                Paragraph kisabesab = new Paragraph(new Run("---------------------------------------------------------------------"));
                kisabesab.Foreground = Brushes.LightBlue;
                tableTbtete.Rows[_i].Background = Brushes.CadetBlue;
                tableTbtete.Rows[_i].Foreground = Brushes.Snow;
                //tableau à gauche
                Paragraph kisabsab = new Paragraph(new Run("TOTAL GENERAL : " + _totalGeneral));
                //fin tableau à gauche
                Paragraph ksb1 = new Paragraph(new Run("---------------------------------------------------------------------"));
                ksb1.Foreground = Brushes.LightBlue;
                RowFite22.Blocks.Add(kisabesab);
                RowFite22.Blocks.Add(kisabsab);

                #region Footer
                TableCell cellow17lp = new TableCell();
                cellow17lp.ColumnSpan = 18;
                // Row 3 of the outer table receives the lines table and a separator line.
                tableroup.Rows[3].Cells.Add(cellow17lp);
                cellow17lp.Blocks.Add(tableau);
                cellow17lp.Blocks.Add(prag7);
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Shows the exception text. The flow built up to the failure is still returned and
                // printed.
                MessageBox.Show(ex.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Error);
            }

            return flow;
        }
        #endregion

        /// <summary>
        /// grouper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btGrouper_Click(object sender, RoutedEventArgs e)
        {
            string _msg = "Voulez vous le stock selon les catégories ?";
            MessageBoxResult _result = MessageBox.Show(_msg, "Facture+ : Impression", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
        #endregion
    }
}
