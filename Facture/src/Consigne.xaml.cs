/*
 * Manages deposits of articles with clients ("consignes") in an Access database through OLE DB, in
 * a WPF window. ChargerDB loads deposit lines, clients not marked BlackList, and parameters into
 * one shared DataSet. The user then searches or steps between numbers, starts a new deposit or
 * edits the current one in the grid, and saves. The mode char _manip ('I' new, 'U' edit, 'D'
 * delete) is set by NouvelleConsigne, ModificationConsigne or the delete button, and ManipConsigne
 * reads it to decide what to write. ManipConsigne writes every line change and its article stock
 * adjustment in one transaction, committed only if every line has an article and a quantity. Grid
 * cell focus events call AjoutLigneConsigne, which numbers lines and, for new deposits, caps
 * quantities at stock.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Win32;

namespace Facture_
{
    public partial class Consigne : Window
    {
        /// <summary>
        /// One connection shared by every method; each opens and closes it around its own work, so
        /// two operations must not run on it at once.
        /// </summary>
        private OleDbConnection Conn = new OleDbConnection();
        /// <summary>
        /// Reused adapter; every fill first replaces its SelectCommand.
        /// </summary>
        private OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
        /// <summary>
        /// Transaction of the running ManipConsigne, kept in a field so its catch block can roll it
        /// back.
        /// </summary>
        private OleDbTransaction _transact;
        /// <summary>
        /// Holds every loaded table by name (tb_Consigne, tb_Client, tb_Param and the working
        /// tables _newLing, _newLng, _tampon, _supLng); the fields below point at tables inside it.
        /// </summary>
        private DataSet dsConsigne = new DataSet();
        private DataTable mesConsignes = new DataTable();
        private DataTable mesClient = new DataTable();
        private DataTable mesParam = new DataTable();
        /// <summary>
        /// Lines shown and edited in the grid; ManipConsigne writes these rows in modes 'I' and
        /// 'U'.
        /// </summary>
        private DataTable newConsigne = new DataTable();
        /// <summary>
        /// Stored lines of the deposit as read when edit mode began; compared with newConsigne to
        /// find changed, added and removed lines.
        /// </summary>
        private DataTable updateTampon = new DataTable();

        /// <summary>
        /// ACE OLE DB provider on the database file bdfbz in the application's base directory.
        /// </summary>
        public string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

        /// <summary>
        /// 'R' until a mode is chosen; 'I', 'U' and 'D' select the branch in ManipConsigne and the
        /// prompt in btEnregistrer_Click.
        /// </summary>
        private char _manip = 'R';
        /// <summary>
        /// Result text ManipConsigne leaves for its caller to show.
        /// </summary>
        private string msgManip = "";

        /// <summary>
        /// Number under which the stored lines were filed; set by tb_GotFocus, cleared by a search
        /// and at the end of ManipConsigne.
        /// </summary>
        string _numReference = "";
        string nomA = "";
        /// <summary>
        /// Quantity of the selected grid line and stock of its article, as text, kept between calls
        /// to AjoutLigneConsigne.
        /// </summary>
        string QntC = "0";
        string QntA = "0";

        /// <summary>
        /// NumLignF counts the lines numbered so far, indexLigne is the grid row to number next,
        /// le_row the row of the selected item.
        /// </summary>
        private int NumLignF, indexLigne, le_row;
        /// <summary>
        /// Only set here, so NouvelleConsigne always proposes the next number.
        /// </summary>
        private bool _facAuto = true;
        /// <summary>
        /// Set by NouvelleConsigne so the grid's next focus selects its first row once.
        /// </summary>
        private bool gridFoc = false;
        private int _indexAjout = 0;
        /// <summary>
        /// Turned on by new or edit mode; lets the cell focus handlers call AjoutLigneConsigne.
        /// </summary>
        private bool manip = false;
        /// <summary>
        /// alertLogo lets LieParam load the logo once; contParam lets tbNomS_TextChanged call
        /// LieParam once. Editing or searching turns both off so later parameter changes do not
        /// reload the header.
        /// </summary>
        private bool alertLogo = true;
        private bool contParam = true;

        public int _larechage = 0;
        private string _lecourier;
        private string _letefon;
        private string _leimail;

        /// <summary>
        /// _article gives, for an article name, the article number (QuelNum) and stock quantity
        /// (QuelQuantite) used below.
        /// </summary>
        lesUsers _Lutilisateur = new lesUsers();
        lesArticlesCS _article = new lesArticlesCS();

        public Consigne()
        {
            InitializeComponent();
            // ChargerDB reports its own failures, so the window still opens without data.
            ChargerDB();
        }

        /// <summary>
        /// INCREMENTER AUTO
        /// </summary>
        /// <param name="lenum"></param>
        /// <returns></returns>
        public string IncrementNum(string lenum)
        {
            string valeur = "";
            string number = "";

            try
            {
                // All digits: the format mask has as many zeros as the input, so leading zeros
                // keep the width. "0041" gives mask "0000" and "0042"; "999" gives "1000" and
                // grows.
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        number += "0";
                    }
                    int increment = int.Parse(lenum) + 1;
                    valeur = increment.ToString(number);
                }
                else
                {
                    // Non-digits are counted and taken as the prefix length, so they must all lead
                    // the number. "CS-007": 3 non-digits, prefix "CS-", digits "007", result
                    // "CS-008". "12A": prefix "1", "2A" fails to parse, the message is shown and
                    // "" returned.
                    int indexCaraspecial = 0;
                    int taillenum = lenum.Length;

                    foreach (char carac in lenum)
                    {
                        if (!char.IsDigit(carac))
                        {
                            indexCaraspecial++;
                        }
                    }
                    for (int i = 0; i < lenum.Length - indexCaraspecial; i++)
                    {
                        number += "0";
                    }
                    valeur = lenum.Substring(0, indexCaraspecial) + (int.Parse(lenum.Substring(indexCaraspecial, taillenum - indexCaraspecial)) + 1).ToString(number);
                }
            }
            catch (Exception)
            {
                // Reached on empty input (parsing "" throws) and on numbers too large for int,
                // which IsNumeric also rejects.
                MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\nDésactivez cela dans les paramètres","Facture+ : Numéro automatique",MessageBoxButton.OK,MessageBoxImage.Hand);
            }
            return valeur;
        }

        /// <summary>
        /// int.Parse with the current culture; overflow, empty text or any non-numeric text returns
        /// false.
        /// </summary>
        public bool IsNumeric(string leString)
        {
            try
            {
                int number = int.Parse(leString);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads with the invariant culture and writes in round-trip form, so the SQL text has a
        /// dot decimal and no group separators: "12.50" becomes "12.5". Callers turn commas into
        /// dots first; a text that is not a number throws to ManipConsigne's catch.
        /// </summary>
        private static string NombreSql(string valeur)
        {
            double nombre = double.Parse(valeur, NumberStyles.Float, CultureInfo.InvariantCulture);
            return nombre.ToString("R", CultureInfo.InvariantCulture);
        }
        public string DecrementNum(string lenum)
        {
            string valeur = "";
            string number = "";

            try
            {
                // Same layout as IncrementNum: "0010" gives "0009", and a prefixed "CS-008" gives
                // "CS-007".
                if (IsNumeric(lenum))
                {
                    for (int i = 0; i < lenum.Length; i++)
                    {
                        number += "0";
                    }
                    int decrement = int.Parse(lenum) - 1;
                    valeur = decrement.ToString(number);
                    // The input "0" gives -1 with mask "0", shown as "-1", which is turned back to
                    // "0".
                    valeur = valeur != "-1" ? valeur : "0";
                }
                else
                {
                    int indexCaraspecial = 0;
                    int taillenum = lenum.Length;

                    foreach (char carac in lenum)
                    {
                        if (!char.IsDigit(carac))
                        {
                            indexCaraspecial++;
                        }
                    }
                    for (int i = 0; i < lenum.Length - indexCaraspecial; i++)
                    {
                        number += "0";
                    }
                    valeur = lenum.Substring(0, indexCaraspecial) + (int.Parse(lenum.Substring(indexCaraspecial, taillenum - indexCaraspecial)) - 1).ToString(number);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Effectuez une recherche de préférence pour ce type de numéro", "Facture+ : Facture précédente", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return valeur;
        }

        public void LieParam()
        {
            //LOGO
            try
            {
                // The logo is loaded only while alertLogo is set; it is cleared on success, and a
                // failure leaves it set.
                if (alertLogo)
                {
                    imgLogo.Source = new BitmapImage(new Uri(tblogo.Text, UriKind.RelativeOrAbsolute));
                    alertLogo = false;
                }
            }
            catch (Exception)
            {
                // Relative fallback image shown when the configured path cannot be loaded.
                imgLogo.Source = new BitmapImage(new Uri(@"Resources\logoToReplace.png", UriKind.RelativeOrAbsolute));
                MessageBox.Show("Votre logo a été deplacé, indiquez le nouvel emplacement dans les paramètres.", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            //SOCIETE
            try
            {
                // The header labels are built from the parameter text boxes, which take their
                // values from tb_Param through wpParam's DataContext.
                imgLogo.ToolTip = tbNomS.Text.ToUpper() + " " + tbRaisonS.Text;
                lbNomSociete.Content = tbNomS.Text.ToUpper();
                if (tbRaisonS.Text != "")
                {
                    // The first four characters are shown as the legal form and the rest after the
                    // fifth as its tooltip. A shorter text is shown whole, with no tooltip.
                    lbRaisonSociale.Content = tbRaisonS.Text.Substring(0, Math.Min(4, tbRaisonS.Text.Length));
                    lbRaisonSociale.ToolTip = tbRaisonS.Text.Length > 5 ? tbRaisonS.Text.Substring(5) : "";
                }
                // Optional contact parts are added only when filled, each with its own leading
                // comma.
                string gsm = tbGSMS.Text != "" ? ", GMS : " + tbGSMS.Text : "";
                string fax = tbFaxS.Text != "" ? ", Fax : " + tbFaxS.Text : "";
                string email = tbEmailS.Text != "" ? ", Email : " + tbEmailS.Text : "";

                lbAdresse.Content = tbArdressS.Text != "" ? tbArdressS.Text : "Adresse de la société :";
                lbCourrier.Content = "BP : " + tbBPS.Text + " " + tbVilleS.Text + " " + tbPaysS.Text + email;
                lbTelephone.Content = "Tel : " + tbTel1S.Text + gsm + fax;
                lbRCCM.Content = "RCCM N°: " + tbRCCM.Text;
                lbNIF.Content = "NIF : " + tbNif.Text;

                // Address, phone and email kept in separate fields with fixed separators,
                // independent of the labels above.
                _lecourier = "BP : " + tbBPS.Text + ", " + tbVilleS.Text + " - " + tbPaysS.Text;
                _letefon = "Tel : " + tbTel1S.Text + ", Fax : " + tbFaxS.Text;
                _leimail = "Email : " + tbEmailS.Text;
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement de vos paramètres, vérifiez les données dans la configuration du logiciel", "Facture+ : Paramètres", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void ChargerDB()
        {
            try
            {
                // Reloads the whole cache: every deposit line, every client whose status is not
                // BlackList, and the parameter rows.
                string sqlQuery = "select * from tb_Consigne; ";
                string sqlClientQuery = "select * from R_Client where StatutClient not like 'BlackList';";
                string sqlParam = "select * from tb_Param; ";

                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Empties the rows of every table in the DataSet, working tables included, because
                // a fill into an existing named table adds to its rows.
                dsConsigne.Clear();
                // Detached while the client table is emptied and refilled.
                cbClient.ItemsSource = null;

                MyAdapter.SelectCommand = new OleDbCommand(sqlQuery, Conn);
                // The first fill creates the table under this name; later ones refill it.
                MyAdapter.Fill(dsConsigne, "tb_Consigne");
                mesConsignes = dsConsigne.Tables["tb_Consigne"];

                MyAdapter.SelectCommand = new OleDbCommand(sqlClientQuery, Conn);
                MyAdapter.Fill(dsConsigne, "tb_Client");
                mesClient = dsConsigne.Tables["tb_Client"];

                MyAdapter.SelectCommand = new OleDbCommand(sqlParam, Conn);
                MyAdapter.Fill(dsConsigne, "tb_Param");
                mesParam = dsConsigne.Tables["tb_Param"];
                Conn.Close();
                // Bound after the connection is closed; the parameter boxes and the client list
                // then show the new rows.
                wpParam.DataContext = mesParam;
                cbClient.ItemsSource = mesClient.AsDataView();
            }
            catch (Exception)
            {
                // Closing an OleDbConnection that is already closed does nothing, so this works
                // wherever the try failed.
                Conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void NouvelleConsigne()
        {
            try
            {
                string dernierNum = "";
                if (_facAuto)
                {
                    // Reloads so the number is derived from the stored deposits, not an older
                    // cache.
                    ChargerDB();

                    // The last deposit has the highest number (IncrementNum keeps the width, so the
                    // text order is the number order); tb_Consigne holds one row per line. If it
                    // is empty, the last number is "": IncrementNum shows its message and the
                    // number is left blank to be typed.
                    dernierNum = mesConsignes.AsEnumerable().Select(num => num.Field<string>("NumeroConsigne")).OrderBy(num => num).DefaultIfEmpty("").Last();
                    tbNumeroConsigne.Text = IncrementNum(dernierNum);
                }
                else { tbNumeroConsigne.Text = ""; }
                //recupération données
                string sqlQueryNewL = " select * from tb_Consigne where NumeroConsigne=?; ";
                Conn.ConnectionString = StrConn;
                Conn.Open();
                newConsigne.Clear();
                MyAdapter.SelectCommand = new OleDbCommand(sqlQueryNewL, Conn);
                // OLE DB binds "?" by position; the parameter name is ignored.
                MyAdapter.SelectCommand.Parameters.AddWithValue("@NumeroConsigne", tbNumeroConsigne.Text);
                MyAdapter.Fill(dsConsigne, "_newLing");
                newConsigne = dsConsigne.Tables["_newLing"];
                Conn.Close();
                //Mes Controls
                dpDateConsigne.SelectedDate = DateTime.Today;
                // Preselects index 0, which btEnregistrer_Click refuses, so a client has to be
                // picked before saving.
                cbClient.SelectedIndex = 0;
                dGItems.ItemsSource = newConsigne.AsDataView();
                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;
                // Insert mode with line counters reset, so the first numbered line is 1.
                _manip = 'I';
                NumLignF = 0; indexLigne = 0; manip = true; gridFoc = true; _indexAjout = 0;
                cbClient.Focus();
                btEnregistrer.IsEnabled = true;
            }
            catch (Exception)
            {
                // A failure here only closes the connection; no message is shown.
                Conn.Close();
            }
        }

        private void ModificationConsigne()
        {
            try
            {
                // Keeps a reference taken earlier by tb_GotFocus. In insert mode the lines exist
                // only under the number on screen, so that number is used.
                _numReference = _numReference != "" ? _numReference : tbNumeroConsigne.Text;
                _numReference = _manip != 'I' ? _numReference : tbNumeroConsigne.Text;

                string sqlQueryNewL = " select * from tb_Consigne where NumeroConsigne=?; ";
                string sqlQueryTampon = " select * from tb_Consigne where NumeroConsigne=?; ";

                Conn.ConnectionString = StrConn;
                Conn.Open();
                newConsigne.Clear();
                updateTampon.Clear();

                // The grid table comes from the number on screen and the comparison copy from
                // _numReference; they hold the same lines unless the number changed after
                // _numReference was taken.
                MyAdapter.SelectCommand = new OleDbCommand(sqlQueryNewL, Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("@NumeroConsigne", tbNumeroConsigne.Text);
                MyAdapter.Fill(dsConsigne, "_newLng");
                newConsigne = dsConsigne.Tables["_newLng"];

                MyAdapter.SelectCommand = new OleDbCommand(sqlQueryTampon, Conn);
                MyAdapter.SelectCommand.Parameters.AddWithValue("@NumeroConsigne", _numReference);
                MyAdapter.Fill(dsConsigne, "_tampon");
                updateTampon = dsConsigne.Tables["_tampon"];

                Conn.Close();
                dGItems.ItemsSource = newConsigne.AsDataView();
                dGItems.IsReadOnly = false;
                dGItems.CanUserAddRows = true;
                // Header panels bound to the same view show the values of its first line.
                wPanelFournisseur.DataContext = newConsigne.AsDataView();
                wpInfoplus.DataContext = newConsigne.AsDataView();

                // A search binds the client box to deposit rows, so the client list is restored
                // and the client shown before is found again by name.
                string _unclient = cbClient.Text;
                cbClient.ItemsSource = mesClient.AsDataView();
                cbClient.DisplayMemberPath = "Client";

                // j becomes the index of the first client whose name matches the remembered text,
                // in mesClient's order.
                int j = 0;
                foreach (DataRow clt in mesClient.AsEnumerable())
                {
                    if (clt["Client"].ToString() == _unclient)
                    {
                        break;
                    }
                    j++;
                }
                cbClient.SelectedIndex = j;

                // Edit mode: ManipConsigne will compare newConsigne with updateTampon.
                _manip = 'U';
                manip = true;
                NumLignF = 0; indexLigne = 0;
                btEnregistrer.IsEnabled = true;
            }
            catch (Exception)
            {
                Conn.Close();
            }
        }

        /// <summary>
        /// INSERTION VALEUR GRID:DATAGRID
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="valeur"></param>
        public void SetCellValue(int row, int col, string valeur)
        {
            try
            {
                // A DataGridRow exists only for generated rows; for a row without one, get_row is
                // null and the exception is swallowed, so nothing is written.
                DataGridRow get_row = (DataGridRow)dGItems.ItemContainerGenerator.ContainerFromItem(dGItems.Items[row]);
                DataRowView le_dr = (DataRowView)get_row.Item;
                // col is a column position in the underlying table's column order, not a grid
                // column.
                le_dr[col] = valeur;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// AJOUTER UNE LIGNE COMMANDE
        /// </summary>
        public void AjoutLigneConsigne()
        {
            // Stops parameter reloading once editing has started.
            contParam = false;
            alertLogo = false;

            try
            {
                // Once the row to number reaches the count of numbered lines, a new line starts:
                // cached values reset and the count grows. First call: indexLigne 0, NumLignF 0,
                // so NumLignF becomes 1.
                if (indexLigne >= NumLignF)
                {
                    nomA = ""; QntC = "0"; QntA = "0"; le_row = 0;
                    NumLignF++;
                }
                // Writes the 1-based line number: row 0 gets "1", row 2 gets "3".
                SetCellValue(indexLigne, 3, (indexLigne + 1).ToString());

                //QUANTITE APPROVISIONNEMENT
                foreach (DataRowView drw in dGItems.SelectedItems)
                {
                    nomA = drw["NomArticle"].ToString();
                    QntC = drw["QuantiteArticle"].ToString();

                    DataGridRow get_row = (DataGridRow)dGItems.ItemContainerGenerator.ContainerFromItem(drw);
                    le_row = dGItems.ItemContainerGenerator.IndexFromContainer(get_row);
                    // The selected row becomes the next row to number.
                    indexLigne = le_row;
                    break;
                }

                if (!string.IsNullOrEmpty(nomA))
                {
                    // In insert mode the quantity is capped at the article's stock: quantity "12"
                    // with stock "8" writes "8". In edit mode it is written unchanged. A quantity
                    // that float.Parse rejects throws and is swallowed.
                    QntA = _article.QuelQuantite(nomA);
                    if (string.IsNullOrEmpty(QntC)) { QntC = "0"; }
                    QntC = _manip == 'I' && float.Parse(QntC) > float.Parse(QntA) ? QntA : QntC;
                    SetCellValue(le_row, 6, QntC);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// RECHERCHE D'UNE COMMANDE
        /// </summary>
        /// <param name="_numRef"></param>
        public void RechercheConsigne(string _numRef)
        {
            contParam = false;
            alertLogo = false;

            try
            {
                string numRef = _numRef.ToUpper();
                // Searches the tb_Consigne rows cached by the last ChargerDB, not the database;
                // numbers are compared after upper-casing.
                var _rech = from arr in mesConsignes.AsEnumerable() where arr.Field<string>("NumeroConsigne") == numRef select arr;

                // Client box, header panels and grid all show the matched lines, so the client box
                // lists deposit rows until ModificationConsigne restores the clients.
                cbClient.ItemsSource = _rech.AsDataView();
                wPanelFournisseur.DataContext = _rech.AsDataView();
                wpInfoplus.DataContext = _rech.AsDataView();
                dGItems.ItemsSource = _rech.AsDataView();
                // Found deposits are read-only until ModificationConsigne is used.
                dGItems.IsReadOnly = true;
                _numReference = "";

                if (_rech.Count() <= 0)
                {
                    // A number with no lines is left on screen so it can be used for a new
                    // deposit.
                    tbNumeroConsigne.Text = numRef;
                    MessageBox.Show("Il n'y a aucune consigne référencé N° " + _numRef + " \nVérifiez le numéro ou validez le numéro s'il s'agit d'une nouvelle consigne", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// GESTION ENTRE ET CLIENTS
        /// </summary>
        public void ManipConsigne(char laManip)
        {
            try
            {
                Conn.ConnectionString = StrConn;
                Conn.Open();
                // Every insert, update, delete and stock change below runs in this transaction, so
                // a stopped save leaves the tables unchanged.
                _transact = Conn.BeginTransaction();
                bool ok = true;
                string sqlQuery = "";

                // Values are written into the SQL text as quoted literals with single quotes
                // doubled.
                string numeroCMD = "'" + tbNumeroConsigne.Text.Replace("'", "''") + "'";
                // _numReference is the number the stored rows are filed under, quoted here into a
                // local for SQL so a failed save leaves it as it was. It is cleared after a normal
                // finish so the next operation starts from the number on screen.
                string numReference = _numReference != "" ? "'" + _numReference + "'" : numeroCMD;
                string numLigne = "", numArt = "", nomAr = "", qntArt = "", garantA = "";

                if (laManip != 'D')
                {
                    // Client number from the first column of mesClient at the box's index; this
                    // relies on the box listing mesClient in the same order.
                    string numClt = "'" + mesClient.Rows[cbClient.SelectedIndex][0].ToString().Replace("'", "''") + "'";
                    string NomClt = "'" + cbClient.Text.Replace("'", "''") + "'";
                    string datEAC = "'" + dpDateConsigne.Text.Replace("'", "''") + "'";
                    // An empty date gives the literal "''", which is replaced by null.
                    datEAC = datEAC != "''" ? datEAC : "null";
                    string resAC = "'" + tbResponsable.Text.Replace("'", "''") + "'";
                    string obsAC = "'" + tbObservation.Text.Replace("'", "''") + "'";

                    if (laManip == 'I')
                    {
                        // Each grid line is inserted and its quantity taken from the article's
                        // stock.
                        foreach (var item in newConsigne.AsEnumerable())
                        {
                            nomAr = item["NomArticle"].ToString();
                            numArt = _article.QuelNum(nomAr);
                            qntArt = item["QuantiteArticle"].ToString().Replace(",", ".");
                            // A line without a known article number or without a quantity stops
                            // the loop; ok becomes false and the rollback below undoes the lines
                            // already written.
                            if (numArt != "" && qntArt != "")
                            {
                                qntArt = NombreSql(qntArt);
                                numLigne = "'" + item["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                garantA = "'" + item["GarantieConsigne"].ToString().Replace("'", "''") + "'";

                                nomAr = "'" + nomAr.Replace("'", "''") + "'";
                                numArt = "'" + numArt.Replace("'", "''") + "'";

                                sqlQuery = "insert into tb_Consigne (NumeroConsigne, NumeroClient, Client, NumeroLigne, NumeroArticle, NomArticle, QuantiteArticle, GarantieConsigne, DateConsigne, ResponsableConsigne, Observation ) values (" + numeroCMD + "," + numClt + "," + NomClt + "," + numLigne + "," + numArt + "," + nomAr + "," + qntArt + "," + garantA + "," + datEAC + "," + resAC + "," + obsAC + ");";
                                OleDbCommand _MyCMD = new OleDbCommand(sqlQuery, Conn, _transact);
                                _MyCMD.ExecuteNonQuery();

                                string updateStock = "update tb_Article set StockArticle = (StockArticle - " + qntArt + ") where NumeroArticle =" + numArt + ";";
                                _MyCMD = new OleDbCommand(updateStock, Conn, _transact);
                                _MyCMD.ExecuteNonQuery();
                            }
                            else
                            {
                                msgManip = "La quatité du stock à consigner est obligatoire...";
                                ok = false;
                                break;
                            }
                        }
                        if (ok) msgManip = "Consigne enregistré avec succès...";
                    }

                    if (laManip == 'U')
                    {
                        // Marks the grid rows as unchanged and removes rows deleted in the grid,
                        // so the loops compare content with updateTampon and a removed line counts
                        // as a deletion.
                        newConsigne.AcceptChanges();

                        //modification et ajout
                        foreach (var item in newConsigne.AsEnumerable())
                        {
                            bool isModif = false;
                            nomAr = item["NomArticle"].ToString();
                            numArt = _article.QuelNum(nomAr);
                            qntArt = item["QuantiteArticle"].ToString().Replace(",", ".");

                            if (numArt != "" && qntArt != "")
                            {
                                qntArt = NombreSql(qntArt);
                                string numCtr = "", numLig = "", numCmd = "", qtchange = "0";

                                foreach (DataRow tmp in updateTampon.AsEnumerable())
                                {
                                    // A grid line matches a stored line by NumControle and article
                                    // name. A line added in the grid has no NumControle yet, so it
                                    // matches nothing and is inserted.
                                    if (tmp["NumControle"].ToString() == item["NumControle"].ToString() && tmp["NomArticle"].ToString() == item["NomArticle"].ToString())
                                    {
                                        numCtr = tmp["NumControle"].ToString();
                                        numLig = "'" + tmp["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                        numCmd = "'" + tmp["NumeroConsigne"].ToString().Replace("'", "''") + "'";

                                        qtchange = tmp["QuantiteArticle"].ToString().Replace(",", ".");

                                        isModif = true;
                                        break;
                                    }
                                }

                                numLigne = "'" + item["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                garantA = "'" + item["GarantieConsigne"].ToString().Replace("'", "''") + "'";
                                nomAr = "'" + nomAr.Replace("'", "''") + "'";
                                numArt = "'" + numArt.Replace("'", "''") + "'";

                                if (isModif)
                                {
                                    // Old minus new quantity. Stored 10, new 7: difqt 3, row
                                    // becomes 10 - 3 = 7 and 3 go back to stock. New 12: difqt -2,
                                    // row becomes 12 and 2 leave stock.
                                    float difqt = float.Parse(qtchange, CultureInfo.InvariantCulture) - float.Parse(qntArt, CultureInfo.InvariantCulture);

                                    // difqt is formatted in the current culture, so its comma
                                    // becomes a dot before NombreSql.
                                    qtchange = NombreSql(difqt.ToString().Replace(",", "."));

                                    sqlQuery = "update tb_Consigne set NumeroConsigne=" + numeroCMD + ", NumeroClient=" + numClt + ", Client=" + NomClt + ", NumeroLigne=" + numLigne + ", NumeroArticle=" + numArt + ", NomArticle=" + nomAr + ", QuantiteArticle=(QuantiteArticle - " + qtchange + "), GarantieConsigne=" + garantA + ", DateConsigne=" + datEAC + ", ResponsableConsigne=" + resAC + ", Observation=" + obsAC + " where NumeroConsigne=" + numCmd + " and NumeroLigne=" + numLig + " and NumControle =" + numCtr + ";";
                                    OleDbCommand _MyCMD = new OleDbCommand(sqlQuery, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();

                                    string updateStock = "update tb_Article set StockArticle = (StockArticle + " + qtchange + ") where NumeroArticle =" + numArt + ";";
                                    _MyCMD = new OleDbCommand(updateStock, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();
                                }
                                else
                                {
                                    //ajout de commande en modif
                                    sqlQuery = "insert into tb_Consigne (NumeroConsigne, NumeroClient, Client, NumeroLigne, NumeroArticle, NomArticle, QuantiteArticle, GarantieConsigne, DateConsigne, ResponsableConsigne, Observation ) values (" + numeroCMD + "," + numClt + "," + NomClt + "," + numLigne + "," + numArt + "," + nomAr + "," + qntArt + "," + garantA + "," + datEAC + "," + resAC + "," + obsAC + ");";
                                    OleDbCommand _MyCMD = new OleDbCommand(sqlQuery, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();

                                    string updateStock = "update tb_Article set StockArticle = (StockArticle - " + qntArt + ") where NumeroArticle =" + numArt + ";";
                                    _MyCMD = new OleDbCommand(updateStock, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();
                                }
                            }
                            else
                            {
                                msgManip = "La quatité du stock à consigner est obligatoire...";
                                ok = false;
                                break;
                            }
                        }

                        //delete
                        if (ok)
                        {
                            // Runs only when every line was written. Each stored line with no
                            // match in the grid is deleted and its quantity returned to stock.
                            foreach (DataRow old_l in updateTampon.AsEnumerable())
                            {
                                bool isDelete = true;
                                foreach (var newCMD in newConsigne.AsEnumerable())
                                {
                                    if (newCMD["NumControle"].ToString() == old_l["NumControle"].ToString() && newCMD["NomArticle"].ToString() == old_l["NomArticle"].ToString())
                                    {
                                        isDelete = false;
                                        break;
                                    }
                                }
                                if (isDelete)
                                {
                                    string numCtr = old_l["NumControle"].ToString();
                                    string numLig = "'" + old_l["NumeroLigne"].ToString().Replace("'", "''") + "'";
                                    string numCmd = "'" + old_l["NumeroConsigne"].ToString().Replace("'", "''") + "'";
                                    nomAr = old_l["NomArticle"].ToString();
                                    numArt = _article.QuelNum(nomAr);
                                    string qte = NombreSql(old_l["QuantiteArticle"].ToString().Replace(",", "."));

                                    sqlQuery = "delete from tb_Consigne where NumeroConsigne=" + numCmd + " and NumeroLigne=" + numLig + " and NumControle =" + numCtr + ";";
                                    OleDbCommand _MyCMD = new OleDbCommand(sqlQuery, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();

                                    // numArt is still the raw article number here, so it is quoted
                                    // at this point.
                                    string updateStock = "update tb_Article set StockArticle = (StockArticle + " + qte + ") where NumeroArticle ='" + numArt.Replace("'", "''") + "';";
                                    _MyCMD = new OleDbCommand(updateStock, Conn, _transact);
                                    _MyCMD.ExecuteNonQuery();
                                }
                            }
                            msgManip = "Modification validée avec succès...";
                        }
                    }
                }

                if (laManip == 'D')
                {
                    // The returned quantities come from the stored lines, read in this transaction
                    // just before they are deleted, not from the cache of the last ChargerDB.
                    if (dsConsigne.Tables.Contains("_supLng")) dsConsigne.Tables["_supLng"].Clear();
                    // The command carries _transact, as OLE DB requires for a command run on a
                    // connection with a pending transaction.
                    MyAdapter.SelectCommand = new OleDbCommand("select * from tb_Consigne where NumeroConsigne=?; ", Conn, _transact);
                    MyAdapter.SelectCommand.Parameters.AddWithValue("@NumeroConsigne", tbNumeroConsigne.Text);
                    MyAdapter.Fill(dsConsigne, "_supLng");

                    sqlQuery = "delete from tb_Consigne where NumeroConsigne=?; ";
                    OleDbCommand _MyCMD = new OleDbCommand(sqlQuery, Conn, _transact);
                    _MyCMD.Parameters.AddWithValue("@NumeroConsigne", tbNumeroConsigne.Text);
                    _MyCMD.ExecuteNonQuery();

                    // Each deleted line returns its quantity to its article's stock; a line whose
                    // article or quantity is missing stops the loop and rolls everything back.
                    var lstCMD = from mlst in dsConsigne.Tables["_supLng"].AsEnumerable() select mlst;
                    foreach (DataRow supLcmd in lstCMD.AsEnumerable())
                    {
                        nomAr = supLcmd["NomArticle"].ToString();
                        numArt = _article.QuelNum(nomAr);
                        qntArt = supLcmd["QuantiteArticle"].ToString().Replace(",", ".");

                        if (numArt != "" && qntArt != "")
                        {
                            qntArt = NombreSql(qntArt);
                            string updateStock = "update tb_Article set StockArticle = (StockArticle + " + qntArt + ") where NumeroArticle ='" + numArt.Replace("'", "''") + "';";
                            _MyCMD = new OleDbCommand(updateStock, Conn, _transact);
                            _MyCMD.ExecuteNonQuery();
                        }
                        else
                        {
                            msgManip = "Erreur l'article: impossible de supprimer...";
                            ok = false;
                            break;
                        }
                    }
                    if (ok) msgManip = "Suppression effectuée avec succès...";
                }

                // Saving is disabled after a commit so the same changes are not written twice.
                if (ok)
                {
                    _transact.Commit();
                    btEnregistrer.IsEnabled = false;
                }
                else
                {
                    _transact.Rollback();
                }
                Conn.Close();
                _numReference = "";
            }
            catch (Exception ex)
            {
                // After Commit or Rollback the transaction's Connection is null, so it is rolled
                // back only if still pending.
                if (_transact != null && _transact.Connection != null) _transact.Rollback();
                Conn.Close();
                // btEnregistrer_Click shows msgManip after this returns, so a failure shows the
                // exception text and then this hint.
                msgManip = "Cela peut arriver si un type de données n'est pas correct ou que les références de la consigne existent déjà. \n Vérifiez vos données et réessayez…";
                MessageBox.Show(ex.Message, "Facture+ : Mise à jour consigne", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void DgCell_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                // Losing focus also numbers the line and checks its quantity.
                if (manip) AjoutLigneConsigne();

                // "TheNext" is the header of the guarantee column in the XAML (the only column with
                // a header; the header row is hidden). Once the focus has left that last cell, not
                // just gone into its editing box, editing moves to the article column of the next
                // row; past the last row the error is dropped.
                if (!((DataGridCell)sender).IsKeyboardFocusWithin && dGItems.CurrentColumn.Header.ToString() == "TheNext")
                {
                    _indexAjout = dGItems.SelectedIndex + 1;
                    // With no selected row SelectedIndex is -1, giving 0, which is turned into 1.
                    _indexAjout = _indexAjout == 0 ? 1 : _indexAjout;

                    DataGridCellInfo cellInfo_Col2 = new DataGridCellInfo(dGItems.Items[_indexAjout], dGItems.Columns[1]);
                    dGItems.CurrentCell = cellInfo_Col2;
                    dGItems.ScrollIntoView(dGItems.Items[_indexAjout]);
                }
            }
            catch (Exception) { }
        }

        private void DgCell_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Entering a cell also numbers the line, so a new row is numbered as soon as it is
            // reached.
            if (manip) AjoutLigneConsigne();
        }
        private void btSuivante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroConsigne.Text != "")
            {
                // If the number cannot be incremented, "" is searched: no line matches, the box is
                // emptied and the not-found message appears.
                string _leNext = IncrementNum(tbNumeroConsigne.Text);
                RechercheConsigne(_leNext);
            }
        }

        private void btPrecedante_Click(object sender, RoutedEventArgs e)
        {
            if (tbNumeroConsigne.Text != "")
            {
                // Same for the previous number through DecrementNum.
                string _lePrev = DecrementNum(tbNumeroConsigne.Text);
                RechercheConsigne(_lePrev);
            }
        }

        private void tbRecherche_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Enter in the search box acts like the search button.
            if (e.Key == Key.Return)
            {
                btRechercher_Click(sender, e);
            }
        }

        private void btNouvelleConsigne_Click(object sender, RoutedEventArgs e)
        {
            NouvelleConsigne();
        }

        private void btRechercher_Click(object sender, RoutedEventArgs e)
        {
            // The box's prompt text counts as empty.
            if (tbRecherche.Text != "" && tbRecherche.Text != "Numéro recherche ici !!!")
            {
                RechercheConsigne(tbRecherche.Text);
            }
            else
            {
                MessageBox.Show("Saisissez le numéro de référence de la consigne à chercher d'abord !!!", "Facture+ : Recherche", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void btEnregistrer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex must be above 0 and a number present; in modes 'R' and 'D' nothing
                // is saved.
                if (cbClient.SelectedIndex > 0 && tbNumeroConsigne.Text != "")
                {
                    if (_manip == 'I')
                    {
                        string message = "Voulez vous enregistrer cetle consigne ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Nouvelle consigne", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipConsigne(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Nouvelle consigne", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }

                    if (_manip == 'U')
                    {
                        string message = "Voulez vous valider les modifications sur cette consigne ?";
                        MessageBoxResult result = MessageBox.Show(message, "Facture+ : Modification consigne", MessageBoxButton.YesNo, MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            ManipConsigne(_manip);
                            MessageBox.Show(msgManip, "Facture+ : Modification consigne", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Un numéro de référence et un client sont obligatoire!!!", "Facture+ : Enregistrement consigne", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Facture+ : Enregistrement consigne", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btModifConsigne_Click(object sender, RoutedEventArgs e)
        {
            ModificationConsigne();
        }

        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string message = "Voulez vous supprimer cette consigne ?";
            MessageBoxResult result = MessageBox.Show(message, "Facture+ : Suppression consigne", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The mode stays 'D' after deleting, so saving does nothing until new or edit mode
                // is chosen.
                _manip = 'D';
                if (tbNumeroConsigne.Text != "")
                {
                    ManipConsigne(_manip);
                    MessageBox.Show(msgManip, "Facture+ : Suppression consigne", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                // Reloads the cache so later searches no longer find the deleted lines.
                ChargerDB();
            }
        }

        //CHECK FOCUS ON GETFOCUS
        private void tb_GotFocus(object sender, RoutedEventArgs e)
        {
            // Records the number on screen when a text box gains focus, keeping the earlier value
            // when the box is empty; ModificationConsigne and ManipConsigne use it to find the
            // stored lines.
            _numReference = tbNumeroConsigne.Text != "" ? tbNumeroConsigne.Text : _numReference;
        }

        //AUTRE LOGIC
        private void tbRecherche_GotFocus(object sender, RoutedEventArgs e)
        {
            // Clears the prompt text as soon as the search box gains focus.
            tbRecherche.Text = "";
        }

        private void dGItems_GotFocus(object sender, RoutedEventArgs e)
        {
            // Runs once after NouvelleConsigne, selecting the first item so entry starts at the
            // top of the grid.
            if (gridFoc)
            {
                gridFoc = false;
                dGItems.SelectedItem = dGItems.Items[0];
                dGItems.ScrollIntoView(dGItems.Items[0]);
            }
        }

        private void tbNomS_TextChanged(object sender, TextChangedEventArgs e)
        {
            // LieParam runs on the first change only, then this handler does nothing.
            if (contParam)
            {
                LieParam();
                contParam = false;
            }
        }

        private void btAcceuil_Click(object sender, RoutedEventArgs e)
        {
            // Brings the main window to the front before this one closes.
            Application.Current.MainWindow.Activate();
            Close();
        }

        private void btQuitter_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btAjoutClient_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btProduit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        private void btlisting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the listing window without blocking this one.
            LesListings listing = new LesListings("o");
            listing.Show();
        }

        private void btImprimer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PrintDialog pd = new PrintDialog();
                if (pd.ShowDialog() == true)
                {
                    // Prints the whole window as shown, with the deposit number in the print job
                    // name.
                    pd.PrintVisual(this, "Impression consigne " + tbNumeroConsigne.Text);
                }
            }
            catch (Exception _err)
            {
                MessageBox.Show(_err.Message, "Facture+ : Impression", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
