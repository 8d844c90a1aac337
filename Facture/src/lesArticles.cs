/*
 * Loads the articles currently on sale from the Access database through OLE DB and turns each one,
 * or each active lot, into a display label that is added to the list itself. Each label gets a
 * matching `_Data` row at the same index. The row holds the label, a pipe-joined data string, the
 * lot reference and the "manufacture|expiry" dates. The three `Quel_` methods scan `_Data` for a
 * label and return one of those columns, so they give results only after the constructor has
 * filled it. Load and lookup errors are reported in message boxes rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;
namespace Facture_
{
    /// <summary>
    /// One invoice line, with every value, amounts and quantities included, held as text.
    /// </summary>
    public class LignesFacture
    {
        public string NumeroLigne { get; set; }
        public string NomArticle { get; set; }
        public string PrixUnitaireArticle { get; set; }
        public string QuantiteCmdArticle { get; set; }
        public string MontantArticle { get; set; }
        public string Remise { get; set; }
    }
    /// <summary>
    /// The list holds only the labels; the data behind label k sits in `_Data` row k, because each
    /// `Add` is paired with writes at the same index `i`.
    /// </summary>
    public class lesArticles : List<string>
    {
        /// <summary>
        /// Set to true once the article query has run and the connection is closed.
        /// </summary>
        public bool deja = false;
        public string NumeroArticle { get; set; }
        public string NomArticle { get; set; }
        public string DescriptionArticle { get; set; }
        public string NumLot { get; set; }
        public string DateFab { get; set; }
        public string DatePer { get; set; }
        public string QuantiteDispo { get; set; }
        public string SeuilAt { get; set; }
        public string RefLot { get; set; }
        public string PrixArticle { get; set; }
        public bool isGestStock { get; set; }
        private bool _isGesLo = false;
        /// <summary>
        /// Column 0 holds the label, 1
        /// "NumeroArticle|NumLot|SeuilAt|PrixArticle|quantity|isGestStock", 2 the lot reference, 3
        /// "DateFab|DatePer"; the constructor replaces this array with one sized to the filtered
        /// rows.
        /// </summary>
        public string[,] _Data = new string[1000, 4];
        public lesArticles()
        {
            OleDbConnection _conn = new OleDbConnection();
            try
            {
                if (deja == false)
                {
                    // Insère les noms des articles en vente dans la liste Deroulant
                    string sqlconn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER;";
                    OleDbDataAdapter _da = new OleDbDataAdapter();
                    DataSet _ds = new DataSet();
                    _conn.ConnectionString = sqlconn;
                    _conn.Open(); //Ouverture de BDD

                    //Vérifier si la gestion de lot est activée
                    _ds.Clear();
                    // This first query only checks whether any article uses lot management; its
                    // result picks which article query runs next.
                    _da.SelectCommand = new OleDbCommand("select * from tb_Article where GestionLot= True", _conn);
                    _da.Fill(_ds, "tb_Geslo");

                    _isGesLo = _ds.Tables["tb_Geslo"].Rows.Count > 0 ? true : false;

                    //La Population de la liste ci-dessous ordonnée selon l'ordre de created date d'enregistrement de l'article
                    string si = "";
                    if (_isGesLo)
                    {
                        // The left join yields one row per lot, and a single row with null lot
                        // columns for an article without lots, ordered by lot arrival date.
                        // Articles with no stock are kept when their type is a service-like type.
                        si = "select ar.NumeroArticle, ar.NomArticle, ar.DescriptionArticle, ar.TypeArticle, ar.StockArticle, ar.StatutArticle, ar.GestionLot, ar.SeuilAlerteSotck, ar.PrixVenteUnitaire, " +
                               "lo.NumeroLot, lo.DateFabrication, lo.DatePeremption, lo.StatutLot, lo.QtActuelle, lo.DateArrivage, lo.NumeroReference " +
                               "from tb_Article as ar left join tb_LotArticle as lo on ar.NumeroArticle=lo.NumeroArticle where ar.StockArticle > 0 or (ar.TypeArticle like 'Prestation' or ar.TypeArticle like 'Service' or ar.TypeArticle like 'Infini') order by lo.DateArrivage;";
                    }
                    else
                    {
                        // Same article filter without lot columns, ordered by `NumControle`.
                        si = "select ar.NumeroArticle, ar.NomArticle, ar.DescriptionArticle, ar.TypeArticle, ar.StockArticle, ar.StatutArticle, ar.GestionLot, ar.SeuilAlerteSotck, ar.PrixVenteUnitaire " +
                               "from tb_Article as ar where ar.StockArticle > 0 or (ar.TypeArticle like 'Prestation' or ar.TypeArticle like 'Service' or ar.TypeArticle like 'Infini') order by ar.NumControle;";
                    }

                    _da.SelectCommand = new OleDbCommand(si, _conn);
                    _da.Fill(_ds, "tb_rticle");
                    _conn.Close();
                    deja = true;

                    try
                    {
                        EnumerableRowCollection<DataRow> tb_prod;
                        if (_isGesLo == false)
                        {
                            tb_prod = _ds.Tables["tb_rticle"].AsEnumerable().Where(mp => mp.Field<string>("StatutArticle") == "Actif - En vente");
                        }
                        else
                        {
                            // In lot mode, an active article is kept if it has no lot management,
                            // or if the row's lot is active with a current quantity above zero.
                            tb_prod = _ds.Tables["tb_rticle"].AsEnumerable().Where(mp => mp.Field<string>("StatutArticle") == "Actif - En vente" && (mp.Field<bool>("GestionLot") == false || (mp.Field<float?>("QtActuelle") > 0 && mp.Field<string>("StatutLot") == "Actif - En vente")));
                        }
                        // Rows skipped by the de-duplication below leave trailing null rows, which
                        // the lookup loops treat as the end of the data.
                        _Data = new string[tb_prod.Count(), 4];
                        int i = -1; bool isGestLot = false;
                        List<string> dejaListes = new List<string>();
                        foreach (System.Data.DataRow myrow in tb_prod)
                        {
                            // The per-row lot flag is read only in lot mode; otherwise every row
                            // takes the non-lot branch.
                            isGestLot = _isGesLo == true ? bool.Parse(myrow["GestionLot"].ToString()) : false;

                            NumeroArticle = myrow["NumeroArticle"].ToString();
                            NomArticle = myrow["NomArticle"].ToString();
                            DescriptionArticle = myrow["DescriptionArticle"].ToString();
                            QuantiteDispo = myrow["StockArticle"].ToString();
                            // Without lot mode there are no lot columns to read, so fixed
                            // placeholders are used.
                            NumLot = _isGesLo == true ? myrow["NumeroLot"].ToString() : "lot-unique";
                            DateFab = _isGesLo == true ? myrow["DateFabrication"].ToString() : "--";
                            DatePer = _isGesLo == true ? myrow["DatePeremption"].ToString() : "--";
                            RefLot = _isGesLo == true ? myrow["NumeroReference"].ToString() : "--";
                            SeuilAt = myrow["SeuilAlerteSotck"].ToString();
                            PrixArticle = myrow["PrixVenteUnitaire"].ToString();
                            // Empty dates become "--" so column 3 always holds two non-empty parts
                            // around the pipe.
                            DateFab = DateFab != "" ? DateFab : "--";
                            DatePer = DatePer != "" ? DatePer : "--";
                            // Example: article "A12", lot "lot-unique", threshold 5, price 1500
                            // give "A12|lot-unique|5|1500|"; appending quantity 30 and the stock
                            // flag then gives "A12|lot-unique|5|1500|30|True".
                            string donneesArticle = NumeroArticle + "|" + NumLot + "|" + SeuilAt + "|" + PrixArticle + "|";
                            if (isGestLot == false)
                            {
                                // The join repeats an article once per lot row, so an article
                                // without lot management is listed only on its first row.
                                if (!dejaListes.Contains(NumeroArticle))
                                {
                                    // Types starting with "Infi", "Presta" or "Serv" are not
                                    // stock-tracked and get False; every other type gets True.
                                    isGestStock = myrow["TypeArticle"].ToString().StartsWith("Infi") || myrow["TypeArticle"].ToString().StartsWith("Presta") || myrow["TypeArticle"].ToString().StartsWith("Serv") ? false : true;
                                    donneesArticle += QuantiteDispo + "|"; donneesArticle += isGestStock.ToString();
                                    i++;
                                    Add(NomArticle + " : " + DescriptionArticle);
                                    _Data[i, 0] = NomArticle + " : " + DescriptionArticle;
                                    _Data[i, 1] = donneesArticle;
                                    _Data[i, 2] = RefLot;
                                    _Data[i, 3] = DateFab + "|" + DatePer;
                                    dejaListes.Add(NumeroArticle);
                                }
                            }
                            else
                            {
                                // A lot row reports the lot's current quantity instead of the
                                // article stock. The "-RefLot" suffix gives each lot its own
                                // label, so lots are never de-duplicated.
                                isGestStock = true; QuantiteDispo = myrow["QtActuelle"].ToString();
                                donneesArticle += QuantiteDispo + "|"; donneesArticle += isGestStock.ToString();
                                i++;
                                Add(NomArticle + " : " + DescriptionArticle + "-" + RefLot);
                                _Data[i, 0] = NomArticle + " : " + DescriptionArticle + "-" + RefLot;
                                _Data[i, 1] = donneesArticle;
                                _Data[i, 2] = RefLot;
                                _Data[i, 3] = DateFab + "|" + DatePer;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
            catch (Exception)
            {
                //Arreter la connexion à la table SQL
                _conn.Close();
                MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Does a case-sensitive linear scan on the label and returns column 1 of the first match,
        /// or "0" when no label matches before the first empty row.
        /// </summary>
        public string Quel_Data(string _lArticle)
        {
            string s = "0";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string a_ =_Data[i, 0];
                    if (a_ == _lArticle)
                    {
                        s = _Data[i, 1]; break;
                    }
                    else
                    {
                        // Row 0 is tested before this null check, so an empty table still returns
                        // "0".
                        if (a_ == null) { break; }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return s;
        }

        /// <summary>
        /// Matches labels case-insensitively through `ToUpper` and returns the lot reference in
        /// column 2. When no label matches or an exception occurs, it returns the empty-string
        /// default, because the exception is swallowed silently.
        /// </summary>
        public string Quel_RefLo(string _lArticle)
        {
            string s = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string a_ = _Data[i, 0];
                    if (a_.ToUpper() ==_lArticle.ToUpper())
                    {
                        s = _Data[i, 2]; break;
                    }
                    else
                    {
                        if (a_ == null)
                        { break; }
                    }
                }
            }
            catch (Exception)
            {
            }
            return s;
        }

        /// <summary>
        /// Uses the same scan as `Quel_RefLo` but returns column 3. The default "--|--" has the
        /// same shape as a stored value, so callers can split on the pipe whether or not a label
        /// matched.
        /// </summary>
        public string Quel_Peremp(string _lArticle)
        {
            string s = "--|--";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string a_ = _Data[i, 0];
                    if (a_.ToUpper() ==_lArticle.ToUpper())
                    {
                        s = _Data[i, 3]; break;
                    }
                    else
                    {
                        if (a_ == null)
                        { break; }
                    }
                }
            }
            catch (Exception)
            {
            }
            return s;
        }
    }
}
