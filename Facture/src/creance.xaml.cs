/*
 * Window that lists rows from an Access database through the ACE OLE DB provider in one of four
 * modes: invoices with an optional filter bar ("l"), today's invoices ("c"), products ("p") or
 * clients ("cl"). ChargerCreance runs the mode's query into a shared DataSet, binds the grid,
 * reads the company name, address and logo path from tb_Param and sums the invoice turnover.
 * LieParam must run after it because it shows the name and logo that the load sets. The filter
 * button and the Enter key reload with the stored mode, and saving pushes edited rows back through
 * the same adapter. Printing builds a FlowDocument report from the loaded rows and the computed
 * total.
 */
using System;
using System.Linq;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Data.OleDb;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Automation;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour creance.xaml
    /// </summary>
    public partial class Creance : Window
    {
        #region variables Private

        /// <summary>
        /// One connection reused by every load; ChargerCreance sets its string, opens it, and
        /// closes it again both on success and in its catch.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Keeps the select command of the last load; the save handler derives its update commands
        /// from it, so saving writes back through whatever query last filled the grid.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Runs the tb_Param query during each load.
        /// </summary>
        OleDbDataAdapter MyAdapter2 = new OleDbDataAdapter();
        /// <summary>
        /// Holds the loaded list as table "tb_Creances"; it is cleared before each fill, and its
        /// pending modifications drive the save handler.
        /// </summary>
        DataSet dsCreances = new DataSet();
        DataSet dsParam = new DataSet();
        /// <summary>
        /// Points at the table inside dsCreances after a load; the grid source, turnover loop,
        /// print report and Excel export all read it.
        /// </summary>
        DataTable mesCre = new DataTable();
        DataTable monFiltre = new DataTable();
        /// <summary>
        /// tbL_change receives only the modified rows when saving.
        /// </summary>
        DataTable mesParam = new DataTable(); DataTable tbL_change = new DataTable();
        /// <summary>
        /// _detFacture is the detail window reused by the double-click handler and recreated on
        /// every load; _leCA is the turnover total from the last load.
        /// </summary>
        Window1 _detFacture;double _leCA;
        /// <summary>
        /// ACE OLE DB connection string pointing at the database file in the application's base
        /// directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD;";
        /// <summary>
        /// Current list mode ("l", "c", "p" or "cl"); ChargerCreance stores it so that refiltering
        /// and printing know which list is shown.
        /// </summary>
        public string codeListe = "l";
        lesUsers _Lutilisateur = new lesUsers();
        /// <summary>
        /// Logo path used until a load reads LogoSociete from tb_Param; LieParam also falls back to
        /// this bundled path.
        /// </summary>
        string _cheminLogo = "Resources\\logoToReplace.png";
        /// <summary>
        /// Company name, and the address below it, are filled from tb_Param and printed in the
        /// report header.
        /// </summary>
        string _nom = "";
        string _adress = "";
        Import_Export _Export = new Import_Export();

        #endregion
        /// <summary>
        /// Shows today's date, loads the given mode unfiltered, then binds the company name and
        /// logo, which only exist once the load has read tb_Param.
        /// </summary>
        public Creance(string _codeListe)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            ChargerCreance(_codeListe, false);
            LieParam();
        }//fin public

        #region methodes

        /// <summary>
        /// True only when the text parses as an int under the current culture; decimals, empty
        /// text, null and out-of-range values make int.Parse throw and give false.
        /// </summary>
        public bool IsNumeric(string leString)
        {
            try
            {
                int monint = int.Parse(leString);
                return true;
            }//fin try
            catch (Exception)
            {
                return false;
            }//fin catch
        }//fin IsNumeric

        /// <summary>
        /// Builds a .NET custom numeric format string with one zero per integer digit of the value,
        /// grouped by literal spaces, plus the requested decimals. For example, 1234567 with
        /// precision 0 lands in the under-10000000 branch, gives "0 000 000" and prints as "1 234
        /// 567". Negative numbers fall into the first branch and get no grouping.
        /// </summary>
        public string format(string _chiffre, int precision)
        {
            string _SimpleChiiffre = "";
            try
            {
                float _laval = float.Parse(_chiffre);
                string _frmt = ".00000";
                // Precision 0 to 4 picks that many decimals; any other value keeps the
                // five-decimal default.
                switch (precision)
                {
                    case 0: _frmt = ""; break;
                    case 1: _frmt = ".0"; break;
                    case 2: _frmt = ".00"; break;
                    case 3: _frmt = ".000"; break;
                    case 4: _frmt = ".0000"; break;
                }

                // Each threshold adds one zero, so the pattern has as many zeros as the value has
                // integer digits, and the grouping spaces fall every three digits from the right.
                if (_laval < 10)
                {
                    _SimpleChiiffre = "0" + _frmt;
                }//fin if
                else if (_laval < 100)
                {
                    _SimpleChiiffre = "00" + _frmt;
                }//fin else
                else if (_laval < 1000)
                {
                    _SimpleChiiffre = "000" + _frmt;
                }//fin else
                else if (_laval < 10000)
                {
                    _SimpleChiiffre = "0 000" + _frmt;
                }//fin else
                else if (_laval < 100000)
                {
                    _SimpleChiiffre = "00 000" + _frmt;
                }//fin else
                else if (_laval < 1000000)
                {
                    _SimpleChiiffre = "000 000" + _frmt;
                }//fin else
                else if (_laval < 10000000)
                {
                    _SimpleChiiffre = "0 000 000" + _frmt;
                }//fin else
                else if (_laval < 100000000)
                {
                    _SimpleChiiffre = "00 000 000" + _frmt;
                }//fin else
                else if (_laval < 1000000000)
                {
                    _SimpleChiiffre = "000 000 000" + _frmt;
                }//fin else
                else if (_laval < 10000000000)
                {
                    _SimpleChiiffre = "0 000 000 000" + _frmt;
                }//fin else
                else
                {
                    _SimpleChiiffre = "000 000 000 000" + _frmt;
                }//fin else
            }//fine try
            catch (Exception)
            {
                // On a parse failure the method returns the empty string, which ToString treats as
                // the general format.
                MessageBox.Show("Erreur survenue lors de la construction du format d'affichage, vérifiez les données et réessayez", "Facture+ : Construction format affichage", MessageBoxButton.OK, MessageBoxImage.Hand);
            }//fin catch

            return _SimpleChiiffre;
        }//fin format

        /// <summary>
        /// Recherche les factures selon les critèeres définis
        /// </summary>
        public void ChargerCreance(string _codeListe, bool _filtr)
        {
            // Builds the SQL for the requested mode, runs it and the tb_Param query on one open
            // connection, then rebinds the grid and recomputes the turnover. Any failure in these
            // steps closes the connection and shows one generic message.
            try
            {
                // _paramValeur stays null unless a text filter needs a bound parameter.
                string _requ = ""; string _Parame = "select * from tb_Param; "; string _paramValeur = null;
                // A new detail window is made on every load; the double-click handler reuses it.
                _detFacture = new Window1();//Initialisation window facture ouverte sur double cllique

                // codeListe holds the mode, so refiltering reloads the same list. "l" is the only
                // mode that shows the filter bar.
                if (_codeListe == "l")
                {
                    wpFiltre.Visibility = Visibility.Visible;
                    codeListe = "l";
                    // Rows marked '--' are excluded here and in the other modes' queries.
                    _requ = @" select * from tb_Facture where NumeroClient <> '--' order by NumeroFacture desc; ";
                    //------------Liste filtre
                    if (!_filtr)//pas filtre
                    {
                        // The choice list is rebuilt only on an unfiltered load, so a filtered
                        // reload keeps the user's current selection in cbVariableFiltre.
                        cbVariableFiltre.Items.Clear();
                        cbVariableFiltre.Items.Add("Tous");
                        cbVariableFiltre.Items.Add("Client");
                        cbVariableFiltre.Items.Add("Date");
                        cbVariableFiltre.Items.Add("Payement");
                        
                        cbVariableFiltre.Items.Add("Remise");
                        cbVariableFiltre.Items.Add("Credit");
                        cbVariableFiltre.Items.Add("Comercial");
                        cbVariableFiltre.Items.Add("Observation");
                    }//fin if
                    else
                    {
                        // Maps the chosen label to its tb_Facture column; any label not listed,
                        // Observation included, falls through to Observations.
                        string _leChamp = ((cbVariableFiltre.Text == "Client") ? "NumeroClient" : ((cbVariableFiltre.Text == "Date") ? "DateFacturation" : ((cbVariableFiltre.Text == "Payement") ? "ReglementFacture" : ((cbVariableFiltre.Text == "Remise") ? "RemiseGenerale" : ((cbVariableFiltre.Text == "Comercial") ? "Delegue" : ((cbVariableFiltre.Text=="Credit")?"NbrJourCredit": "Observations"))))));
                        // Date, Payement, Remise and Credit put the typed text into the SQL as a
                        // literal; every other column gets "?", the OLE DB positional placeholder.
                        string _laValeur = ((cbVariableFiltre.Text == "Date") ? (tbValeurFiltre.Text) : ((cbVariableFiltre.Text == "Payement" || cbVariableFiltre.Text == "Remise" || cbVariableFiltre.Text == "Credit") ? (tbValeurFiltre.Text) : ("?")));
                        // For Payement, "oui", "true" or "1" in any letter case become true and
                        // anything else becomes false; for example, "Non" gives false.
                        _laValeur = (cbVariableFiltre.Text != "Payement") ? _laValeur : ((_laValeur.ToLower() == "oui" || _laValeur.ToLower() == "true" || _laValeur.ToLower() == "1") ? "true" : "false");
                        // Remise and Credit must parse as invariant-culture numbers: "12.5" stays
                        // a literal, while "12,5" or "abc" switches to the placeholder and is
                        // bound as text.
                        if ((cbVariableFiltre.Text == "Remise" || cbVariableFiltre.Text == "Credit") && !double.TryParse(_laValeur, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        {
                            _laValeur = "?";
                        }//fin if
                        // When the placeholder is used, the lowercased typed text is bound;
                        // compared with LCase of the column, this gives a case-insensitive match,
                        // so "ABC" finds a stored "abc".
                        _paramValeur = (_laValeur == "?" && cbVariableFiltre.Text != "Date") ? tbValeurFiltre.Text.ToLower() : null;
                        // The literal or placeholder chosen above is spliced in right after the =
                        // sign.
                        _requ = @" select * from tb_Facture where NumeroClient <> '--' and LCase([" + _leChamp + "])=" + _laValeur + " order by NumeroFacture desc; ";
                        //******Filtrage par date-----------------
                        if (cbVariableFiltre.Text == "Date" && _laValeur != "")
                        {
                            //créer avec une date valide
                            try
                            {
                                // Parsed with the current culture. When the day is below 13, day
                                // and month could be swapped, so the text is rewritten as
                                // month/day/year: a value read as 5 March 2024 becomes #3/5/2024#.
                                // Days 13 and above keep the typed text inside the # delimiters.
                                DateTime val = DateTime.Parse(_laValeur);
                                int _jour = val.Day;

                                if (_jour < 13)
                                {
                                    _laValeur = val.Month + "/" + val.Day + "/" + val.Year;
                                }//fin if
                                _laValeur = "#" + _laValeur + "#";
                            }//fin try
                            catch (Exception)
                            {
                                // An unparsable date still produces a complete query with a fixed
                                // literal, after a warning.
                                _laValeur = "#09/09/2009#";
                                MessageBox.Show("La date saisie n'est pas correcte ou pas prise en charge", "Facture+ : Filtre", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }//fin catch

                            _requ = @" select * from tb_Facture where NumeroClient <> '--' and " + _leChamp + "=" + _laValeur + " order by NumeroFacture desc; ";
                        }//fin if
                        //-------------fin filtrage par date
                    }//fin else
                }//fin if
                //--------------------------------------------------

                if (_codeListe == "c")
                {
                    codeListe = "c";
                    // Access Date() is the database's current date, so this mode shows only
                    // today's invoices.
                    _requ = @" select * from tb_Facture where NumeroClient <> '--' and DateFacturation = Date() order by NumeroFacture desc; ";
                    lbTitreCre.Content = "Liste de contrôle des ventes";
                    Title = "Facture+ | Liste de contrôle";
                }//fin if

                if (_codeListe == "p")
                {
                    codeListe = "p";
                    _requ = @" select NumeroArticle as N°,NomArticle as Nom,DescriptionArticle as Description, NomFournisseur as Fournisseur,NumeroLot as Lot, format(DateFabrication, 'dd/MM/yyyy') as [Date fabrication],format(DatePeremption, 'dd/MM/yyyy') as [Date péremption], format(DateArrivage, 'dd/MM/yyyy') as [Date arrivage], PrixAchatUnitaire as [Prix d'achat],PrixRevientUnitaire as [Prix de révient],PrixVenteUnitaire as [Prix de vente], StockArticle as [Stock total], StockDepotP as [Dépôt principal], StockDepotSecondaire1 as [Dépôt 1], StockDepotSecondaire2 as [Dépôt 2], StockDepotSecondaire3 as [Dépôt 3] from tb_Article where NumeroArticle <> '--' order by NumControle ";
                    lbTitreCre.Content = "Liste des produits ";
                    Title = "Facture+ | Listing produits";
                    dGFactures.AutoGenerateColumns = true;
                    dGFactures.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    dGFactures.Columns.Clear();
                    dGFactures.IsReadOnly = true;
                    btEnregistrer.IsEnabled = false;
                }//fin if
                 //-----------------------------

                 //--------------Client
                  if (_codeListe == "cl")
                {
                    codeListe = "cl";
                    // Client listing, set up the same way as the product listing.
                    _requ = @" select NumeroClient as N°,NomClient as Nom,PrenomClient as Prénom, RaisonSocialeClient as Type,StatutClient as Statut,SexeClient as Sexe,VilleClient as Ville, PaysClient as Pays, BPClient as BP, AdresseLocalClient as Adresse, Tel1Client as Téléphone, Tel2Client as [Téléphone bis], FaxClient as Fax, PortableClient as GSM, EmailClient as Email, Commercial,DateCreationClient as Création from tb_Client where NumeroClient <> '--' order by NumControle ";
                    lbTitreCre.Content = "Liste des clients ";
                    Title = "Facture+ | Listing clients";
                    dGFactures.AutoGenerateColumns = true;
                    dGFactures.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                    dGFactures.Columns.Clear();
                    dGFactures.IsReadOnly = true;
                    btEnregistrer.IsEnabled = false;
                }//fin if
                 //-----------------------------------
                Conn.ConnectionString = StrConn; //String OLE DB de l'objet connexion
                Conn.Open();
                // Clearing first keeps a reload from appending rows to the previous results.
                dsCreances.Clear(); dsCreances.Relations.Clear(); MyAdapter.SelectCommand = new OleDbCommand(_requ, Conn);
                if (_paramValeur != null)
                {
                    // At most one positional parameter is bound, matching the single "?" the
                    // filter query can contain.
                    MyAdapter.SelectCommand.Parameters.AddWithValue("@valeur", _paramValeur);
                }//fin if
                MyAdapter.Fill(dsCreances, "tb_Creances"); mesCre = dsCreances.Tables["tb_Creances"];

                //parametre-------------------
                dsParam.Clear(); MyAdapter2.SelectCommand = new OleDbCommand(_Parame, Conn);
                MyAdapter2.Fill(dsParam, "tb_Param"); mesParam = dsParam.Tables["tb_Param"];
                //--fin parametre----

                Conn.Close();
                //Boucle pur chargement Paramètre
                foreach (DataRow _infoTb in mesParam.AsEnumerable())
                {
                    // With several tb_Param rows the last one read wins; with none, the previous
                    // values are kept.
                    _cheminLogo = _infoTb["LogoSociete"].ToString();
                    _nom = _infoTb["NomSociete"].ToString();
                    _adress = _infoTb["AdresseSociete"].ToString();
                }//fin foreach
                // The grid edits the DataView over mesCre, so cell edits mark rows as Modified in
                // dsCreances for the save handler.
                dGFactures.ItemsSource = mesCre.AsDataView(); //affectation du résultat de la requete à la datagrid
                 //----Boucle de calcul les CA
                _leCA = 0;
                // Product and client listings have no invoice columns, so they add no turnover.
                if (mesCre.Columns.Contains("MontantFacture"))
                foreach (DataRow _CAFact in mesCre.AsEnumerable())
                {
                    // The numbers' text comes from the current culture, so it is parsed with it.
                    double _montant = double.Parse(_CAFact["MontantFacture"].ToString());
                    // TVA and RemiseGenerale are percentages of MontantFacture: 1000 with TVA 18
                    // and remise 5 adds 180 and subtracts 50, giving 1130.
                    double _tva = double.Parse(_CAFact["TVA"].ToString());
                    _tva *= _montant / 100;
                    double _remise = double.Parse(_CAFact["RemiseGenerale"].ToString());
                    _remise *= _montant / 100;
                    _leCA += (_montant + _tva - _remise);
                }
                // The format string is picked from the total itself, so 1130 shows as "1 130".
                tbCA.Text = _leCA.ToString(format(_leCA.ToString(),0));
                //-----fin chargement grille facture---------------------
            }//fin try
            catch (Exception)
            {
                // The connection is closed here too, so the next load can open it again.
                Conn.Close();
               MessageBox.Show("Erreur survenue lors de la requête. \nVérifiez bien vos critères ou la base si elle n'est pas ouverte ailleurs", "Facture+ : Problème lié à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }//fin catch
        }//fin chargerCreance

        /// <summary>
        /// Pour lier les paramètre
        /// </summary>
        public void LieParam()
        {
            // Shows the name and logo read by the last load. When the stored logo path cannot be
            // loaded, the bundled default image is shown and the user is told to set a new path.
            try
            {
                lbNomSociete.Content = _nom.ToUpper();
                imgLogo.Source = new BitmapImage(new Uri(_cheminLogo, UriKind.RelativeOrAbsolute));
            }//fin try
            catch (Exception)
            {
                imgLogo.Source = new BitmapImage(new Uri("Resources\\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }//fin catch
        }//fin LieParam

        #endregion
        #region Evénements
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only modified rows are saved; added or deleted rows are not checked here. This
                // check also means GetChanges below returns a table rather than null.
                if (dsCreances.HasChanges(DataRowState.Modified))
                {
                    string _message = "Voulez vous valider ces modifications ?";
                    MessageBoxResult _confirm = MessageBox.Show(_message, "Facture+ : Mise à jour créances", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (_confirm == MessageBoxResult.Yes)
                    {
                        // The builder attaches itself to MyAdapter and derives UPDATE commands
                        // from its current select command, which is the last load's query.
                        new OleDbCommandBuilder(MyAdapter);
                        tbL_change = mesCre.GetChanges(DataRowState.Modified);
                        if (tbL_change.HasErrors == false)
                        {
                            MyAdapter.Update(tbL_change);
                        }//fin if
                        // Marks all rows as unchanged, so the same edits are not offered again on
                        // the next click.
                        dsCreances.AcceptChanges();
                        string _message2 = "Données validées avec succès !!!";
                        MessageBox.Show(_message2, "Facture+ : Mise à jour créances", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }//fin if
                }//fin if
            }//fin try
            catch (Exception _Mess)
            {
                MessageBox.Show(_Mess.Message, "Facture+ : Mise à jour créances", MessageBoxButton.OK, MessageBoxImage.Error);
            }//fin catch
        }//fin btEnregistrer

        private void btExport_Click(object sender, RoutedEventArgs e)
        {
            string _message = "Voulez vous imprimer le chiffre d'affaire?";
            MessageBoxResult _confirm = MessageBox.Show(_message, "Facture+ : Impression CA", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (_confirm == MessageBoxResult.Yes)
            {
                // The report is built only after the user confirms the print dialog.
                PrintDialog printDialog = new PrintDialog();
                FlowDocument doc;
                if (printDialog.ShowDialog() == true)
                {
                    doc = StockImpression();
                    doc.Name = "CA";
                    // FlowDocument implements IDocumentPaginatorSource, which supplies the
                    // paginator that PrintDocument needs.
                    printDialog.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Impression CA");
                }//fin if
            }//fin if
        }//fin btExport

        private void tbValeurFiltre_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the filter box acts like the filter button.
            if (e.Key == Key.Return)
            {
                btFiltrer_Click(sender, e);
            }//fin if
        }//fin tbValeurFiltre

        private void btFiltrer_Click(object sender, RoutedEventArgs e)
        {
            // "Tous" reloads the unfiltered list of the current mode and refills the choice list;
            // any other choice reloads filtered.
            if (cbVariableFiltre.Text != "Tous")
            {
                ChargerCreance(codeListe, true);
            }//fin if
            else { ChargerCreance(codeListe, false); }
        }//fin btFiltrer

        private void DgCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string leCode = "";
                _detFacture.Hide();
                // With several rows selected, the loop keeps the NumeroFacture of the last one.
                foreach (DataRowView selectedI in dGFactures.SelectedItems)
                {
                    leCode = selectedI["NumeroFacture"].ToString();
                }
                // The window is hidden, loaded with the invoice, then shown again.
                _detFacture.RechercheFacture(leCode);
                _detFacture.Show();
            }
            catch (Exception)
            {
                // On any exception the window is replaced, so the next double-click works with a
                // new instance.
                _detFacture = new Window1();
            }
        }

        private void btBilletage_Click(object sender, RoutedEventArgs e)
        {
            // Opens a separate Billetage window on each click.
            Billetage _billet = new Billetage();
            _billet.Show();
        }//fin billetage
#endregion

        private FlowDocument StockImpression()
        {
            // Builds the turnover report as a FlowDocument. An outer 18-column table holds the
            // company header and title in its first row, the column headings in its second, and in
            // its third a nested table with one line per loaded row plus the total. Any exception
            // shows its message and returns the document as far as it was built.
            FlowDocument flowDocument = new FlowDocument();
            try
            {
                #region Génération document impression
                flowDocument.Name = "flowDoc";
                flowDocument.FontFamily = new FontFamily("Arial");
                flowDocument.FontSize = 12;
                flowDocument.ColumnWidth = 840;
                flowDocument.Background = Brushes.White;

                Table tableOffset = new Table();
                tableOffset.BorderThickness = new Thickness(1);
                tableOffset.Margin = new Thickness(52, 0, 58, 0);
                // 18 columns let header and data cells share widths through ColumnSpan:
                // 1+3+7+1+2+4 = 18 for number, invoice, client, TVA, remise and amount.
                flowDocument.Blocks.Add(tableOffset); for (int x = 0; x < 18; x++)
                {
                    tableOffset.Columns.Add(new TableColumn());
                }//fin for
                TableRowGroup rowGrpOffset = new TableRowGroup();
                tableOffset.RowGroups.Add(rowGrpOffset);
                // Five rows are created; only rows 0 to 2 receive cells.
                for (int rowInd = 0; rowInd < 5; rowInd++)
                {
                    rowGrpOffset.Rows.Add(new TableRow());
                }//fin for
                TableCell cellHeader = new TableCell();
                cellHeader.ColumnSpan = 18;
                cellHeader.Padding = new Thickness(0, 15, 0, 0);
                rowGrpOffset.Rows[0].Cells.Add(cellHeader);

                // Header table: row 0 holds the seller and the date, row 1 the title, row 2 a
                // small right-aligned cell.
                Table tableInvoiceInfo = new Table();
                tableInvoiceInfo.CellSpacing = 0;
                tableInvoiceInfo.BorderThickness = new Thickness(1);
                for (int x = 0; x < 2; x++)
                {
                    tableInvoiceInfo.Columns.Add(new TableColumn());
                }//fin for
                TableRowGroup rowGrpInvoiceInfo = new TableRowGroup();
                tableInvoiceInfo.RowGroups.Add(rowGrpInvoiceInfo);
                for (int y = 0; y < 3; y++)
                {
                    rowGrpInvoiceInfo.Rows.Add(new TableRow());
                }//fin for
                cellHeader.Blocks.Add(tableInvoiceInfo);

                TableCell cellSeller = new TableCell();
                cellSeller.FontSize = 15;
                TableCell cellBuyer = new TableCell();
                cellBuyer.FontSize = 15;
                cellBuyer.TextAlignment = TextAlignment.Right;
                rowGrpInvoiceInfo.Rows[0].Cells.Add(cellSeller);
                rowGrpInvoiceInfo.Rows[0].Cells.Add(cellBuyer);

                Table tableCellList = new Table();
                for (int x = 0; x < 2; x++)
                {
                    tableCellList.Columns.Add(new TableColumn());
                }//fin for
                TableRowGroup rowGrpCList = new TableRowGroup();
                tableCellList.RowGroups.Add(rowGrpCList);

                for (int y = 0; y < 2; y++)
                {
                    rowGrpCList.Rows.Add(new TableRow());
                }//fin for                
                cellSeller.Blocks.Add(tableCellList);
                TableCell sellerNameCell = new TableCell();
                sellerNameCell.ColumnSpan = 2;
                sellerNameCell.FontWeight = FontWeights.Bold;
                sellerNameCell.TextAlignment = TextAlignment.Left;
                sellerNameCell.FontSize = 20;
                rowGrpCList.Rows[0].Cells.Add(sellerNameCell);
                // The printed logo has a fixed height of 90.
                Image _leimage = new Image();
                _leimage.Height = 90;
                // Shares the on-screen logo source.
                _leimage.Source = imgLogo.Source;
                // A source whose text starts with "pack" prints the company name instead of an
                // image; any other source is placed inline.
                if (_leimage.Source.ToString().Substring(0, 4) == "pack")
                {
                    Paragraph p = new Paragraph(new Run(_nom));
                    p.TextAlignment = TextAlignment.Left;
                    sellerNameCell.Blocks.Add(p);
                }//fin if
                else
                {
                    Paragraph ptx = new Paragraph(); ptx.Inlines.Add(_leimage);
                    sellerNameCell.Blocks.Add(ptx);
                }//fin else
                TableCell cellSellerAdd = new TableCell();
                cellSellerAdd.ColumnSpan = 2;
                rowGrpCList.Rows[1].Cells.Add(cellSellerAdd);
                Paragraph _paragraph1 = new Paragraph(new Run(_adress.ToUpper()));
                cellSellerAdd.Blocks.Add(_paragraph1);

                // Empty paragraphs push the date and version text down in the right-hand header
                // cell.
                Paragraph b = new Paragraph(new Run(""));Paragraph b1 = new Paragraph(new Run(""));
                Paragraph c = new Paragraph(new Run("Le " + DateTime.Today.ToString("dd/MM/yyyy")));
                Paragraph d = new Paragraph(new Run("----------------"));
                Paragraph e = new Paragraph(new Run("Par Facture+ 1.3"));
                e.Foreground = Brushes.LightBlue; e.FontSize = 11;
                cellBuyer.Blocks.Add(b);cellBuyer.Blocks.Add(b1);
                cellBuyer.Blocks.Add(c);
                cellBuyer.Blocks.Add(d);cellBuyer.Blocks.Add(e);

                TableCell cellInvoiceTitle = new TableCell();
                cellInvoiceTitle.ColumnSpan = 2;
                cellInvoiceTitle.FontWeight = FontWeights.Bold;
                cellInvoiceTitle.FontSize = 14;
                cellInvoiceTitle.TextAlignment = TextAlignment.Center;
                rowGrpInvoiceInfo.Rows[1].Cells.Add(cellInvoiceTitle);
                string InvoiceTitle = "CHIFFRE D'AFFAIRE";
                Paragraph _paragraph = new Paragraph(new Run(InvoiceTitle));
                _paragraph.FontSize = 25;
                // Subtitle: "Du jour" in the "c" mode, "Total" when no filter is chosen, otherwise
                // the current filter field and text box value.
                string sousTitre = (codeListe=="c")?"Du jour":((cbVariableFiltre.Text == "Tous" || string.IsNullOrEmpty( cbVariableFiltre.Text)) ? "Total" : "Filtré sur " + cbVariableFiltre.Text + " = " + tbValeurFiltre.Text);
                Paragraph paragrapheSousTitre = new Paragraph(new Run(sousTitre));
                cellInvoiceTitle.Blocks.Add(_paragraph);
                cellInvoiceTitle.Blocks.Add(paragrapheSousTitre);

                TableCell cellInvoiceNumber = new TableCell();
                cellInvoiceNumber.TextAlignment = TextAlignment.Right;
                cellInvoiceNumber.FontSize = 10;
                rowGrpInvoiceInfo.Rows[2].Cells.Add(cellInvoiceNumber);

                Paragraph _parag = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                _parag.TextAlignment = TextAlignment.Center; _parag.FontWeight = FontWeights.Bold; _parag.Foreground = Brushes.LightBlue;
                cellHeader.Blocks.Add(_parag);
                // Heading cells use the same spans as the data cells below, so the columns line
                // up.
                TableCell tableCellN = new TableCell();
                tableCellN.ColumnSpan = 1;
                TableCell tableCellF = new TableCell();
                tableCellF.ColumnSpan = 3;
                TableCell tableCellC = new TableCell();
                tableCellC.ColumnSpan = 7;
                TableCell tableCellTVA = new TableCell();
                tableCellTVA.ColumnSpan = 1;
                TableCell tableCellRem = new TableCell();
                tableCellRem.ColumnSpan = 2;
                TableCell tableCellMT = new TableCell();
                tableCellMT.ColumnSpan = 4;

                rowGrpOffset.Rows[1].FontSize = 15;
                rowGrpOffset.Rows[1].FontWeight = FontWeights.DemiBold;
                rowGrpOffset.Rows[1].Cells.Add(tableCellN);
                rowGrpOffset.Rows[1].Cells.Add(tableCellF);
                rowGrpOffset.Rows[1].Cells.Add(tableCellC);
                rowGrpOffset.Rows[1].Cells.Add(tableCellTVA);
                rowGrpOffset.Rows[1].Cells.Add(tableCellRem);
                rowGrpOffset.Rows[1].Cells.Add(tableCellMT);
                Paragraph cellNText = new Paragraph(new Run("N°"));
                Paragraph cellFText = new Paragraph(new Run("Facture"));
                Paragraph cellCText = new Paragraph(new Run("Client"));
                Paragraph cellTVAText = new Paragraph(new Run("TVA")); cellTVAText.TextAlignment = TextAlignment.Right;
                Paragraph cellRemText = new Paragraph(new Run("Remise")); cellRemText.TextAlignment = TextAlignment.Right;
                Paragraph cellMTText = new Paragraph(new Run("Montant")); cellMTText.TextAlignment = TextAlignment.Right;

                tableCellN.Blocks.Add(cellNText);
                tableCellF.Blocks.Add(cellFText);
                tableCellC.Blocks.Add(cellCText);
                tableCellTVA.Blocks.Add(cellTVAText);
                tableCellRem.Blocks.Add(cellRemText);
                tableCellMT.Blocks.Add(cellMTText);

                TableCell tableCellArticles = new TableCell();
                tableCellArticles.ColumnSpan = 18;
                rowGrpOffset.Rows[2].Cells.Add(tableCellArticles);
                Paragraph artHeader = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                artHeader.TextAlignment = TextAlignment.Center; artHeader.FontWeight = FontWeights.Bold; artHeader.Foreground = Brushes.LightBlue;
                Paragraph artHeader2 = new Paragraph(new Run("------------------------------------------------------------------------------------------------------------------------------------------------------------------------"));
                artHeader2.TextAlignment = TextAlignment.Center; artHeader2.FontWeight = FontWeights.Bold; artHeader2.Foreground = Brushes.LightBlue;
                Table artTable = new Table();
                artTable.Background = Brushes.White;
                for (int x = 0; x < 18; x++)
                {
                    artTable.Columns.Add(new TableColumn());
                }//fin for
                TableRowGroup artRowGrp = new TableRowGroup();
                artTable.RowGroups.Add(artRowGrp);
                // i is the row index in artRowGrp and, once incremented, the 1-based line number
                // that is printed.
                int i = 0;
                foreach (DataRow _infoFact in mesCre.AsEnumerable())
                {
                    artRowGrp.Rows.Add(new TableRow());

                    TableCell cellNumT = new TableCell();
                    cellNumT.ColumnSpan = 1;
                    TableCell cellFactT = new TableCell();
                    cellFactT.ColumnSpan = 3;
                    TableCell cellClifT = new TableCell();
                    cellClifT.ColumnSpan = 7;
                    TableCell cellTaxeT = new TableCell();
                    cellTaxeT.ColumnSpan = 1;
                    TableCell cellRemiseT = new TableCell();
                    cellRemiseT.ColumnSpan = 2;
                    TableCell cellMontantT = new TableCell();
                    cellMontantT.ColumnSpan = 4;

                    cellNumT.Padding = new Thickness(0, 3, 0, 3);
                    cellFactT.Padding = new Thickness(0, 3, 0, 3);
                    cellClifT.Padding = new Thickness(0, 3, 0, 3);
                    cellTaxeT.Padding = new Thickness(0, 3, 0, 3);
                    cellRemiseT.Padding = new Thickness(0, 3, 0, 3);
                    cellMontantT.Padding = new Thickness(0, 3, 0, 3);
                    artRowGrp.Rows[i].Cells.Add(cellNumT);artRowGrp.Rows[i].Cells.Add(cellFactT);artRowGrp.Rows[i].Cells.Add(cellClifT);
                    artRowGrp.Rows[i].Cells.Add(cellTaxeT);artRowGrp.Rows[i].Cells.Add(cellRemiseT);artRowGrp.Rows[i].Cells.Add(cellMontantT);
                    string cellNTextT = "";string cellFTextT = "";string cellCTextT = ""; string cellTVATextT = ""; string cellRemTextT = "";string cellMTTextT1 = "";
                    if (i%2==0)
                    {
                        artRowGrp.Rows[i].Background = Brushes.MintCream;
                    }//fin if
                    i++;cellNTextT = i.ToString();
                    cellFTextT = _infoFact["NumeroFacture"].ToString();
                    cellCTextT = _infoFact["Client"].ToString();
                    // Same parsing as the turnover loop in ChargerCreance.
                    double mt = double.Parse(_infoFact["MontantFacture"].ToString());
                    double tx = double.Parse(_infoFact["TVA"].ToString());
                    double rm = double.Parse(_infoFact["RemiseGenerale"].ToString());
                    // The TVA column shows the rate; the remise column shows the rate with "%"
                    // only when it is nonzero, so 5 gives "5%" and 0 gives an empty cell.
                    cellTVATextT = tx.ToString();cellRemTextT = (rm != 0) ? rm.ToString() + "%" : "";
                    tx *= mt / 100;rm *= mt / 100;//Calcul TVA et Remise
                    // Same total as the turnover loop, formatted per line: 1000 with TVA 18 and
                    // remise 5 prints "1 130 ".
                    double mtTotal = mt + tx - rm;cellMTTextT1 = mtTotal.ToString(format(mtTotal.ToString(), 0));
                    Paragraph cellNTextT1 = new Paragraph(new Run(" " + cellNTextT));
                    Paragraph cellFTextT1 = new Paragraph(new Run(cellFTextT));
                    Paragraph cellCTextT1 = new Paragraph(new Run(cellCTextT));
                    Paragraph cellRemTextT1 = new Paragraph(new Run(cellRemTextT)); cellRemTextT1.TextAlignment = TextAlignment.Right;
                    Paragraph cellMTTexT1 = new Paragraph(new Run(cellMTTextT1 + " ")); cellMTTexT1.TextAlignment = TextAlignment.Right;
                    Paragraph cellTaxeT1 = new Paragraph(new Run(cellTVATextT)); cellTaxeT1.TextAlignment = TextAlignment.Right;

                    cellNumT.Blocks.Add(cellNTextT1);cellFactT.Blocks.Add(cellFTextT1);cellClifT.Blocks.Add(cellCTextT1);
                    cellTaxeT.Blocks.Add(cellTaxeT1);cellRemiseT.Blocks.Add(cellRemTextT1);cellMontantT.Blocks.Add(cellMTTexT1);
                }//fin foreach
                {
                    Paragraph artHeader3 = new Paragraph(new Run("---------------------------------------------------------------------"));
                    artHeader3.TextAlignment = TextAlignment.Right; artHeader3.Foreground = Brushes.LightBlue;
                    {
                        // The grand total is the text already shown in tbCA, not a sum recomputed
                        // here.
                        Paragraph artFonter = new Paragraph(new Run("TOTAL GENERAL : " + tbCA.Text));
                        artFonter.TextAlignment = TextAlignment.Right; artFonter.Foreground = Brushes.Black; artFonter.FontSize = 15;
                        {
                            Paragraph artFonter1 = new Paragraph(new Run("---------------------------------------------------------------------"));
                            artFonter1.TextAlignment = TextAlignment.Right; artFonter1.Foreground = Brushes.LightBlue; 
                            // The nested table and its rule lines go into the full-width cell of
                            // outer row 2 only after all rows are built.
                            tableCellArticles.Blocks.Add(artHeader);
                            tableCellArticles.Blocks.Add(artTable);
                            tableCellArticles.Blocks.Add(artHeader2);
                            tableCellArticles.Blocks.Add(artHeader3);
                            tableCellArticles.Blocks.Add(artFonter);
                            tableCellArticles.Blocks.Add(artFonter1);
                        }//fin arfont
                    }
                }//fin                 
                #endregion
            }//fin try
            catch (Exception _err)
            {
                MessageBox.Show(_err.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }//fin catch
            // Returned even after an error, so the print still runs on a partial document.
            return flowDocument;
        }//fin stockimpression

        private void btExportEx_Click(object sender, RoutedEventArgs e)
        {
            // Hands the table currently bound to the grid to the Import_Export helper.
            _Export.Exporter_Exl(mesCre);
        }//fin btExportEx
    }//fin creance
}//fin namespacee
