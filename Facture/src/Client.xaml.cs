/*
 * Runs the client window of an invoicing program on top of an Access (ACE OLEDB) database.
 * ChargerClient loads clients, employees, invoices, consignments and settings into one DataSet,
 * binds the client table to the form and keeps a collection view over it for navigation. Each time
 * the shown client number changes, the unpaid invoices, invoice history and consigned articles are
 * rebuilt for that number. New clients and deletions go through parameterized SQL in ManipClient,
 * while edits to existing rows are saved through MyAdapter with a command builder. codeModif, set
 * by the new and modify buttons, tells the save button which of these two paths to take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Data.OleDb;
using System.Data;

using System.Windows.Threading;
using System.Windows.Xps;
using System.Printing;
using System.Windows.Markup;
using System.ComponentModel;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour Client.xaml
    /// </summary>
    public partial class Client : Window
    {
        /// <summary>
        /// Current-position view over mesClient; moving it changes which client the bound fields
        /// show, and the search and navigation buttons depend on that.
        /// </summary>
        ICollectionView myNav;
        /// <summary>
        /// One connection shared by every method here; each method opens it and closes it again,
        /// including in its catch block.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Shared adapter: ChargerClient points its SelectCommand at the client query last, so the
        /// command builder in btEnregistrer_Click builds its update from that query.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();

        /// <summary>
        /// Holds every loaded table plus the client–invoice relation; cleared and refilled by each
        /// ChargerClient call.
        /// </summary>
        DataSet dsClient = new DataSet();
        DataTable mesEmp = new DataTable();
        DataTable mesFacture = new DataTable();
        DataTable mesClient = new DataTable();
        DataTable mesConsigne = new DataTable();
        DataTable mesParam = new DataTable();
        DataTable tbL_change = new DataTable();

        /// <summary>
        /// Points at the database file bdfbz in the application's base directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + @"\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

        /// <summary>
        /// _rech is true until the search box has been cleared once. _F and _L latch once the
        /// billing and delivery address fields should mirror the local address.
        /// </summary>
        bool _rech = true, _F=false, _L=false;
        /// <summary>
        /// Recharge credit received from the caller; shown by LieParam and passed on to the
        /// invoicing window.
        /// </summary>
        int _larechage;
        /// <summary>
        /// True until the first number change has run LieParam.
        /// </summary>
        bool contParam = true;
        /// <summary>
        /// "" means nothing to save, "A" a new client, "M" changes to the shown client.
        /// </summary>
        string codeModif = "";
        lesUsers _Lutilisateur = new lesUsers();
        string _NomLicence = "";

        #region constructeur,

        /// <summary>
        /// Loads the data right after InitializeComponent, because ChargerClient sets DataContext
        /// and the view on controls created there.
        /// </summary>
        public Client(int _threcharge, lesUsers _UserEncours, string Nomlicence)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            _NomLicence = Nomlicence;

            ChargerClient();
        }
        #endregion

        #region charge Variable et Combo

        /// <summary>
        /// Fills the company header from the settings text boxes. It runs once, from the first
        /// number change, after ChargerClient has set wpParam's DataContext to the settings table.
        /// </summary>
        public void LieParam()
        {
            // tblogo holds the logo path; a bad or moved path falls back to the bundled
            // placeholder image and asks the user to update the settings.
            try
            {
                imgLogo.Source = new BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgLogo.Source = new BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            // Any failure while building the header shows one settings error box, and the labels
            // set before it keep their new values.
            try
            {
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + ' ' + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();

                if (tbRaisonS.Text != "")
                {
                    // Expects a "CODE: description" layout with the code in the first 4
                    // characters. "SA  : Société Anonyme" shows "SA  " with the tooltip " Société
                    // Anonyme". Shorter text shows as it is, with no tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }

                // Each optional part is added only when it is filled, so a GSM of "77" adds ", GMS
                // : 77" and an empty one adds nothing.
                string gsm = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                string fax = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                string email = tbEmailS.Text != "" ? ", Email : " + tbEmailS.Text : "";

                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + ' ' + tbVilleS.Text + ' ' + tbPaysS.Text + email;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + gsm + fax;

                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;
                lbCompteBank.Content = "Compte Bank : " + tbBank.Text;
                lbRecharge.Content = "Crédit recharge : " + _larechage;

                // A credit of zero or less disables the consignment button.
                if (_larechage <= 0)
                {
                    btConsigne.IsEnabled = false;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reloads all tables, rebuilds the relation and resets the view to the last client. Called
        /// by the constructor and after every insert or delete.
        /// </summary>
        public void ChargerClient()
        {
            try
            {
                // Rows numbered '--' are left out, and the remaining clients are sorted by
                // NumControle, so "last" in the view means the highest NumControle.
                string StrConsulte_Client = "select * from tb_Client where NumeroClient <> '--' order by NumControle; ";
                string StrConsulte_Employe = "select * from R_Employe; ";
                string StrConsulte_Facture = " select * from R_Facture; ";
                string StrConsulte_Consigne = " select * from R_Consigne1; ";
                string StrConsulte_Param = "select * from tb_Param; ";

                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Without Clear, Fill would add the rows again on top of the old ones. Without
                // clearing Relations, adding "LiaisonClientFacture" a second time would fail on
                // its duplicate name.
                dsClient.Clear();
                dsClient.Relations.Clear();

                #region remplissage DataTable

                //Employé
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Employe, Conn);
                // Fill creates each named table on the first call and refills it later. The fields
                // are reassigned so that they point at the tables in dsClient.
                MyAdapter.Fill(dsClient, "tb_Employe");
                mesEmp = dsClient.Tables["tb_Employe"];

                //Facture
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Facture, Conn);
                MyAdapter.Fill(dsClient, "tb_Facture");
                mesFacture = dsClient.Tables["tb_Facture"];

                //Consigne
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Consigne, Conn);
                MyAdapter.Fill(dsClient, "tb_Consigne");
                mesConsigne = dsClient.Tables["tb_Consigne"];

                //Param
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Param, Conn);
                MyAdapter.Fill(dsClient, "tb_Param");
                mesParam = dsClient.Tables["tb_Param"];

                //Client
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Client, Conn);
                MyAdapter.Fill(dsClient, "tb_Client");
                mesClient = dsClient.Tables["tb_Client"];

                #endregion

                //pr les modifications
                MyAdapter.SelectCommand = new OleDbCommand(StrConsulte_Client, Conn);

                //relation client--facture
                DataRelation relation = new DataRelation("LiaisonClientFacture", mesClient.Columns["NumeroClient"],
                              mesFacture.Columns["NumeroClient"], false);//false pour atteindre la table fille

                // The relation needs both mesClient and mesFacture filled. With createConstraints
                // false it adds no unique or foreign-key constraint, so invoices of clients left
                // out by the query still load.
                dsClient.Relations.Add(relation);


                // Closed before the bindings are set, so the connection is free for ManipClient
                // and the save path.
                Conn.Close();

                wpParam.DataContext = mesParam;
                wpClient.DataContext = mesClient;

                // Moving to the last client changes tbNumeroClient, which makes
                // tbNumeroClient_TextChanged load that client's invoices and consignments.
                myNav = CollectionViewSource.GetDefaultView(mesClient);
                myNav.MoveCurrentToLast();
            }
            catch (Exception)
            {
                // Close is also safe when Open itself failed. The form then stays without data
                // apart from the message.
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Shows the client's consigned articles as one row: up to seven header labels carry the
        /// article number and name, and one 47-wide TextBlock per article carries its quantity.
        /// </summary>
        public void Consigne_Client(string num_Client)
        {
            try
            {
                // Rows are matched on NumeroClient in memory; no new database query is made.
                EnumerableRowCollection<DataRow> query = from x in mesConsigne.AsEnumerable() where x.Field<string>("NumeroClient") == num_Client select x;

                // cmp picks the header label for each article: the first row goes to lbType1, the
                // second to lbType2, and so on.
                int cmp = 1;
                lstConsigne.Items.Clear();
                // The headers of the previous client's articles are cleared first.
                foreach (Label lbType in new Label[] { lbType1, lbType2, lbType3, lbType4, lbType5, lbType6, lbType7 })
                {
                    lbType.Content = null;
                    lbType.ToolTip = null;
                }
                // All quantity blocks go into one horizontal panel, which then becomes the single
                // item of lstConsigne.
                StackPanel stpanel = new StackPanel();
                stpanel.Orientation = Orientation.Horizontal;

                foreach (DataRow rType in query)
                {
                    // From the eighth article on no case matches, so those rows are skipped while
                    // cmp keeps counting.
                    switch (cmp)
                    {
                        case 1:
                            { 
                                lbType1.Content = rType["NumeroArticle"].ToString();
                                lbType1.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y1 = new TextBlock();
                                y1.Width = 47;
                                y1.Height = 30;
                                y1.TextAlignment = TextAlignment.Center;

                                y1.Text =  rType["QuantiteArticle"].ToString();
                                y1.ToolTip = y1.Text+' '+rType["NomArticle"].ToString()+" consigné(e)s";
                                stpanel.Children.Add(y1); 
                            }
                            break;
                        case 2:
                            {
                                lbType2.Content = rType["NumeroArticle"].ToString();
                                lbType2.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y2 = new TextBlock();
                                y2.Width = 47;
                                y2.Height = 30;
                                y2.TextAlignment = TextAlignment.Center;

                                y2.Text = rType["QuantiteArticle"].ToString();
                                y2.ToolTip = y2.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y2);
                            }
                            break;
                        case 3:
                            {
                                lbType3.Content = rType["NumeroArticle"].ToString();
                                lbType3.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y3 = new TextBlock();
                                y3.Width = 47;
                                y3.Height = 30;
                                y3.TextAlignment = TextAlignment.Center;

                                y3.Text = rType["QuantiteArticle"].ToString();
                                y3.ToolTip = y3.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y3);
                            }
                            break;
                        case 4:
                            {
                                lbType4.Content = rType["NumeroArticle"].ToString();
                                lbType4.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y4 = new TextBlock();
                                y4.Width = 47;
                                y4.Height = 30;
                                y4.TextAlignment = TextAlignment.Center;

                                y4.Text = rType["QuantiteArticle"].ToString();
                                y4.ToolTip = y4.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y4);
                            }
                            break;
                        case 5:
                            {
                                lbType5.Content = rType["NumeroArticle"].ToString();
                                lbType5.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y5 = new TextBlock();
                                y5.Width = 47;
                                y5.Height = 30;
                                y5.TextAlignment = TextAlignment.Center;

                                y5.Text = rType["QuantiteArticle"].ToString();
                                y5.ToolTip = y5.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y5);
                            }
                            break;
                        case 6:
                            {
                                lbType6.Content = rType["NumeroArticle"].ToString();
                                lbType6.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y6 = new TextBlock();
                                y6.Width = 47;
                                y6.Height = 30;
                                y6.TextAlignment = TextAlignment.Center;

                                y6.Text = rType["QuantiteArticle"].ToString();
                                y6.ToolTip = y6.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y6);
                            }
                            break;
                        case 7:
                            {
                                lbType7.Content = rType["NumeroArticle"].ToString();
                                lbType7.ToolTip = rType["NomArticle"].ToString();

                                TextBlock y7 = new TextBlock();
                                y7.Width = 47;
                                y7.Height = 30;
                                y7.TextAlignment = TextAlignment.Center;

                                y7.Text = rType["QuantiteArticle"].ToString();
                                y7.ToolTip = y7.Text + ' ' + rType["NomArticle"].ToString() + " consigné(e)s";
                                stpanel.Children.Add(y7);
                            }
                            break;
                    }  
                    cmp++;
                }

                // Added even when the client has no consignments, leaving one empty row in the
                // list.
                lstConsigne.Items.Add(stpanel);
            }
            catch { }
        }

        /// <summary>
        /// Lists the client's invoices whose ReglementFacture flag is false.
        /// </summary>
        public void FactureImpayer(string num_Client)
        {
            try
            {
                // Field<bool> throws on a null flag. The empty catch then leaves ltbImpaye showing
                // the source it had before.
                EnumerableRowCollection<DataRow> query = from x in mesFacture.AsEnumerable() where (!x.Field<bool>("ReglementFacture")) && (x.Field<string>("NumeroClient") == num_Client) select x;

                // AsDataView turns the LINQ query into a DataView that the list can bind to.
                ltbImpaye.ItemsSource = query.AsDataView();
            }
            catch { }
        }

        /// <summary>
        /// Binds every invoice of the client to the history list.
        /// </summary>
        public void HistoriqueFacture(string num_Client)
        {
            try
            {
                // Newest invoice first; invoices without a DateFacturation come last.
                EnumerableRowCollection<DataRow> query = from x in mesFacture.AsEnumerable() where x.Field<string>("NumeroClient") == num_Client orderby x.Field<DateTime?>("DateFacturation") descending select x;

                ltbHistorique.ItemsSource = query.AsDataView();
            }
            catch { }
        }

        #endregion

        #region fonctions generales

        /// <summary>
        /// True only for text that int.Parse accepts. "  12" and "-5" pass, while "", "3.5" and
        /// "2147483648" return false.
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
        /// 'I' inserts from the form controls and 'D' deletes by the shown number, both in one
        /// transaction, and the tables are reloaded afterwards. Returns false, after the error
        /// box, when the statement fails.
        /// </summary>
        public bool ManipClient(char laManip)
        {
            try
            {
                // The connection, transaction and command all work on the same Conn, so it must be
                // closed when this starts.
                Conn.ConnectionString = StrConn;
                Conn.Open();
                OleDbTransaction trans = Conn.BeginTransaction();

                //tb_client
                string strUpdate = "";
                List<OleDbParameter> lesParametres = new List<OleDbParameter>();

                if (laManip == 'I')
                {
                    // The "-" written into the form is what gets inserted, just as
                    // tbPrenomClient_LostFocus does.
                    tbPrenomClient.Text = tbPrenomClient.Text != "" ? tbPrenomClient.Text : "-";//pr eviter les erreurs

                    // SexeClient is "" when neither box is ticked, for example for companies after
                    // cbRaisonSociale_LostFocus.
                    string genre = ckbM.IsChecked == true ? "M" : ckbF.IsChecked == true ? "F" : "";

                    // OleDb matches parameters by position, not by name, so the Add calls below
                    // must keep the exact order of this column list.
                    strUpdate = "insert into tb_Client(NumeroClient,NomClient,PrenomClient,RaisonSocialeClient,StatutClient,SexeClient,VilleClient,PaysClient,BPClient,AdresseLocalClient,AdresseFacturationClient,AdresseLivraisonClient,Tel1Client,Tel2Client,FaxClient,PortableClient,EmailClient,NumeroMarketing,ResponsableComD,Commercial,DateCreationClient,Observation) values(?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)";

                    lesParametres.Add(new OleDbParameter("@NumeroClient", tbNumeroClient.Text));
                    lesParametres.Add(new OleDbParameter("@NomClient", tbNomClient.Text));
                    lesParametres.Add(new OleDbParameter("@PrenomClient", tbPrenomClient.Text));
                    lesParametres.Add(new OleDbParameter("@RaisonSocialeClient", cbRaisonSociale.Text));
                    lesParametres.Add(new OleDbParameter("@StatutClient", cbStatut.Text));
                    lesParametres.Add(new OleDbParameter("@SexeClient", genre));
                    lesParametres.Add(new OleDbParameter("@VilleClient", tbVille.Text));
                    lesParametres.Add(new OleDbParameter("@PaysClient", tbPays.Text));
                    lesParametres.Add(new OleDbParameter("@BPClient", tbBP.Text));
                    lesParametres.Add(new OleDbParameter("@AdresseLocalClient", tbAdresseL.Text));
                    lesParametres.Add(new OleDbParameter("@AdresseFacturationClient", tbAdresseF.Text));
                    lesParametres.Add(new OleDbParameter("@AdresseLivraisonClient", tbAdresseLv.Text));
                    lesParametres.Add(new OleDbParameter("@Tel1Client", tbTel1.Text));
                    lesParametres.Add(new OleDbParameter("@Tel2Client", tbTel2.Text));
                    lesParametres.Add(new OleDbParameter("@FaxClient", tbFax.Text));
                    lesParametres.Add(new OleDbParameter("@PortableClient", tbGSM.Text));
                    lesParametres.Add(new OleDbParameter("@EmailClient", tbEmail.Text));
                    lesParametres.Add(new OleDbParameter("@NumeroMarketing", tbCodeMarketing.Text));
                    lesParametres.Add(new OleDbParameter("@ResponsableComD", tbResponCMD.Text));
                    lesParametres.Add(new OleDbParameter("@Commercial", cbCommercial.Text));
                    // A date of null gives "" through Nullable.ToString.
                    lesParametres.Add(new OleDbParameter("@DateCreationClient", dpDateCreation.SelectedDate.ToString()));
                    lesParametres.Add(new OleDbParameter("@Observation", tbObservation.Text));
                }

                if (laManip == 'D')
                {
                    // Deletes every row that has the shown number.
                    strUpdate = "delete from tb_Client where NumeroClient = ?";
                    lesParametres.Add(new OleDbParameter("@NumeroClient", tbNumeroClient.Text));
                }

                if (laManip == 'U')
                {
                    strUpdate = "";
                }

                // Runs whichever statement the branches above built, inside the transaction opened
                // at the start.
                OleDbCommand cmd = new OleDbCommand(strUpdate, Conn, trans);
                cmd.Parameters.AddRange(lesParametres.ToArray());
                cmd.ExecuteNonQuery();
                trans.Commit();

                // The connection is closed before ChargerClient opens it again, and the reload
                // moves the view to the last client.
                Conn.Close();
                ChargerClient();
                return true;
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la mise jour de la base de données. \nVérifiez vos données...", "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }


        /// <summary>
        /// Returns the number after lenum with the same number of digits, or "" after a message box
        /// when the number cannot be incremented.
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string result = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    // A purely numeric value keeps its width: "0041" gives "0042".
                    int number = int.Parse(lenum)+1;
                    result = number.ToString(new string('0', lenum.Length));
                }
                else
                {
                    // cmp counts the non-digit characters, and the code treats them as the prefix.
                    int cmp = 0;
                    int taillenum = lenum.Length;

                    foreach (var item in lenum)
                    {
                        if (!char.IsDigit(item))
                        {
                            cmp++;
                        }
                    }

                    // This assumes all non-digits come before the digits, as in "CL0041": cmp = 2,
                    // prefix "CL", 41 + 1 gives "CL0042", keeping the width. With "A1B2",
                    // "B2" fails to parse, the message shows and "" is returned.
                    result=lenum.Substring(0, cmp) + (int.Parse(lenum.Substring(cmp, taillenum - cmp))+1).ToString(new string('0', taillenum - cmp));
                }
                 
            }
            catch (Exception)
            {
                // Also reached for an empty number or one with no digits, such as "ABC": an empty
                // digit part fails to parse.
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return result;
        }

        #endregion

        #region gestion boutons

        /// <summary>
        /// Prepares a blank record for a new client. It computes the next number from the last
        /// client, then moves past the end and writes the kept values into the empty fields.
        /// </summary>
        private void btNouveauClient_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The last client in NumControle order supplies the number to increment, and its
                // commercial, city and country are carried over.
                myNav.MoveCurrentToLast();

                string lenum = IncrementNum(tbNumeroClient.Text);
                string comm = cbCommercial.Text;
                string ville = tbVille.Text;
                string pays = tbPays.Text;


                // Moving past the last item leaves no current client, so the bound fields go empty
                // and the values below become the only content.
                myNav.MoveCurrentToNext();


                codeModif = "A";

                // Setting the number also runs tbNumeroClient_TextChanged, which loads the (empty)
                // invoices and consignments for the new number.
                tbNumeroClient.Text = lenum;
                dpDateCreation.SelectedDate = DateTime.Today;
                cbCommercial.Text = comm;
                tbVille.Text = ville;
                tbPays.Text = pays;

                btEnregistrer.IsEnabled = true;
                // Resets the address latches so that typing the local address fills empty billing
                // and delivery fields again.
                _F = _L = false;
                ckbF.IsEnabled = true;
                ckbM.IsEnabled = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Enables saving the shown client's edits. btEnregistrer_Click then reads them from
        /// mesClient's modified rows.
        /// </summary>
        private void btModifClient_Click(object sender, RoutedEventArgs e)
        {
            codeModif = "M";
            btEnregistrer.IsEnabled = true;
            _F = _L = false;
        }

        /// <summary>
        /// After confirmation, deletes the client whose number is shown and reloads through
        /// ManipClient.
        /// </summary>
        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string leMess = "Voulez vous supprimer ce client ?";
            MessageBoxResult result = MessageBox.Show(leMess, "Facture+ : Suppression client", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                if (ManipClient('D'))
                {
                    leMess = "Client supprimé avec succès !!!";
                    MessageBox.Show(leMess, "Facture+ : Suppression client", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
        }

        private void btImporter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog OpenFileDialog = new Microsoft.Win32.OpenFileDialog();
                OpenFileDialog.Filter = "Image Files(*.xls;*.xlsx; *.txt)|*.xls;*.xlsx; *.txt";
                bool? reponse = OpenFileDialog.ShowDialog();
                if (reponse == true)
                {
                    MessageBox.Show("Un problème est survenu lors de l'importation de votre fichier !!!", "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors d'importation des données, vérifiez votre format ou faites vous aider par le centre technique de quatetor.", "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Walks the view from the first position until the shown number or name equals the search
        /// text, ignoring case. The client already shown is tested first.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            int x = -1, stop = mesClient.Rows.Count;

            if (tbRecherche.Text != "")
            {
                // The test reads the bound text boxes, so it relies on each move updating them
                // before the next pass.
                while (!(tbNumeroClient.Text.ToUpper() == tbRecherche.Text.ToUpper() || tbNomClient.Text.ToUpper() == tbRecherche.Text.ToUpper()))
                {
                    x++;

                    // With 3 clients and no match, positions 0, 1 and 2 are tried and x reaches 3.
                    // The view then moves past the end, leaving the fields empty, before the
                    // message shows.
                    if (x >= stop)
                    {
                        myNav.MoveCurrentToNext();
                        MessageBox.Show("Aucun client ne correspond à vos données de recherche !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        break;
                    }
                    else
                    {
                        myNav.MoveCurrentToPosition(x);
                    }
                }
            }
            else
            {
                MessageBox.Show("Saisissez un numéro ou un nom de client d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Moving before the first client empties the number field, and the empty field is used as
        /// the signal to return to the first client.
        /// </summary>
        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            if (tbNumeroClient.Text == "")
            {
                myNav.MoveCurrentToFirst();
            }
        }

        /// <summary>
        /// Same check at the other end: past the last client the view comes back to the last one.
        /// </summary>
        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            if (tbNumeroClient.Text == "")
            {
                myNav.MoveCurrentToLast();
            }
        }

        /// <summary>
        /// Opens the product window for the same user and closes this one.
        /// </summary>
        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            Produit Pdt = new Produit(_Lutilisateur);
            Pdt.Show();
            this.Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Returns focus to the main window before this one closes.
        /// </summary>
        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Activate();
            this.Close();
        }

        /// <summary>
        /// Prints the window itself as a visual, with the controls hidden by cacheImprime taken out
        /// of the print.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string leMess = "Voulez vous imprimer le visuel de ce client ?";
                MessageBoxResult result = MessageBox.Show(leMess, "Facture+ : Impression visual", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    PrintDialog ImprClient = new PrintDialog();
                    bool? monImp = ImprClient.ShowDialog();
                    if (monImp == true)
                    {
                        cacheImprime();
                        ImprClient.PrintVisual(this, "Impression client N°: " + tbNumeroClient.Text);
                        apresImprime();
                    }
                }
            }
            catch (Exception)
            {
                // Restores the controls if the dialog or the printing throws, so the window is not
                // left with hidden controls.
                apresImprime();
            }
        }

        /// <summary>
        /// Hides navigation, menus and action buttons for printing. apresImprime must show exactly
        /// the same controls again.
        /// </summary>
        private void cacheImprime()
        {
            wPanelManip.Visibility = System.Windows.Visibility.Hidden;
            wrapPanel1.Visibility = System.Windows.Visibility.Hidden;
            wrapPanel2.Visibility = System.Windows.Visibility.Hidden;
            imgFactureplus.Visibility = System.Windows.Visibility.Hidden;
            lbClient.Visibility = System.Windows.Visibility.Hidden;
            btAcceuil.Visibility = System.Windows.Visibility.Hidden;
            btQuitter.Visibility = System.Windows.Visibility.Hidden;
            lbRecharge.Visibility = System.Windows.Visibility.Hidden;
            btAide.Visibility = System.Windows.Visibility.Hidden;
            label13.Visibility = System.Windows.Visibility.Hidden;
            btImprimer.Visibility = System.Windows.Visibility.Hidden;
            btEnregistrer.Visibility = System.Windows.Visibility.Hidden;
            btListing.Visibility = System.Windows.Visibility.Hidden;
        }

        private void apresImprime()
        {
            wPanelManip.Visibility = System.Windows.Visibility.Visible;
            wrapPanel1.Visibility = System.Windows.Visibility.Visible;
            wrapPanel2.Visibility = System.Windows.Visibility.Visible;
            imgFactureplus.Visibility = System.Windows.Visibility.Visible;
            lbClient.Visibility = System.Windows.Visibility.Visible;
            btAcceuil.Visibility = System.Windows.Visibility.Visible;
            btQuitter.Visibility = System.Windows.Visibility.Visible;
            lbRecharge.Visibility = System.Windows.Visibility.Visible;
            btAide.Visibility = System.Windows.Visibility.Visible;
            label13.Visibility = System.Windows.Visibility.Visible;
            btImprimer.Visibility = System.Windows.Visibility.Visible;
            btEnregistrer.Visibility = System.Windows.Visibility.Visible;
            btListing.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// Saves according to codeModif: "M" pushes the modified client rows through MyAdapter, and
        /// "A" inserts the form through ManipClient.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "M")
                    {
                        string leMess = "Voulez vous porter les modifications sur ce client ?";
                        MessageBoxResult result = MessageBox.Show(leMess, "Facture+ : Modification client", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // The builder generates the update command from MyAdapter's
                            // SelectCommand, the client query left by ChargerClient.
                            OleDbCommandBuilder cmdBuilder = new OleDbCommandBuilder(MyAdapter);
                            if (dsClient.HasChanges(DataRowState.Modified) == true)
                            {
                                // Only modified rows are sent. When there are none, nothing is
                                // saved and no message shows.
                                tbL_change = mesClient.GetChanges(DataRowState.Modified);

                                if (tbL_change.HasErrors == false)
                                {
                                    MyAdapter.Update(tbL_change);
                                }
                                // Marks all rows unchanged, so the next save does not send these
                                // edits again.
                                dsClient.AcceptChanges();
                                string leMess1 = "Modification effectuée avec succès !!!";
                                MessageBox.Show(leMess1, "Facture+ : Modification client", MessageBoxButton.OK, MessageBoxImage.Asterisk);

                                btEnregistrer.IsEnabled = false;

                            }
                        }
                    }
                    if (codeModif == "A")
                    {
                        string leMess = "Voulez vous enregistrer ce client ?";
                        MessageBoxResult result = MessageBox.Show(leMess, "Facture+ : Nouveau client", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Number and name are required before inserting. The other fields may
                            // stay empty.
                            if (tbNumeroClient.Text != "" && tbNomClient.Text != "")
                            {
                                if (ManipClient('I'))
                                {
                                    leMess = "Client ajouté avec succès !!!";
                                    MessageBox.Show(leMess, "Facture+ : Nouveau client", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                    btEnregistrer.IsEnabled = false;
                                }

                            }
                            else
                            {
                                MessageBox.Show("Un client doit avoir un numéro et un nom au minimum", "Facture+ : Nouveau client", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Enregistrement client", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Clears the hint text the first time the search box gets focus. Later focus keeps what
        /// the user typed.
        /// </summary>
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            if (_rech == true)
            {
                tbRecherche.Text = "";
                _rech = false;
            }
        }

        /// <summary>
        /// Enter in the search box runs the same search as the button.
        /// </summary>
        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                btRechercher_Click(sender, e);
            }
        }

        /// <summary>
        /// Opens the invoicing window with the same credit, user and licence name, then closes this
        /// one.
        /// </summary>
        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {
            Window1 F = new Window1(_larechage, _Lutilisateur, _NomLicence);
            F.Show();
            this.Close();
        }

        /// <summary>
        /// Lists the employees as the choice of commercial. Once ItemsSource is set, the Clear call
        /// throws on later focus, and the empty catch keeps the existing source.
        /// </summary>
        private void cbCommercial_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbCommercial.Items.Clear();

                cbCommercial.ItemsSource = mesEmp.AsDataView();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the fixed list on each focus. Each entry puts a code padded to four characters
        /// before ": description", the layout that LieParam cuts with Substring(0, 4) and
        /// Substring(5).
        /// </summary>
        private void cbRaisonSociale_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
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
            catch (Exception) { }
        }

        /// <summary>
        /// Sex only applies to "PR  : Particulier", two spaces included. For any other choice the
        /// boxes are cleared and disabled and tbSex is emptied.
        /// </summary>
        private void cbRaisonSociale_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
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
            catch (Exception) { }
        }

        /// <summary>
        /// Rebuilds the fixed status list each time the box gets focus.
        /// </summary>
        private void cbStatut_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                cbStatut.Items.Clear();

                cbStatut.Items.Add("Aucun");
                cbStatut.Items.Add("Bronze");
                cbStatut.Items.Add("Argent");
                cbStatut.Items.Add("Or");
                cbStatut.Items.Add("Platinium");
                cbStatut.Items.Add("BlackList");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs whenever the number changes, whether through navigation or through each typed
        /// character, and reloads the three client lists for that number.
        /// </summary>
        private void tbNumeroClient_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // LieParam runs only on the first change, because the settings fields it reads are
                // not filled earlier.
                if (contParam)
                {
                    LieParam();
                    contParam = false;
                }

                FactureImpayer(tbNumeroClient.Text);
                HistoriqueFacture(tbNumeroClient.Text);
                Consigne_Client(tbNumeroClient.Text);

            }
            catch (Exception)
            { }
        }


        #endregion


        /// <summary>
        /// Keeps the billing and delivery addresses in step with the local address while they were
        /// empty. If billing is empty and "R" is typed, _F latches and billing follows every later
        /// keystroke, even once it is no longer empty.
        /// </summary>
        private void tbAdresseL_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                _F = tbAdresseF.Text == "" || _F == true;
                _L = tbAdresseLv.Text == "" || _L == true;
                
                tbAdresseF.Text = _F == true ? tbAdresseL.Text : tbAdresseF.Text;
                tbAdresseLv.Text = _L == true ? tbAdresseL.Text : tbAdresseLv.Text;
            }
            catch (Exception) { }
        }

        private void tbPrenomClient_LostFocus(object sender, RoutedEventArgs e)
        {
            tbPrenomClient.Text = tbPrenomClient.Text != "" ? tbPrenomClient.Text : "-";
        }

        /// <summary>
        /// tbSex and the two boxes keep each other in step. Ticking M sets tbSex to "M", and this
        /// handler then clears F, so only one box stays ticked.
        /// </summary>
        private void tbSex_TextChanged(object sender, TextChangedEventArgs e)
        {
            ckbM.IsChecked = tbSex.Text == "M" ? true : false;
            ckbF.IsChecked = tbSex.Text == "F" ? true : false;
        }

        private void ckbM_Checked(object sender, RoutedEventArgs e)
        {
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
            catch (Exception) { }
        }

        /// <summary>
        /// Reachable only when LieParam left the button enabled, that is with a credit above zero.
        /// </summary>
        private void btConsigne_Click(object sender, RoutedEventArgs e)
        {
            Consigne cg = new Consigne();
            cg.Show();
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            LesListings ls = new LesListings("c");
            ls.Show();
        }

    }
}
