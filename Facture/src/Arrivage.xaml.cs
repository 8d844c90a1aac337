/*
 * Records goods arrivals from suppliers, each with a grid of article lots, in an Access database
 * reached through the ACE OLE DB provider, and keeps each article's stock in step with those lots.
 * ChargerDB fills one shared DataSet with arrivals, lots, suppliers and parameters.
 * RechercheArrivage shows one arrival read-only from those cached tables, while NouvelArrivage and
 * ModificationArrivage load an editable lot table and set _manip to 'I' or 'U'. Saving or deleting
 * goes through ManipArrivage, which opens one transaction, writes or deletes the tb_Arrivage row,
 * then hands that transaction to MiseAJourQuantite to write the lots and stock and to commit or
 * roll back. _numReference carries the stored reference across edits so UPDATE and DELETE still
 * find the original row.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Facture_
{
    public partial class Arrivage : Window
    {
        #region PUBLIC ATTRIBUTES

        /// <summary>
        /// One connection shared by every database method here; each sets its connection string,
        /// opens it and closes it again before returning, on the error paths too. MiseAJourQuantite
        /// is the exception: it opens nothing and runs on the connection ManipArrivage left open.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Set by ManipArrivage when it begins a transaction and read by MiseAJourQuantite, which
        /// commits or rolls it back. Every command run while it is pending is given it, since
        /// commands on a connection with a pending local transaction must carry that transaction.
        /// </summary>
        OleDbTransaction _transact;
        /// <summary>
        /// Reused for every query; each load swaps its SelectCommand before calling Fill.
        /// </summary>
        OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Holds every table loaded here under its own name. Fill adds rows to a table of the same
        /// name when it is already present, so each reload clears its target first to avoid doubled
        /// rows.
        /// </summary>
        DataSet dsArrivage = new DataSet();
        DataTable mesArrivage = new DataTable();
        DataTable mesLotsArrivage = new DataTable();
        DataTable mesFournisseurs = new DataTable();
        DataTable mesParam = new DataTable();
        /// <summary>
        /// Editable lot rows bound to the grid for a new or edited arrival. After the first load it
        /// is the "_newLot" table of dsArrivage, and MiseAJourQuantite reads its rows to write the
        /// lots.
        /// </summary>
        DataTable newLotArrivage = new DataTable();
        /// <summary>
        /// Snapshot of the lots stored for the arrival being edited, loaded by
        /// ModificationArrivage. MiseAJourQuantite compares it with the edited grid to get old
        /// quantities and to find lots the user removed.
        /// </summary>
        DataTable updateTampon = new DataTable();
        /// <summary>
        /// The database is the file bdfbz in the application's base directory, opened through the
        /// ACE 12.0 OLE DB provider.
        /// </summary>
        public string StrConn = @"Provider=Microsoft.ACE.OLEDB.12.0;Data source="
                + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
        /// <summary>
        /// Reference of the arrival as stored, captured before the user edits the reference box;
        /// empty means none is remembered and the box text is used instead.
        /// </summary>
        string _numReference = "";
        /// <summary>
        /// 'I' for insert, 'U' for update, 'D' for delete; the save button acts only on 'I' and
        /// 'U'.
        /// </summary>
        char _manip = 'I';
        /// <summary>
        /// Set by NouvelArrivage so that the first focus on the grid selects its first row, once.
        /// </summary>
        bool gridFoc;
        /// <summary>
        /// Row index the cursor moves to after the last column of a row is left.
        /// </summary>
        int _indexAjout;
        /// <summary>
        /// Stays true until the logo loads, so LieParam loads it only once and tries again on a
        /// later call after a failure.
        /// </summary>
        bool alertLogo = true;
        /// <summary>
        /// Lets tbNomS_TextChanged run LieParam a single time; RechercheArrivage also turns it off.
        /// </summary>
        bool contParam = true;
        /// <summary>
        /// Result text set by ManipArrivage and MiseAJourQuantite and shown by the click handlers
        /// after each save or delete.
        /// </summary>
        string msgManip = "";
        public int _larechage;
        lesUsers _Lutilisateur = new lesUsers();
        string _lecourier;
        string _letefon;
        string _leimail;
        #endregion

        #region CONSTRUCTEUR
        /// <summary>
        /// Takes a value that is passed on unchanged to the supplier and product windows, and the
        /// current user, also passed on; the data is loaded at once.
        /// </summary>
        public Arrivage(int _threcharge, lesUsers _UserEncours)
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;

            _larechage = _threcharge;

            _Lutilisateur = _UserEncours;

            ChargerDB();
        }

        /// <summary>
        /// Without a user, the new-arrival, modify, add-supplier and product buttons are disabled,
        /// so no new or modified arrival can be started and the supplier and product windows cannot
        /// be opened from here. The value passed to other windows is set to 100.
        /// </summary>
        public Arrivage()
        {
            InitializeComponent();
            lbDateJour.Content = DateTime.Today;
            ChargerDB();
            btNouvelArrivage.IsEnabled = false;
            btModifArrivage.IsEnabled = false;
            btAjoutFournisseur.IsEnabled = false;
            btProduit.IsEnabled = false;
            _larechage = 100;
        }
        #endregion

        #region GESTION OBJETS
        /// <summary>
        /// Fills the header from the parameter boxes bound to tb_Param: logo, company name, legal
        /// form, address, phones and registration numbers. Two separate try blocks keep a logo that
        /// fails to load from stopping the text labels.
        /// </summary>
        public void LieParam()
        {
            try
            {
                if (alertLogo)
                {
                    imgLogo.Source = new BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
                    alertLogo = false;
                }
            }
            catch (Exception)
            {
                // The logo path in tblogo failed to load, so a bundled image is shown and the user
                // is told to set the path again. alertLogo stays true, so a later call tries the
                // path again.
                imgLogo.Source = new BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            try
            {
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();
                if (tbRaisonS.Text != "")
                {
                    // The first four characters become the label and the text after the separator
                    // at index 4 becomes the tooltip. For example, "ABCD XYZ" gives "ABCD" and
                    // "XYZ". A text of five characters or fewer gets no tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }


                // Each optional contact part, with its leading comma, is added only when its box
                // has text, so an empty fax box gives "Tel : 123" with no trailing ", Fax : ".
                string tttel2 = tbGSMS.Text != "" ? (", GMS : " + tbGSMS.Text) : "";
                string tttelf = tbFaxS.Text != "" ? (", Fax : " + tbFaxS.Text) : "";
                string tttemail = tbEmailS.Text != "" ? (", Email : " + tbEmailS.Text) : "";
                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + tttemail;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + tttel2 + tttelf;

                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;

                // Unlike the labels above, these three strings always include the fax label and
                // the separators, even when the boxes are empty.
                _lecourier = "BP : " + tbBPS.Text + ", " + tbVilleS.Text + " - " + tbPaysS.Text;
                _letefon = "Tel : " + tbTel1S.Text + ", Fax : " + tbFaxS.Text;
                _leimail = "Email : " + tbEmailS.Text;
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Loads all four tables during one open of the connection, then binds the parameter panel
        /// and the supplier combo. Any failure closes the connection and shows a single message,
        /// leaving the tables filled only as far as the loads got.
        /// </summary>
        public void ChargerDB()
        {
            try
            {
                string requetSql = " select * from tb_Arrivage; ";
                string requetSql_2 = " select * from tb_LotArticle; ";
                string requetSql_3 = " select * from R_Fournisseur order by NumeroFournisseur; ";
                string requetSql_4 = "select * from tb_Param; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();

                // Empties every table in the DataSet, including "_newLot", so the grid bound to it
                // empties too, and the Fill calls below do not append to old rows.
                dsArrivage.Clear();
                // The combo is detached here and bound again only after every Fill has succeeded;
                // on failure it stays detached.
                cbFournisseur.ItemsSource = null;

                MyAdapter.SelectCommand = new OleDbCommand(requetSql, Conn);
                MyAdapter.Fill(dsArrivage, "tb_Arrivage");
                mesArrivage = dsArrivage.Tables["tb_Arrivage"];

                MyAdapter.SelectCommand = new OleDbCommand(requetSql_2, Conn);
                MyAdapter.Fill(dsArrivage, "tb_LotsArrivage");
                mesLotsArrivage = dsArrivage.Tables["tb_LotsArrivage"];

                MyAdapter.SelectCommand = new OleDbCommand(requetSql_3, Conn);
                MyAdapter.Fill(dsArrivage, "tb_Fournisseur");
                mesFournisseurs = dsArrivage.Tables["tb_Fournisseur"];

                MyAdapter.SelectCommand = new OleDbCommand(requetSql_4, Conn);
                MyAdapter.Fill(dsArrivage, "tb_Param");
                mesParam = dsArrivage.Tables["tb_Param"];

                Conn.Close();

                wpParam.DataContext = mesParam;
                cbFournisseur.ItemsSource = mesFournisseurs.AsDataView();
            }
            catch (Exception)
            {
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        #region AUTO INCREMENT ET DECREMENT
        /// <summary>
        /// Gives the reference that follows lenum and keeps its width with leading zeros. An
        /// all-digit text is increased as a whole. Otherwise the count of non-digit characters is
        /// taken as the length of a text prefix and the rest as the number. On any parse failure
        /// the user is told and an empty string is returned.
        /// </summary>
        public string IncrementNum(string lenum)
        {
            string numMiseJour = "";
            string zero = "";
            try
            {
                // All digits: "0042" builds the format "0000" and gives "0043"; "99" gives "100",
                // since the format pads but never cuts.
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        zero += "0";
                    }

                    int varTampon = int.Parse(lenum) + 1;
                    numMiseJour = varTampon.ToString(zero);
                }
                else
                {
                    // Non-digits are counted wherever they stand but are taken to be the prefix:
                    // "ARR007" counts 3, keeps "ARR", parses "007" and gives "ARR008". In "A1B2"
                    // the count is 2, the prefix taken is "A1", and parsing "B2" throws into the
                    // catch.
                    int nbCaractere = 0;
                    int taillenum = lenum.Length;

                    foreach (char car in lenum)
                    {
                        if (!Char.IsDigit(car))
                        {
                            nbCaractere++;
                        }
                    }

                    for (int g = 0; g < (lenum.Length - nbCaractere); g++)
                    {
                        zero += "0";
                    }

                    numMiseJour = lenum.Substring(0, nbCaractere)
                                         + (int.Parse(lenum.Substring(nbCaractere, taillenum - nbCaractere)) + 1).ToString(zero);

                }
            }
            catch (Exception)
            {
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return numMiseJour;
        }

        /// <summary>
        /// True when int.Parse accepts the text with the current culture, so a sign or surrounding
        /// spaces pass, while a decimal point or a value beyond the int range fails.
        /// </summary>
        public bool IsNumeric(string leString)
        {
            try
            {
                int i = int.Parse(leString);
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Turns a quantity written with a dot into a number literal for SQL. It parses with the
        /// invariant culture and writes back in round-trip form, so "12.50" becomes "12.5" and
        /// "1e3" becomes "1000". Text that is not a number throws, and the caller's catch handles
        /// it.
        /// </summary>
        private static string NombreSql(string valeur)
        {
            return double.Parse(valeur, NumberStyles.Float, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Mirrors IncrementNum for the previous reference: "0043" gives "0042" and "ARR008" gives
        /// "ARR007". On failure the user is pointed to a search and an empty string is returned.
        /// </summary>
        public string DecrementNum(string lenum)
        {
            string numMiseJour = "";
            string zero = "";
            try
            {
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        zero += "0";
                    }

                    int varTampon = int.Parse(lenum) - 1;
                    numMiseJour = varTampon.ToString(zero);
                    // A single "0" gives -1 formatted as "-1", which is turned back into "0" so
                    // the search stays at zero.
                    numMiseJour = numMiseJour != "-1" ? numMiseJour : "0";
                }
                else
                {
                    int nbCaractere = 0;
                    int taillenum = lenum.Length;

                    foreach (char car in lenum)
                    {
                        if (!Char.IsDigit(car))
                        {
                            nbCaractere++;
                        }
                    }

                    for (int g = 0; g < (lenum.Length - nbCaractere); g++)
                    {
                        zero += "0";
                    }

                    numMiseJour = lenum.Substring(0, nbCaractere)
                                         + (int.Parse(lenum.Substring(nbCaractere, taillenum - nbCaractere)) - 1).ToString(zero);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Effectuez une recherche de préférence pour ce type de numéro", "Facture+ : Facture précédente", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return numMiseJour;
        }
        #endregion

        #region DATABASE MANIPULATION

        /// <summary>
        /// Prepares an empty entry. It clears the reference, loads a lot table with the columns of
        /// tb_LotArticle for the grid, selects today's date and the first supplier, and opens the
        /// grid for typing. Errors only close the connection; nothing is shown to the user.
        /// </summary>
        private void NouvelArrivage()
        {
            try
            {
                tbNumeroReference.Text = "";
                // A reference remembered from the arrival shown before is dropped, so it is not
                // taken as this new arrival's key.
                _numReference = "";
                // The box was just emptied, so this fetches the lots whose reference is empty; the
                // result gives the grid the column layout of tb_LotArticle.
                string requetSql = " select * from tb_LotArticle where NumeroReference='" + tbNumeroReference.Text + "'; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();

                // After the first call newLotArrivage is the "_newLot" table of dsArrivage, so
                // clearing it keeps the Fill below from adding to the lots of an earlier entry.
                newLotArrivage.Clear();

                MyAdapter.SelectCommand = new OleDbCommand(requetSql, Conn);
                MyAdapter.Fill(dsArrivage, "_newLot");
                newLotArrivage = dsArrivage.Tables["_newLot"];

                Conn.Close();

                tbNumeroReference.Focus();

                dpDateArrivage.SelectedDate = DateTime.Today;
                // The combo is bound back to the full supplier list, which a search replaces with
                // arrival rows. Index 0 is selected, and btEnregistrer_Click treats index 0 as no
                // supplier chosen.
                cbFournisseur.ItemsSource = mesFournisseurs.AsDataView();
                cbFournisseur.DisplayMemberPath = "Fournisseur";
                cbFournisseur.SelectedIndex = 0;

                dGItems.ItemsSource = newLotArrivage.AsDataView();

                // CanUserAddRows gives the grid a placeholder row for new lots, and gridFoc below
                // makes the first focus select the first row.
                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;

                _manip = 'I';
                gridFoc = true;
                _indexAjout = 0;

                btEnregistrer.IsEnabled = true;
            }
            catch (Exception)
            {
                Conn.Close();
            }
        }

        /// <summary>
        /// Reopens the shown arrival for editing. It loads its lots twice, as the editable grid
        /// table and as the untouched snapshot updateTampon that MiseAJourQuantite compares
        /// against, and loads the arrival row itself into "_Modifarr" for the header fields.
        /// </summary>
        private void ModificationArrivage()
        {
            try
            {
                // The grid query below uses the box text, while the snapshot and header queries
                // use the remembered reference; the two are the same unless the box was edited
                // after it got focus.
                _numReference = _numReference != "" ? _numReference : tbNumeroReference.Text;
                string requetSql = " select * from tb_LotArticle where NumeroReference='" + tbNumeroReference.Text.Replace("'", "''") + "'; ";
                string requetSql_2 = " select * from tb_LotArticle where NumeroReference='" + _numReference.Replace("'", "''") + "'; ";
                string requetSql_3 = " select * from tb_Arrivage where NumeroReference='" + _numReference.Replace("'", "''") + "'; ";

                Conn.ConnectionString = StrConn;
                Conn.Open();

                // Both tables are emptied before Fill, since Fill would add to the rows they still
                // hold from a previous edit.
                newLotArrivage.Clear();
                updateTampon.Clear();

                MyAdapter.SelectCommand = new OleDbCommand(requetSql, Conn);
                MyAdapter.Fill(dsArrivage, "_newLot");
                newLotArrivage = dsArrivage.Tables["_newLot"];

                MyAdapter.SelectCommand = new OleDbCommand(requetSql_2, Conn);
                MyAdapter.Fill(dsArrivage, "_tampon");
                updateTampon = dsArrivage.Tables["_tampon"];

                // "_Modifarr" is held in no field, so it is found and cleared by name in the
                // DataSet; on the first edit it does not exist yet.
                if (dsArrivage.Tables.Contains("_Modifarr")) dsArrivage.Tables["_Modifarr"].Clear();
                MyAdapter.SelectCommand = new OleDbCommand(requetSql_3, Conn);
                MyAdapter.Fill(dsArrivage, "_Modifarr");

                Conn.Close();

                dGItems.ItemsSource = newLotArrivage.AsDataView();

                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;

                wPanelFournisseur.DataContext = dsArrivage.Tables["_Modifarr"].AsDataView();
                wpInfoplus.DataContext = dsArrivage.Tables["_Modifarr"].AsDataView();

                // The supplier text shown by the search result is kept before the combo is rebound
                // to the full list, and the loop finds that supplier's position: with suppliers
                // "A", "B", "C" and text "B", i ends at 1.
                string tampList = cbFournisseur.Text;
                cbFournisseur.ItemsSource = mesFournisseurs.AsDataView();
                cbFournisseur.DisplayMemberPath = "Fournisseur";

                int i = 0;
                foreach (DataRow mesFrs in mesFournisseurs.AsEnumerable())
                {
                    if (mesFrs["Fournisseur"].ToString() == tampList)
                    {
                        break;
                    }
                    else
                    {
                        i++;
                    }
                }
                cbFournisseur.SelectedIndex = i;

                _manip = 'U';

                btEnregistrer.IsEnabled = true;
            }
            catch (Exception)
            {
                Conn.Close();
            }
        }

        /// <summary>
        /// Writes one arrival change inside a transaction: 'I' inserts the tb_Arrivage row, 'U'
        /// updates it, 'D' deletes its lots and then the row. MiseAJourQuantite then applies the
        /// lot and stock side on the same open transaction. On an error before that, the message is
        /// shown and closing the connection discards the uncommitted work.
        /// </summary>
        public void ManipArrivage(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();

                _transact = Conn.BeginTransaction();

                string requetSql = "";
                string numRef = "'" + tbNumeroReference.Text.Replace("'", "''") + "'";
                // _numReference holds the reference as it was before editing, captured when the
                // box gets focus. UPDATE and DELETE must target that key even if the user has
                // typed a new one. It is quoted into numRefAvant, so a failed pass leaves it as it
                // was for the retry, and it is cleared after a successful pass.
                string numRefAvant = _numReference != "" ? "'" + _numReference.Replace("'", "''") + "'" : numRef;


                if (laManip != 'D')
                {
                    // The combo's index is used as a row index into mesFournisseurs, so the combo
                    // must list that table in its own order, as NouvelArrivage and
                    // ModificationArrivage bind it. Column 0 of that row is taken as the supplier
                    // number.
                    string _no_fournisseur = "'" + mesFournisseurs.Rows[cbFournisseur.SelectedIndex][0].ToString().Replace("'", "''") + "'";
                    string _fournisseur = "'" + cbFournisseur.Text.Replace("'", "''") + "'";
                    string _dateArrivage = "'" + dpDateArrivage.Text.Replace("'", "''") + "'";
                    // The value is the box's comma-decimal text with the comma changed to a dot,
                    // written as a quoted literal.
                    string _valeurArrivage = "'" + tbValeurArrivage.Text.Replace(",", ".").Replace("'", "''") + "'";
                    string _chargerTransit = "'" + tbChargerTransit.Text.Replace("'", "''") + "'";
                    string _chargerLogistique = "'" + tbChargerLogistique.Text.Replace("'", "''") + "'";
                    string _observation = "'" + tbObservation.Text.Replace("'", "''") + "'";

                    if (laManip == 'I')
                    {
                        // A positional insert: the eight values must follow the column order of
                        // tb_Arrivage, from the reference to the observation. The success message
                        // for 'I' comes from MiseAJourQuantite.
                        requetSql = "insert into tb_Arrivage values (" + numRef + "," + _no_fournisseur + "," + _fournisseur + ","
                                    + _dateArrivage + "," + _valeurArrivage + "," + _chargerTransit + "," + _chargerLogistique + "," + _observation + ");";
                    }

                    if (laManip == 'U')
                    {
                        // The new reference in numRef is written while the row is found by
                        // numRefAvant, so changing the reference renames the arrival.
                        requetSql = "update tb_Arrivage set NumeroReference=" + numRef + ", NumeroFournisseur=" + _no_fournisseur + ", Fournisseur=" + _fournisseur + ", DateArrivage=" + _dateArrivage
                                    + ", ValeurArrivage=" + _valeurArrivage + ", ChargerTransit=" + _chargerTransit + ", ChargerLogistique=" + _chargerLogistique + ", Observation=" + _observation + " where NumeroReference=" + numRefAvant + "; ";
                        msgManip = "Modification validée avec succès...";
                    }
                }

                if (laManip == 'D')
                {
                    // The lot cache is reloaded first, so the lots saved or changed since ChargerDB
                    // are the ones whose stock MiseAJourQuantite takes back.
                    mesLotsArrivage.Clear();
                    // The reload runs with _transact, since a command on a connection with a
                    // pending transaction must carry it; the cache was cleared just before so Fill
                    // does not double it.
                    MyAdapter.SelectCommand = new OleDbCommand(" select * from tb_LotArticle; ", Conn, _transact);
                    MyAdapter.Fill(dsArrivage, "tb_LotsArrivage");

                    // The lots are deleted before the arrival row they refer to.
                    string requetSql_2 = "delete from tb_LotArticle where NumeroReference=" + numRefAvant + "; ";
                    OleDbCommand cmd_1 = new OleDbCommand(requetSql_2, Conn, _transact);
                    cmd_1.ExecuteNonQuery();

                    requetSql = "delete from tb_Arrivage where NumeroReference=" + numRefAvant + "; ";
                    msgManip = "Arrivage supprimé avec succès...";
                }

                // For 'I' and 'U' this is the arrival insert or update built above; for 'D' it
                // deletes the arrival row.
                OleDbCommand cmd = new OleDbCommand(requetSql, Conn, _transact);
                cmd.ExecuteNonQuery();

                // MiseAJourQuantite runs on the open transaction and is the one that commits or
                // rolls it back. The remembered key is kept for a retry unless it committed.
                bool valide = MiseAJourQuantite(laManip);

                Conn.Close();

                if (valide) _numReference = "";
            }
            catch (Exception ex)
            {
                // Closing the connection leaves a transaction that was begun but neither committed
                // nor rolled back without effect. msgManip is set for the caller's message box,
                // after the exception text is shown here.
                Conn.Close();
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de l’arrivage existent déjà. \n Vérifiez vos données et réessayez…";
                MessageBox.Show(ex.Message, "Facture+ : Mise à jour arrivage", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Applies the lot rows and article stock for an arrival on the connection and transaction
        /// ManipArrivage left open, then commits when every lot is valid or rolls back, which also
        /// undoes the arrival row written before. Returns false on rollback or error. Each lot row
        /// needs an article found by its name through QuelNum and a real quantity.
        /// </summary>
        public bool MiseAJourQuantite(char laManip)
        {
            try
            {
                bool ok = true;

                // Every grid row becomes a new tb_LotArticle row and adds its real quantity to
                // tb_Article.StockArticle; lots of 5 and 3 of the same article raise its stock by
                // 8.
                if (laManip == 'I')
                {
                    foreach (DataRow mesLotsArr in newLotArrivage.AsEnumerable())
                    {
                        string _designation = mesLotsArr["NomArticle"].ToString();
                        lesArticlesArr mArri = new lesArticlesArr();
                        string _numArticle = mArri.QuelNum(_designation);
                        string _qtReel = mesLotsArr["QtReelle"].ToString().Replace(",", ".");

                        // An empty result from QuelNum or an empty real quantity sends the row to
                        // the else branch, which stops the loop and rolls back the whole arrival.
                        if (_numArticle != "" && _qtReel != "")
                        {
                            _qtReel = NombreSql(_qtReel);
                            string _numLot = mesLotsArr["NumeroLot"].ToString().Replace("'", "''");
                            // A lot without a number is stored as 'lot-unique'.
                            _numLot = _numLot != "" ? "'" + _numLot + "'" : "'lot-unique'";
                            string _numRefLot = "'" + tbNumeroReference.Text.Replace("'", "''") + "'";
                            string _fournisseurLot = "'" + cbFournisseur.Text.Replace("'", "''") + "'";
                            string _dateArrivage = "'" + dpDateArrivage.Text.Replace("'", "''") + "'";
                            string _dateFabrication = "'" + mesLotsArr["DateFabrication"].ToString().Replace("'", "''") + "'";
                            // An empty date gives the text "''", which is swapped for an unquoted
                            // null so the column is left empty.
                            _dateFabrication = _dateFabrication != "''" ? _dateFabrication : "null";
                            string _datePeremption = "'" + mesLotsArr["DatePeremption"].ToString().Replace("'", "''") + "'";
                            _datePeremption = _datePeremption != "''" ? _datePeremption : "null";
                            string _qtTheorique = mesLotsArr["QtTheorique"].ToString().Replace(",", ".");
                            // The theoretical quantity falls back to the real one when left blank.
                            _qtTheorique = NombreSql(_qtTheorique != "" ? _qtTheorique : _qtReel);
                            string _qtReelle = _qtReel;
                            _designation = "'" + _designation.Replace("'", "''") + "'";
                            _numArticle = "'" + _numArticle.Replace("'", "''") + "'";
                            string _statut = "'Actif - En Mouvement'";

                            // Current quantity and depot 1 stock both start at the real quantity,
                            // and the lot is marked active.
                            string requetSql = "insert into tb_LotArticle (NumeroLot, NumeroReference, FournisseurLot, NumeroArticle, DateArrivage, DateFabrication, DatePeremption, QtReelle, QtTheorique, QtActuelle, StatutLot, StockDepot1, NomArticle ) values ("
                                                + _numLot + ","
                                                + _numRefLot + ","
                                                + _fournisseurLot + ","
                                                + _numArticle + ","
                                                + _dateArrivage + ","
                                                + _dateFabrication + ","
                                                + _datePeremption + ","
                                                + _qtReelle + ","
                                                + _qtTheorique + ","
                                                + _qtReelle + ","
                                                + _statut + ","
                                                + _qtReelle + ","
                                                + _designation + ");";

                            OleDbCommand cmd = new OleDbCommand(requetSql, Conn, _transact);
                            cmd.ExecuteNonQuery();

                            string requetSql_2 = "update tb_Article set StockArticle = (StockArticle + " + _qtReel + ") where NumeroArticle =" + _numArticle + ";";
                            OleDbCommand cmd_2 = new OleDbCommand(requetSql_2, Conn, _transact);
                            cmd_2.ExecuteNonQuery();

                            msgManip = "Arrivage enregistré avec succès...";
                        }
                        else
                        {
                            msgManip = "La quatité du stock réel est obligatoire...";
                            ok = false;
                            break;
                        }
                    }
                }

                // Each grid row is matched to a stored lot by NumControle and NomArticle; a match
                // is updated by the change in quantity and an unmatched row is inserted. Then
                // stored lots with no matching grid row are deleted and their current quantity is
                // taken off the stock.
                if (laManip == 'U')
                {
                    // AcceptChanges removes rows deleted in the grid and marks the rest unchanged,
                    // so the loops below never read a deleted row, whose fields cannot be read,
                    // and a removed lot is found missing and deleted.
                    newLotArrivage.AcceptChanges();

                    foreach (DataRow mesLotsArr in newLotArrivage.AsEnumerable())
                    {
                        bool existant = false;

                        //Maj des nouveaux lots: 
                        string _designation = mesLotsArr["NomArticle"].ToString();
                        lesArticlesArr mArri = new lesArticlesArr();
                        string _numArticle = mArri.QuelNum(_designation);

                        string _qtReel = mesLotsArr["QtReelle"].ToString().Replace(",", ".");

                        if (_numArticle != "" && _qtReel != "")
                        {
                            _qtReel = NombreSql(_qtReel);
                            string _numLot_old = "";
                            string _numReference_old = "";
                            string _numArticle_old = "";
                            string _designation_old = "";
                            string _qtReel_old = "0";

                            //Recherche si le lot est déjà existant
                            foreach (DataRow mesLotTamp in updateTampon.AsEnumerable())
                            {
                                // Rows are compared as text, so a lot matches only when both its
                                // NumControle and its article name equal those of a stored lot;
                                // renaming a lot's article makes it count as new, and the stored
                                // one is deleted later.
                                if (mesLotTamp["NumControle"].ToString() == mesLotsArr["NumControle"].ToString()
                                    && mesLotTamp["NomArticle"].ToString() == mesLotsArr["NomArticle"].ToString())
                                {
                                    _numLot_old = mesLotTamp["NumeroLot"].ToString().Replace("'", "''");
                                    _numReference_old = mesLotTamp["NumeroReference"].ToString().Replace("'", "''");
                                    _numReference_old = "'" + _numReference_old + "'";
                                    _designation_old = mesLotTamp["NomArticle"].ToString();

                                    _numArticle_old = mArri.QuelNum(_designation_old);
                                    _qtReel_old = mesLotTamp["QtReelle"].ToString().Replace(",", ".");
                                    existant = true;
                                    break;
                                }
                            }


                            string _numLot = mesLotsArr["NumeroLot"].ToString().Replace("'", "''");
                            _numLot = _numLot != "" ? "'" + _numLot + "'" : "'lot-unique'";
                            string _numRefLot = "'" + tbNumeroReference.Text.Replace("'", "''") + "'";
                            string _fournisseurLot = "'" + cbFournisseur.Text.Replace("'", "''") + "'";
                            string _dateArrivage = "'" + dpDateArrivage.Text.Replace("'", "''") + "'";
                            string _dateFabrication = "'" + mesLotsArr["DateFabrication"].ToString().Replace("'", "''") + "'";
                            _dateFabrication = _dateFabrication != "''" ? _dateFabrication : "null";
                            string _datePeremption = "'" + mesLotsArr["DatePeremption"].ToString().Replace("'", "''") + "'";
                            _datePeremption = _datePeremption != "''" ? _datePeremption : "null";
                            string _qtTheorique = mesLotsArr["QtTheorique"].ToString().Replace(",", ".");
                            _qtTheorique = NombreSql(_qtTheorique != "" ? _qtTheorique : _qtReel);

                            string _qtReelle = _qtReel;
                            _designation = "'" + _designation.Replace("'", "''") + "'";
                            _numArticle = "'" + _numArticle.Replace("'", "''") + "'";

                            if (existant)
                            {
                                _numArticle_old = "'" + _numArticle_old.Replace("'", "''") + "'";
                                _numLot_old = "'" + _numLot_old.Replace("'", "''") + "'";

                                // _qtmofif is old minus new, and it is subtracted below, so the
                                // stock moves by new minus old. For example, old 10 and new 14
                                // give -4, and QtActuelle - (-4) adds 4. Both quantities carry a
                                // dot, so they are parsed invariantly, and the comma of the result
                                // is swapped for a dot so the SQL literal parses.
                                string _qtmofif = (float.Parse(_qtReel_old, CultureInfo.InvariantCulture) - float.Parse(_qtReel, CultureInfo.InvariantCulture)).ToString().Replace(",", ".");

                                // The row is found by its stored reference, lot number and article
                                // number, so the edit can change all three. Current quantity and
                                // depot 1 stock move by the same difference as the article stock
                                // below, keeping what was already taken out.
                                string requetSql = "update tb_LotArticle  set"
                                                + " NumeroLot =" + _numLot
                                                + ", NumeroReference =" + _numRefLot
                                                + ", FournisseurLot =" + _fournisseurLot
                                                + ", NumeroArticle =" + _numArticle
                                                + ", NomArticle =" + _designation
                                                + ", DateArrivage =" + _dateArrivage
                                                + ", DateFabrication =" + _dateFabrication
                                                + ", DatePeremption =" + _datePeremption
                                                + ", QtReelle =" + _qtReelle
                                                + ", QtTheorique =" + _qtTheorique
                                                + ", QtActuelle = (QtActuelle - " + _qtmofif + ")"
                                                + ", StockDepot1 = (StockDepot1 - " + _qtmofif + ") where NumeroReference=" + _numReference_old + " and NumeroLot =" + _numLot_old + " and NumeroArticle =" + _numArticle_old + ";";

                                OleDbCommand cmd_1 = new OleDbCommand(requetSql, Conn, _transact);
                                cmd_1.ExecuteNonQuery();

                                string requetSql_2 = "update tb_Article set StockArticle = (StockArticle - " + _qtmofif + ") where NumeroArticle =" + _numArticle + ";";
                                OleDbCommand cmd_2 = new OleDbCommand(requetSql_2, Conn, _transact);
                                cmd_2.ExecuteNonQuery();
                            }
                            else
                            {
                                // An added lot is inserted as in the 'I' case, but without a
                                // status.
                                string requetSql = "insert into tb_LotArticle (NumeroLot, NumeroReference, FournisseurLot, NumeroArticle, DateArrivage, DateFabrication, DatePeremption, QtReelle, QtTheorique, QtActuelle, StockDepot1, NomArticle ) values ("
                                                    + _numLot + ","
                                                    + _numRefLot + ","
                                                    + _fournisseurLot + ","
                                                    + _numArticle + ","
                                                    + _dateArrivage + ","
                                                    + _dateFabrication + ","
                                                    + _datePeremption + ","
                                                    + _qtReelle + ","
                                                    + _qtTheorique + ","
                                                    + _qtReelle + ","
                                                    + _qtReelle + ","
                                                    + _designation + ");";

                                OleDbCommand cmd = new OleDbCommand(requetSql, Conn, _transact);
                                cmd.ExecuteNonQuery();


                                string requetSql_2 = "update tb_Article set StockArticle = (StockArticle + " + _qtReel + ") where NumeroArticle =" + _numArticle + ";";
                                OleDbCommand cmd_2 = new OleDbCommand(requetSql_2, Conn, _transact);
                                cmd_2.ExecuteNonQuery();
                            }
                        }
                        else
                        {
                            msgManip = "La quatité du stock réel est obligatoire...";
                            ok = false;
                            break;
                        }
                    }

                    // Deletions run only when every grid row was valid; otherwise the transaction
                    // is rolled back below.
                    if (ok)
                    {
                        foreach (DataRow mesLotsArchive in updateTampon.AsEnumerable())
                        {
                            bool aSupprimer = true;
                            foreach (DataRow mesLotsArr in newLotArrivage.AsEnumerable())
                            {
                                if (mesLotsArr["NumControle"].ToString() == mesLotsArchive["NumControle"].ToString()
                                    && mesLotsArr["NomArticle"].ToString() == mesLotsArchive["NomArticle"].ToString())
                                {
                                    aSupprimer = false;
                                    break;
                                }
                            }

                            if (aSupprimer)
                            {
                                string _numArticle = "'" + mesLotsArchive["NumeroArticle"].ToString().Replace("'", "''") + "'";
                                // Stock falls by the lot's current quantity, not its real one: a
                                // lot with real quantity 10 and current quantity 6 removes 6.
                                string _qtActuelle = NombreSql(mesLotsArchive["QtActuelle"].ToString().Replace(",", "."));
                                string _numLot = "'" + mesLotsArchive["NumeroLot"].ToString().Replace("'", "''") + "'";
                                string _numRefLot = "'" + mesLotsArchive["NumeroReference"].ToString().Replace("'", "''") + "'";

                                string requetSql = "delete from tb_LotArticle where NumeroLot =" + _numLot + " and NumeroReference =" + _numRefLot + " and NumeroArticle =" + _numArticle + "; ";
                                OleDbCommand cmd = new OleDbCommand(requetSql, Conn, _transact);
                                cmd.ExecuteNonQuery();

                                string requetSql_2 = "update tb_Article set StockArticle = (StockArticle - " + _qtActuelle + ") where NumeroArticle =" + _numArticle + ";";
                                OleDbCommand cmd_2 = new OleDbCommand(requetSql_2, Conn, _transact);
                                cmd_2.ExecuteNonQuery();
                            }
                        }

                        msgManip = "Modification validée avec succès...";
                    }
                }

                if (laManip == 'D')
                {
                    // Stock is reduced from the lot rows ManipArrivage reloaded just before deleting
                    // them. The database lots were already deleted earlier in this transaction, so
                    // they cannot be read back here.
                    EnumerableRowCollection<DataRow> mesLotsArr = from mlarr in mesLotsArrivage.AsEnumerable()
                                                                  where mlarr.Field<string>("NumeroReference") == tbNumeroReference.Text
                                                                  select mlarr;

                    foreach (DataRow mesSup in mesLotsArr.AsEnumerable())
                    {
                        string _numArticle = mesSup["NumeroArticle"].ToString();
                        string _qtActuelle = mesSup["QtActuelle"].ToString().Replace(",", ".");

                        if (_numArticle != "" && _qtActuelle != "")
                        {
                            string requetSql_2 = "update tb_Article set StockArticle = (StockArticle - " + NombreSql(_qtActuelle) + ") where NumeroArticle ='" + _numArticle.Replace("'", "''") + "'";
                            OleDbCommand cmd_2 = new OleDbCommand(requetSql_2, Conn, _transact);
                            cmd_2.ExecuteNonQuery();
                        }
                    }

                    msgManip = "Suppression effectuée avec succès...";
                }

                // The save button is disabled after a commit so the same changes are not applied
                // twice; NouvelArrivage or ModificationArrivage enables it again.
                if (ok)
                {
                    _transact.Commit();
                    btEnregistrer.IsEnabled = false;
                }
                else
                {
                    _transact.Rollback();
                }
                return ok;
            }
            catch (Exception ex)
            {
                // The exception is handled here and not rethrown, so ManipArrivage carries on and
                // closes the connection, keeping _numReference for a retry.
                _transact.Rollback();
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de l’arrivage existent déjà. Vérifiez vos données et réessayez…";
                MessageBox.Show(ex.Message, "Facture+ : Mise à jour stock", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// Shows the arrival whose reference equals _numRef, ignoring case, reading only the tables
        /// ChargerDB cached. The header, the combo and the read-only grid are bound to the matching
        /// rows.
        /// </summary>
        public void RechercheArrivage(string _numRef)
        {
            // Both flags are turned off, so a later text change in the name box cannot run
            // LieParam again and the logo is not reloaded.
            contParam = false;
            alertLogo = false;

            try
            {
                string numRef = _numRef.ToUpper();

                EnumerableRowCollection<DataRow> marr = from arr in mesArrivage.AsEnumerable()
                                                        where arr.Field<string>("NumeroReference").ToUpper() == numRef
                                                        select arr;

                // The combo is bound to the found arrival rows, so it shows that arrival's
                // supplier, which ModificationArrivage later reads back as text.
                cbFournisseur.ItemsSource = marr.AsDataView();

                wPanelFournisseur.DataContext = marr.AsDataView();
                wpInfoplus.DataContext = marr.AsDataView();

                EnumerableRowCollection<DataRow> mesLotsArr = from mlA in mesLotsArrivage.AsEnumerable()
                                                              where mlA.Field<string>("NumeroReference").ToUpper() == numRef
                                                              select mlA;

                dGItems.ItemsSource = mesLotsArr.AsDataView();
                dGItems.IsReadOnly = true;
                // The remembered reference is dropped, so the next focus on the reference box
                // takes the reference now shown.
                _numReference = "";

                // The message depends on the lots found, so an arrival with no lots also gets it;
                // the searched number in capitals is put in the box so it can be used for a new
                // arrival.
                if (mesLotsArr.Count<DataRow>() <= 0)
                {
                    tbNumeroReference.Text = numRef;
                    MessageBox.Show("Il n'y a aucun Arrivage référencé N° " + _numRef + " \nVérifiez le numéro ou validez le numéro s'il s'agit d'un nouvel arrivage"
                        , "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion

        #region CLICK UTILITAIRES

        /// <summary>
        /// Enter in the search box acts as the search button.
        /// </summary>
        private void tbRecherche_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                btRechercher_Click(sender, e);
        }

        private void btNouvelArrivage_Click(object sender, RoutedEventArgs e)
        {
            NouvelArrivage();
        }

        /// <summary>
        /// The search runs only when the box holds something other than empty text or the
        /// placeholder prompt.
        /// </summary>
        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            if (tbRecherche.Text != "" && tbRecherche.Text != "Numéro recherche ici !!!")
            {
                RechercheArrivage(tbRecherche.Text);
            }
            else
            {
                MessageBox.Show("Saisissez le numéro de référence de le bon de commande à chercher d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A supplier index above 0 is required, so the first supplier in the list, which
                // NouvelArrivage selects by default, counts as none chosen. With _manip at 'D'
                // neither branch below runs.
                if (cbFournisseur.SelectedIndex > 0 && tbNumeroReference.Text != "")
                {
                    if (_manip == 'I')
                    {
                        string message = "Voulez vous enregistrer cet arrivage ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Nouvel arrivage", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipArrivage(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Nouvel arrivage", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }

                    if (_manip == 'U')
                    {
                        string message = "Voulez vous valider les modifications sur cet arrivage ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Modification arrivage", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipArrivage(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Modification arrivage", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Un numéro de référence et un acquereur sont obligatoire!!!", "Facture+ : Enregistrement arrivage", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ey)
            {
                MessageBox.Show(ey.Message, "Facture+ : Enregistrement arrivage", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btModifArrivage_Click(object sender, RoutedEventArgs e)
        {
            ModificationArrivage();
        }

        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string message = "Voulez vous supprimer cet arrivage ?";
            MessageBoxResult result = MessageBox.Show(message, "Facture+ : Suppression arrivage", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
                // _manip stays 'D' after this, so the save button does nothing until
                // NouvelArrivage or ModificationArrivage sets it again.
                _manip = 'D';
                if (tbNumeroReference.Text != "")
                {
                    ManipArrivage(_manip);
                    MessageBox.Show(msgManip, "Facture+ : Suppression arrivage", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }

                // Reloads all cached tables even when nothing was deleted, so a later search no
                // longer finds a deleted arrival.
                ChargerDB();
            }
        }

        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            // This records the reference shown when the box is first entered, so later typing,
            // or coming back to the box after it, does not lose the key of the stored arrival.
            _numReference = _numReference == "" ? tbNumeroReference.Text : _numReference;
        }

        /// <summary>
        /// LieParam runs on the first text change of the name box only.
        /// </summary>
        private void tbNomS_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (contParam)
            {
                LieParam();
                contParam = false;
            }
        }
        #endregion

        #region GOT LOST FOCUS

        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the search box on focus, removing the placeholder prompt.
            tbRecherche.Text = "";
        }

        private void dGItems_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only the first focus after NouvelArrivage selects and shows the first row.
            if (gridFoc)
            {
                gridFoc = false;
                dGItems.SelectedItem = dGItems.Items[0];
                dGItems.ScrollIntoView(dGItems.Items[0]);
            }
        }

        private void DgCell_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // The header "TheNext" marks the last column, so renaming it turns off moving to the
                // next row. The move waits until the focus has left the cell, not just gone into its
                // editing box, so the typed quantity is kept.
                if (!((DataGridCell)sender).IsKeyboardFocusWithin && dGItems.CurrentColumn.Header.ToString() == "TheNext")
                {
                    _indexAjout = dGItems.SelectedIndex + 1;
                    _indexAjout = _indexAjout == 0 ? 1 : _indexAjout;
                    // The cursor goes to the first column of the following row, the new-row
                    // placeholder when it is last; past the last row the error is dropped.
                    dGItems.CurrentCell = new DataGridCellInfo(dGItems.Items[_indexAjout], dGItems.Columns[0]);
                    dGItems.ScrollIntoView(dGItems.Items[_indexAjout]);
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region CLICK NAVIGATION

        /// <summary>
        /// Searches the reference that follows the current one, so "ARR007" looks for "ARR008".
        /// When IncrementNum fails it returns empty text, and that empty text is what gets
        /// searched.
        /// </summary>
        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroReference.Text != "")
            {
                string _numRecherche = IncrementNum(tbNumeroReference.Text);
                RechercheArrivage(_numRecherche);
            }
        }

        /// <summary>
        /// Same as the next button but with DecrementNum, so "ARR008" looks for "ARR007".
        /// </summary>
        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroReference.Text != "")
            {
                string _numRecherche = DecrementNum(tbNumeroReference.Text);
                RechercheArrivage(_numRecherche);
            }
        }

        /// <summary>
        /// Brings the main window forward before this one closes.
        /// </summary>
        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.Activate();
            this.Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The supplier window gets the same value and user this window was given, and this window
        /// closes.
        /// </summary>
        private void btAjoutFournisseur_Click(object sender, RoutedEventArgs e)
        {
            Fournisseur fournisseur = new Fournisseur(_larechage, _Lutilisateur);
            fournisseur.Show();
            this.Close();
        }

        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            Produit produit = new Produit(_larechage, _Lutilisateur);
            produit.Show();
            this.Close();
        }

        /// <summary>
        /// Opens the listings window next to this one, which stays open.
        /// </summary>
        private void btlisting_Click(object sender, RoutedEventArgs e)
        {
            LesListings _listing = new LesListings("a");
            _listing.Show();
        }

        #endregion
    }
}
