/*
 * Maintains suppliers in an OLE DB database file: it loads the arrivals, parameters and suppliers
 * tables into one DataSet, binds the parameters to a header panel and the suppliers to an input
 * form, and uses the suppliers' default collection view as a record cursor. Navigation, search and
 * the "new" button move that cursor, and the handlers read the current record back through the
 * form's text boxes. A change of the supplier number box refreshes the arrivals history and, the
 * first time only, fills the header. Inserts and deletes go through ManipFournisseur with
 * positional parameters and then reload every table, while edits to bound rows are written back
 * through a command builder on the shared adapter. codeModif, set by the new and modify buttons,
 * decides what the save button does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Facture_
{
    public partial class Fournisseur : System.Windows.Window
    {
        /// <summary>
        /// Cursor over mesFournisseur, set only by ChargerFournisseur, so it stays null if the
        /// first load fails. Moving it before the first row or past the last leaves the number box
        /// empty, which the navigation handlers test for.
        /// </summary>
        ICollectionView myNav;
        /// <summary>
        /// _rech is true until the search box first gets focus, so its initial text is cleared only
        /// once. When _F is true, the second address copies the main address as it is typed. The
        /// new and modify buttons set it back to false.
        /// </summary>
        bool _rech = true; bool _F; bool _L;
        /// <summary>
        /// Shared by every load, insert and delete. Each of those opens it and must close it before
        /// the next one opens it again.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// After a load its SelectCommand is the suppliers query, and the command builder in
        /// btEnregistrer_Click derives its update commands from that query.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// The DataTable fields point into this DataSet and are re-pointed on every load.
        /// </summary>
        DataSet dsFournisseur = new DataSet();  DataTable mesArrivage = new DataTable();
        DataTable mesFournisseur = new DataTable(); DataTable mesParam = new DataTable();
        DataTable tbL_change = new DataTable();
        /// <summary>
        /// Makes LieParam run only on the first change of the number box, after the parameter panel
        /// has its data context.
        /// </summary>
        private bool contParam = true;
        /// <summary>
        /// codeModif is "" before any choice, "A" after the new button and "M" after the modify
        /// button. _larechage is the recharge credit handed in by the caller.
        /// </summary>
        string codeModif = ""; int _larechage;
        /// <summary>
        /// Points to the file bdfbz in the application's base directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=<db-password>;";
        lesUsers _Lutilisateur = new lesUsers(); string _NomLicence = "";
        

 #region "Constructeurs" +
        /// <summary>
        /// InitializeComponent must come first, because the load sets DataContext on panels built
        /// by the markup.
        /// </summary>
        public Fournisseur(int _threcharge, lesUsers _UserEncours, string Nomlicence)
        {
            InitializeComponent();
            lbDateJour.Content = System.DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            _NomLicence = Nomlicence;
            ChargerFournisseur();
        }

        /// <summary>
        /// Same as the other constructor, except that _NomLicence stays "". That empty name is then
        /// passed on to Produit and BonCommande.
        /// </summary>
        public Fournisseur(int _threcharge, lesUsers _UserEncours)
        {
            InitializeComponent();
            lbDateJour.Content = System.DateTime.Today;
            _larechage = _threcharge;
            _Lutilisateur = _UserEncours;
            ChargerFournisseur();
        }
#endregion

        #region "Méthodes" +
        /// <summary>
        /// Builds the company header from text boxes bound to mesParam (tblogo, tbNomS and so on),
        /// so it needs ChargerFournisseur to have set wpParam's data context first.
        /// </summary>
        public void LieParam()
        {
            //Lien vers le logo
            try
            {
                // If the stored logo path cannot be turned into an image, the catch shows the
                // bundled placeholder and tells the user to update the settings.
                imgLogo.Source = new BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
            }
            catch (Exception)
            {
                imgLogo.Source = new BitmapImage(new Uri("Resources\\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            // Any exception while filling the labels stops at that point, so labels that come
            // later keep their previous content.
            try
            {
                //Remplissage du Nom de la société
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                // The legal form that follows is split at fixed positions. The first four
                // characters go in the label and the text from index 5 goes in the tooltip. For
                // example, "SA  : Société Anonyme" gives "SA  " and " Société Anonyme".
                lbNomSociete.Content = tbNomS.Text.ToUpper();

                //decomposition de la raison sociale
                if (tbRaisonS.Text != "") { lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length)); lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : ""; }

                // Each optional part carries its own leading ", ", so an empty field leaves no
                // stray separator. With only a fax of "123", the phone line reads "Tel : <tel1>,
                // Fax : 123".
                String tstGsms = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                String tstFaxs = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                String tstEmails = tbEmailS.Text != "" ? ", Email : " + tbEmailS.Text : "";

                //remplissage de l'adresse
                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + tstEmails;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + tstGsms + tstFaxs;
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;
                lbCompteBank.Content = "Compte Bank : " + tbBank.Text;

                //Remplissage des crédits éditables
                lbRecharge.Content = "Crédit recharge : " + _larechage;
                // A credit of zero or less disables the purchase-order button. Nothing in this
                // window enables it again.
                if (_larechage <= 0) { btBonCmd.IsEnabled = false; }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Reloads all three tables from the database. It runs at construction and after each
        /// successful insert or delete.
        /// </summary>
        public void ChargerFournisseur()
        {
            try
            {
                // The row whose number is '--' is never loaded, so it can't be shown, searched or
                // deleted here.
                String leSelectFournisseur = "select * from tb_Fournisseur where NumeroFournisseur <> '--'; ";
                String leSelectArrivage = " select * from tb_Arrivage; ";
                String leSelctparam = "select * from tb_Param; ";
                Conn.ConnectionString = StrConn;
                // Clearing before the fills keeps repeated reloads from appending duplicate rows
                // to the tables that already exist in the DataSet.
                Conn.Open(); dsFournisseur.Clear(); dsFournisseur.Relations.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(leSelectArrivage, Conn); MyAdapter.Fill(dsFournisseur, "tb_Arrivage");
                mesArrivage = dsFournisseur.Tables["tb_Arrivage"];
                MyAdapter.SelectCommand = new OleDbCommand(leSelctparam, Conn);
                MyAdapter.Fill(dsFournisseur, "tb_Param"); mesParam = dsFournisseur.Tables["tb_Param"];
                // The suppliers query has to be the last one set on MyAdapter, because the command
                // builder used for edits reads it.
                MyAdapter.SelectCommand = new OleDbCommand(leSelectFournisseur, Conn);
                MyAdapter.Fill(dsFournisseur, "tb_Fournisseur"); mesFournisseur = dsFournisseur.Tables["tb_Fournisseur"];
                Conn.Close();
                wpParam.DataContext = mesParam; wpFournisseur.DataContext = mesFournisseur;
                // The cursor always starts on the last supplier row. btNouveauFournisseur_Click
                // counts on that row's number being the base for the next one.
                myNav = CollectionViewSource.GetDefaultView(mesFournisseur); myNav.MoveCurrentToLast();
            }
            catch (Exception)
            {
                // On failure the tables keep whatever rows they already held, and the bindings are
                // not refreshed.
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Filters the arrivals already in memory; it does not query the database. If the query
        /// throws, for example on a column or type mismatch, ItemsSource is not assigned and the
        /// list keeps its previous content.
        /// </summary>
        public void HistoriqueArrivage(String num_Fournisseur)
        {
            try
            {
                // Newest arrival first; arrivals without a DateArrivage come last.
                var historique = from F in mesArrivage.AsEnumerable()
                                 where F.Field<String>("NumeroFournisseur") == num_Fournisseur
                                 orderby F.Field<DateTime?>("DateArrivage") descending
                                 select F;
                ltbHistorique.ItemsSource = historique.AsDataView();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Anything Int32.Parse rejects makes this false: letters, an empty string, null, or a
        /// value outside the int range. Parse's default style still accepts surrounding spaces and
        /// a leading sign, so "-5" returns true.
        /// </summary>
        public Boolean IsNumeric(String leString)
        {
            try
            {
                Int32.Parse(leString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 'I' inserts the form as a new supplier and 'D' deletes the one whose number is in the
        /// box. On success it commits, closes the connection and reloads before returning true.
        /// </summary>
        public Boolean ManipFournisseur(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open(); OleDbTransaction LaTransaction = Conn.BeginTransaction();
                String lecommandeT = "";
                List<object> lesParams = new List<object>();
                if (laManip == 'I')
                {
                    //preparation des variable avant insertion - partieA (04)
                    String tstNum = tbNumeroFournisseur.Text;
                    String tstNom = tbNomFournisseur.Text;
                    String tstPrenom = tbPrenomFournisseur.Text;
                    tstPrenom = tstPrenom == "" ? "-" : tstPrenom; //Il faut obligatoirement ce champs rempli ou un tiret

                    //preparation des variable avant insertion - partieB (07)
                    String tstSexe = ckbM.IsChecked == true ? "M" : ckbF.IsChecked == true ? "F" : "";
                    String tstRaisosoc = cbRaisonSociale.Text;
                    String tstStatut = cbStatut.Text;
                    String tstBP = tbBP.Text;
                    String tstVille = tbVille.Text;
                    String tstPays = tbPays.Text;

                    //preparation des variable avant insertion - partieC (12)
                    String tstAdr = tbAdresseL.Text;
                    String tstAdrsc = tbAdresseSC.Text;
                    String tstTel1 = tbTel1.Text;
                    String tstTel2 = tbTel2.Text;
                    String tstTelG = tbGSM.Text;
                    String tstFax = tbFax.Text;
                    String tstEmail = tbEmail.Text;
                    String tstWeb = tbWeb.Text;
                    String tstBank = tbBanK.Text;
                    // An empty date goes in as DBNull. Otherwise the DatePicker's display text is
                    // sent as it is, and the provider converts it.
                    object tstDate = dpDateCreation.Text == "" ? (object)DBNull.Value : dpDateCreation.Text;
                    String tstObs = tbObservation.Text;

                    //Insertion du Fournisseur
                    lecommandeT = "insert into tb_Fournisseur(NumeroFournisseur, NomFournisseur, PrenomFournisseur, SexeFournisseur, RaisonSocialeFournisseur, StatutFournisseur, BPFournisseur, VilleFournisseur, PaysFournisseur, AdresseFournisseur, AdresseSCFournisseur, Tel1Fournisseur, Tel2Fournisseur, Portable1Fournisseur, Fax1Fournisseur, Email1Fournisseur, WebFournisseur, CompteBanKFournisseur, DateCreationFournisseur, Observation ) values (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?,?);";
                    // OleDb binds by position only, so these 20 values must stay in the same order
                    // as the 20 columns and '?' marks above.
                    lesParams.AddRange(new object[] { tstNum, tstNom, tstPrenom, tstSexe, tstRaisosoc, tstStatut, tstBP, tstVille, tstPays, tstAdr, tstAdrsc, tstTel1, tstTel2, tstTelG, tstFax, tstEmail, tstWeb, tstBank, tstDate, tstObs });
                }
                // Deletes the supplier that is current on the form, identified by the number box.
                if (laManip == 'D') { lecommandeT = "delete from tb_Fournisseur where NumeroFournisseur = ?"; lesParams.Add(tbNumeroFournisseur.Text); }
                if (laManip == 'U') { lecommandeT = ""; }
                OleDbCommand LaCommande = new OleDbCommand(lecommandeT, Conn, LaTransaction);
                foreach (object leParam in lesParams) { LaCommande.Parameters.AddWithValue("?", leParam); }
                // If anything throws before this point, Commit is never reached and the catch
                // below runs.
                LaCommande.ExecuteNonQuery(); LaTransaction.Commit();
                // The connection must be closed before ChargerFournisseur, because that method
                // opens the same connection again.
                Conn.Close(); ChargerFournisseur(); return true;
            }
            catch (Exception)
            {
                // The caller gets false and shows no success message.
                Conn.Close(); MessageBox.Show("Erreur survenue lors de la mise jour de la base de données. \nVérifiez vos données...", "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Error); return false;
            }
        }

        /// <summary>
        /// Returns the next number after lenum, or "" after showing a message when the format can't
        /// be incremented.
        /// </summary>
        public String IncrementNum(String lenum)
        {
            String returnNum = "";
            try
            {
                // Zero padding keeps the width. "0099" becomes 100, formatted with "0000" as
                // "0100". "999" becomes "1000", one digit wider. An empty lenum is not numeric,
                // reaches the branch below, and int.Parse("") sends it to the catch.
                if (IsNumeric(lenum)) { int num = int.Parse(lenum) + 1; returnNum = num.ToString(new string('0', lenum.Length)); }
                else 
                {
                    int cpt = 0; int lalong = lenum.Length;
                    foreach (Char c in lenum) { if (!Char.IsDigit(c)) { cpt++; } }
                    // Counts every non-digit as prefix, so this expects letters first and digits
                    // after. "FR009" gives cpt 2 and returns "FR010", keeping the width. Any
                    // other layout makes int.Parse throw, and "" is returned after the message.
                    returnNum = lenum.Substring(0, cpt) + (int.Parse(lenum.Substring(cpt, (lalong - cpt))) + 1).ToString(new string('0', lalong - cpt));
                }
            }
            catch (Exception) { MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Error); }
            return returnNum;
        }
        #endregion

        #region "Click Boutons" +
        /// <summary>
        /// Reads the last row's number, city and country, then moves past the end so that no
        /// existing row is current. The number box then gets the incremented value, with today's
        /// date and the carried-over city and country.
        /// </summary>
        private void btNouveauFournisseur_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                myNav.MoveCurrentToLast(); String num = IncrementNum(tbNumeroFournisseur.Text); String ville = tbVille.Text; String pays = tbPays.Text;
                myNav.MoveCurrentToNext();
                codeModif = "A"; tbNumeroFournisseur.Text = num; dpDateCreation.SelectedDate = DateTime.Today; tbVille.Text = ville;
                tbPays.Text = pays; btEnregistrer.IsEnabled = true; _F = false; _L = false;
                ckbF.IsEnabled = true; ckbM.IsEnabled = true;
            }
            catch (Exception) {  }
        }

        /// <summary>
        /// Only sets the mode. The user's edits go into the bound row and are saved by
        /// btEnregistrer_Click.
        /// </summary>
        private void btModifFournisseur_Click(object sender, RoutedEventArgs e)
        {
            codeModif = "M"; btEnregistrer.IsEnabled = true; _F = false; _L = false;
        }

        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            String msge = "Voulez vous supprimer cet acquereur ?";
            MessageBoxResult result = MessageBox.Show(msge, "Facture+ : Suppression acquereur", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // The success message appears only when ManipFournisseur returns true; the reload
                // has already happened inside it.
                if (ManipFournisseur('D'))
                {
                    String msg = "Fournisseur supprimé avec succès !!!";
                    MessageBox.Show(msg, "Facture+ : Suppression acquereur", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        private void btImporter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();
                openFileDialog1.Filter = "Image Files(*.xls;*.xlsx; *.txt)|*.xls;*.xlsx; *.txt";
                if ((bool)openFileDialog1.ShowDialog())
                {
                    MessageBox.Show("Un problème est survenu lors de l'importation de votre fichier !!!", "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception) { MessageBox.Show("Erreur survenue lors d'importation des données, vérifiez votre format ou faites vous aider par le centre technique de quatetor.", "Facture+ : Import", MessageBoxButton.OK, MessageBoxImage.Error); }
        }

        /// <summary>
        /// Moves the cursor from position 0 upward until the number or the name in the form equals
        /// the search text, ignoring case. Only an exact match counts. If the current row already
        /// matches, the cursor does not move. With 3 rows and no match, positions 0 to 2 are tried,
        /// j reaches 3, and the cursor moves on before the message.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            int j = -1; //Nous recherchons à partir du premier qui se trouve sur le 0 donc la ligne 1 immediatement
            int limite = mesFournisseur.Rows.Count; //définition de la limite de recherche
            if (tbRecherche.Text != "")
            {
                // The loop condition reads the text boxes, so it relies on them updating as soon
                // as the cursor moves.
                while (tbNumeroFournisseur.Text.ToUpper() != tbRecherche.Text.ToUpper() && tbNomFournisseur.Text.ToUpper() != tbRecherche.Text.ToUpper())
                {
                    j += 1;
                    if (j >= limite) { myNav.MoveCurrentToNext(); MessageBox.Show("Aucun acquereur ne correspond à vos données de recherche !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation); return; }
                    myNav.MoveCurrentToPosition(j);
                }
            }
            else { MessageBox.Show("Saisissez un numéro ou un nom de Fournisseur d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation); }
        }

        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToPrevious();
            // Moving before the first row empties the number box, so the cursor snaps back to the
            // first row.
            if (tbNumeroFournisseur.Text == "") { myNav.MoveCurrentToFirst(); }
        }

        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            myNav.MoveCurrentToNext();
            // Same guard at the other end, using the last row.
            if (tbNumeroFournisseur.Text == "") { myNav.MoveCurrentToLast(); }
        }

        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            // Passes the credit, user and licence name on to the products window, then closes this
            // one.
            Produit nav = new Produit(_larechage, _Lutilisateur, _NomLicence); nav.Show(); this.Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            App.Current.MainWindow.Activate(); Close();
        }

        /// <summary>
        /// Prints the whole window with the navigation and action controls hidden. Both the success
        /// path and the catch restore them.
        /// </summary>
        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                String msge = "Voulez vous imprimer le visuel de cet acquereur ?";
                MessageBoxResult result = MessageBox.Show(msge, "Facture+ : Impression visual", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    PrintDialog printDialog = new PrintDialog();
                    if ((bool)printDialog.ShowDialog())
                    {
                        cacheImprime();
                        printDialog.PrintVisual(this, "Impression acquereur N°: " + tbNumeroFournisseur.Text);
                        apresImprime();
                    }
                }
            }
            catch (Exception) { apresImprime(); }
        }
        /// <summary>
        /// Must hide the same controls that apresImprime shows again, or some will stay hidden
        /// after printing.
        /// </summary>
        private void cacheImprime()
        {
            wPanelManip.Visibility = Visibility.Hidden;
            wrapPanel1.Visibility = Visibility.Hidden;
            wrapPanel2.Visibility = Visibility.Hidden;
            imgFactureplus.Visibility = Visibility.Hidden;
            lbFournisseur.Visibility = Visibility.Hidden;
            btAcceuil.Visibility = Visibility.Hidden;
            btQuitter.Visibility = Visibility.Hidden;
            lbRecharge.Visibility = Visibility.Hidden;
            btAide.Visibility = Visibility.Hidden;
            label13.Visibility = Visibility.Hidden;
            btImprimer.Visibility = Visibility.Hidden;
            btEnregistrer.Visibility = Visibility.Hidden;
        }
        private void apresImprime()
        {
            wPanelManip.Visibility = Visibility.Visible;
            wrapPanel1.Visibility = Visibility.Visible;
            wrapPanel2.Visibility = Visibility.Visible;
            imgFactureplus.Visibility = Visibility.Visible;
            lbFournisseur.Visibility = Visibility.Visible;
            btAcceuil.Visibility = Visibility.Visible;
            btQuitter.Visibility = Visibility.Visible;
            lbRecharge.Visibility = Visibility.Visible;
            btAide.Visibility = Visibility.Visible;
            label13.Visibility = Visibility.Visible;
            btImprimer.Visibility = Visibility.Visible;
            btEnregistrer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// codeModif is not reset after a save. The save button is disabled instead, until new or
        /// modify is pressed again.
        /// </summary>
        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (codeModif != "")
                {
                    if (codeModif == "M")
                    {
                        String msge = "Voulez vous porter les modifications sur cet acquereur ?";
                        MessageBoxResult result = MessageBox.Show(msge, "Facture+ : Modification acquereur", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Builds update commands for MyAdapter from its current SelectCommand,
                            // the suppliers query.
                            OleDbCommandBuilder lacb = new OleDbCommandBuilder(MyAdapter);
                            if (dsFournisseur.HasChanges(DataRowState.Modified))
                            {
                                // GetChanges returns a separate table of modified rows, and that
                                // copy is what gets written. AcceptChanges then marks the original
                                // rows as unchanged. With no modified rows, nothing is written and
                                // no message is shown.
                                tbL_change = this.mesFournisseur.GetChanges(DataRowState.Modified);
                                if (!tbL_change.HasErrors) { MyAdapter.Update(tbL_change); }
                                dsFournisseur.AcceptChanges(); String msg = "Modification effectuée avec succès !!!";
                                MessageBox.Show(msg, "Facture+ : Modification acquereur", MessageBoxButton.OK, MessageBoxImage.Information);
                                btEnregistrer.IsEnabled = false;
                            }
                        }
                    }
                    if (codeModif == "A")
                    {
                        String msge = "Voulez vous enregistrer cet acquereur ?";
                        MessageBoxResult result = MessageBox.Show(msge, "Facture+ : Nouveau acquereur", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Only the number and the name are required. Every other field may be
                            // empty, and an empty first name becomes "-" in ManipFournisseur.
                            if (tbNumeroFournisseur.Text != "" && tbNomFournisseur.Text != "")
                            {
                                if (ManipFournisseur('I'))
                                {
                                    String msg = "Fournisseur ajouté avec succès !!!";
                                    MessageBox.Show(msg, "Facture+ : Nouveau acquereur", MessageBoxButton.OK, MessageBoxImage.Information);
                                    btEnregistrer.IsEnabled = false;
                                }
                            }
                            else 
                            { 
                                MessageBox.Show("Un acquereur doit avoir un numéro et un nom au minimum", "Facture+ : Nouveau acquereur", MessageBoxButton.OK, MessageBoxImage.Error); 
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Shows the exception text itself, unlike the fixed messages used elsewhere.
                MessageBoxResult result = MessageBox.Show(ex.Message, "Facture+ : Enregistrement acquereur", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion


        #region "Janvier 2016" +
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the search box's initial text on the first focus only, so later searches keep
            // what the user typed.
            if (_rech) { tbRecherche.Text = ""; _rech = false; }
        }

        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter in the search box runs the same search as the button.
            if (e.Key == System.Windows.Input.Key.Return) { btRechercher_Click(sender, e); }
        }

        private void btFacturation_Click(object sender, RoutedEventArgs e)
        {
        }

        private void cbCommercial_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilt on every focus. Each entry puts a code, padded to four characters, before the
        /// ':' at index 4.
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

        private void cbRaisonSociale_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sex applies only to the exact text "PR  : Particulier", with two spaces. For any
                // other text, both check boxes are cleared and disabled and tbSex is emptied.
                if (cbRaisonSociale.Text != "PR  : Particulier") { ckbF.IsChecked = false; ckbM.IsChecked = false; ckbF.IsEnabled = false; ckbM.IsEnabled = false; tbSex.Text = ""; }
                else { ckbF.IsEnabled = true; ckbM.IsEnabled = true; }
            }
            catch (Exception) { }
        }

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
        #endregion

        #region "Automatismes" +
        /// <summary>
        /// Serves as the hook for a change of the current supplier. It fills the header once, then
        /// refreshes the history for the new number each time.
        /// </summary>
        private void tbNumeroFournisseur_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (contParam) { LieParam(); contParam = false; }
                HistoriqueArrivage(tbNumeroFournisseur.Text);
            }
            catch (Exception) { }
        }
        #endregion

        private void tbAdresseL_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // _F becomes true once the second address is empty and then stays true. From then
                // on every change to the main address is copied into the second one. If the user
                // filled the second address first, it is left untouched.
                _F = tbAdresseSC.Text == "" ? true : _F;
                tbAdresseSC.Text = _F ? tbAdresseL.Text : tbAdresseSC.Text;
            }
            catch (Exception) { }
           
        }

        

        private void tbPrenomFournisseur_LostFocus(object sender, RoutedEventArgs e)
        {
            // Writes a "-" into an empty first name when the box loses focus, the same default
            // ManipFournisseur uses on insert.
            tbPrenomFournisseur.Text = tbPrenomFournisseur.Text != "" ? tbPrenomFournisseur.Text : "-";
        }

        private void tbSex_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any value other than "M" or "F" unchecks both boxes. Checking one box sets tbSex,
            // which comes back here and unchecks the other, so at most one stays checked.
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
                // Unlike cbRaisonSociale_LostFocus, this only enables or disables the check boxes.
                // It does not clear them or tbSex.
                if (cbRaisonSociale.Text != "PR  : Particulier") { ckbF.IsEnabled = false; ckbM.IsEnabled = false; }
                else { ckbF.IsEnabled = true; ckbM.IsEnabled = true; }
            }
            catch (Exception) { }
        }

        private void btBonCmd_Click(object sender, RoutedEventArgs e)
        {
            // The purchase-order window receives only the licence name, and this window closes.
            BonCommande b = new BonCommande(_NomLicence);
            b.Show();
            Close();
        }

        private void btListing_Click(object sender, RoutedEventArgs e)
        {
            // Opens a listing window with "f" while this window stays open.
            LesListings l = new LesListings("f"); l.Show();
        }
}}
