/*
 * Loads the articles that can be sold from the stock database and keeps them in two parallel
 * forms: the list itself holds display labels, and the `_Data` grid holds each label's item
 * number, stock, batch and dates in the row with the same index. The constructor does all the
 * loading in one pass, reading articles joined to their batches and ordering them by arrival date.
 * It adds one entry per item without batch management and one entry per qualifying batch
 * otherwise. `Quel_Data` and `Quel_RefLo` then look up a label in the grid and return stored
 * values for it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;

namespace Facture_
{
    public class lesArticlesST : List <string>
    {
        /// <summary>
        /// These properties are overwritten for every row the constructor reads, so afterwards they
        /// hold the values of the last row processed, not of any one chosen article.
        /// </summary>
        public string NumeroArticle { get; set; }
        public string NomArticle { get; set; }
        public string DescriptionArticle { get; set; }
        public string NumLot { get; set; }
        public string DateFab { get; set; }
        public string DatePer { get; set; }
        public string QuantiteDispo { get; set; }
        public string SeuilAt { get; set; }
        public string RefLot { get; set; }

        
        /// <summary>
        /// Starts false on every new instance and is set to true only after the dataset has been
        /// filled.
        /// </summary>
        public bool deja = false;
        
        
        
        /// <summary>
        /// Each row matches the entry at the same position in the list, with columns for number,
        /// label, stock, batch, alert threshold, manufacture date, expiry date and batch reference;
        /// the constructor sizes it to the rows read.
        /// </summary>
        public string[,] _Data = new string[1000, 8];
        /// <summary>
        /// on remplit tout les objets
        /// </summary>
        public lesArticlesST()
        {
            // Declared outside the try block so that the outer catch can close it if opening or
            // filling fails.
            OleDbConnection sConnex = new OleDbConnection();
            try
            {
                if (!deja)
                {
                    // The database file is looked up in the application's base directory.
                    String mConnex = @"Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory
                                  + @"\bdfbz; Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD;";
                    OleDbDataAdapter mAdapter = new OleDbDataAdapter();
                    DataSet mDataset = new DataSet();
                    // Batch columns come from a left join, so an article with no batch still gives
                    // one row, with null batch fields. Articles with no stock and the three
                    // excluded article types never reach the code below.
                    String requete = @"select ar.NumeroArticle, ar.NomArticle, ar.DescriptionArticle, ar.TypeArticle, ar.StockArticle, ar.StatutArticle, ar.GestionLot,ar.SeuilAlerteSotck, "
                       + "lo.NumeroLot, lo.DateFabrication, lo.DatePeremption, lo.StatutLot, lo.QtActuelle, lo.DateArrivage, lo.NumeroReference "
                       + "from tb_Article as ar left join tb_LotArticle as lo on ar.NumeroArticle=lo.NumeroArticle "
                       + "where ar.StockArticle > 0 "
                       + "and (ar.TypeArticle not like 'Prestation' and ar.TypeArticle not like 'Service' and ar.TypeArticle not like 'Infini'); ";

                    sConnex.ConnectionString = mConnex;
                    sConnex.Open();
                    mDataset.Clear();
                    mAdapter.SelectCommand = new OleDbCommand(requete, sConnex);
                    // The table name given here is the one the query below reads back.
                    mAdapter.Fill(mDataset, "tb_rticle");
                    sConnex.Close();
                    deja = true;

                    #region Listes des articles et des Lots fifo qui axplore le dataset
                    try
                    {
                        // Keeps active articles only. A batch-managed article also needs a batch
                        // with remaining quantity and an active batch status. Ordering by arrival
                        // date puts older batches first.
                        var n = from ar in mDataset.Tables["tb_rticle"].AsEnumerable()
                                      where ar.Field<String>("StatutArticle") == "Actif - En vente" || ar.Field<String>("StatutArticle") == "Actif - En Mouvement"
                                      where ar.Field<bool>("GestionLot") == false || (ar.Field<float?>("QtActuelle") > 0 && (ar.Field<String>("StatutLot") == "Actif - En vente" || ar.Field<String>("StatutLot") == "Actif - En Mouvement"))
                                      orderby ar.Field<DateTime?>("DateArrivage")
                                      select ar;
                        // `Count()` runs the query and sizes the grid to every filtered row. When
                        // one item without batches appears on several rows, only its first row is
                        // filled and the trailing rows stay null.
                        _Data = new string[n.Count(), 8];
                        // The index starts at -1 and is incremented before each write, so the
                        // first entry lands in row 0.
                        var i = -1;
                        var isGestLot = false;
                        var dejaListes = new List<string>();
                        foreach (DataRow r in n)
                        {
                            // The flag is read back from its string form, for example "True" or
                            // "False".
                            isGestLot = Convert.ToBoolean(r["GestionLot"].ToString());
                            NumeroArticle = r["NumeroArticle"].ToString();
                            NomArticle = r["NomArticle"].ToString();
                            DescriptionArticle = r["DescriptionArticle"].ToString();
                            QuantiteDispo = r["StockArticle"].ToString();
                            NumLot = r["NumeroLot"].ToString();
                            DateFab = r["DateFabrication"].ToString();
                            DatePer = r["DatePeremption"].ToString();
                            SeuilAt = r["SeuilAlerteSotck"].ToString();
                            RefLot = r["NumeroReference"].ToString();


                            if (isGestLot == false)
                            {
                                // Without batch management an item adds only one entry; a later row
                                // with an item number already listed adds nothing.
                                if (!dejaListes.Contains(NumeroArticle))
                                {
                                    i++;
                                    this.Add(NomArticle + " : " + DescriptionArticle);
                                    _Data[i, 0] = NumeroArticle;
                                    _Data[i, 1] = NomArticle + " : " + DescriptionArticle;
                                    _Data[i, 2] = QuantiteDispo; // le stock
                                    _Data[i, 3] = NumLot;  // le n° du lot fifo
                                    _Data[i, 4] = SeuilAt;
                                    _Data[i, 5] = DateFab;
                                    _Data[i, 6] = DatePer;
                                    _Data[i, 7] = RefLot;

                                }

                                // The number is recorded on every row of the item, not just the
                                // first, so any repeat of it is skipped.
                                dejaListes.Add(NumeroArticle);
                            }
                            //gestion active
                            else
                            {
                                // Every row of a batch-managed article becomes its own entry. The
                                // label gets the batch reference appended, so two batches of one
                                // article stay distinct.
                                i++;
                                this.Add(NomArticle + " : " + DescriptionArticle + "-" + RefLot);
                                // For a batch entry the stock shown is the batch's current
                                // quantity, replacing the article-wide stock read above.
                                QuantiteDispo = r["QtActuelle"].ToString();// le stock du lot
                                _Data[i, 0] = NumeroArticle;
                                _Data[i, 1] = NomArticle + " : " + DescriptionArticle + "-" + RefLot;
                                _Data[i, 2] = QuantiteDispo; // le stock du lot
                                _Data[i, 3] = NumLot;  // le n° du lot fifo
                                _Data[i, 4] = SeuilAt;
                                _Data[i, 5] = DateFab;
                                _Data[i, 6] = DatePer;
                                _Data[i, 7] = RefLot;
                            }


                        }
                    }
                    catch (Exception)
                    {
                        // A failure while reading the rows leaves the entries added so far in
                        // place and only shows this message.
                        System.Windows.MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    #endregion
                }

               
                }
            catch (Exception)
            {
                // Any failure outside the row loop, including opening the connection, ends up
                // here. Nothing is loaded and the user is told to check database access.
                sConnex.Close();
                System.Windows.MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Finds the first grid row whose label equals the given text, ignoring case. It returns
        /// that row's fields joined with "|", or an empty string when no row matches or the search
        /// throws. For example, a row holding "A12", "Stylo : Bleu", "40", "L3", "5", and two dates
        /// gives "A12|40|L3|5|date1|date2" for the input "stylo : bleu".
        /// </summary>
        public String Quel_Data(String _lArticle)
        {
            String _valeur = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    var _text = _Data[i, 1];
                    if (_text.ToUpper() == _lArticle.ToUpper())
                    {
                        // The label in column 1 and the batch reference in column 7 are left out
                        // of the result. Callers split it on "|" to get six values: number, stock,
                        // batch, threshold, manufacture date and expiry date.
                        _valeur = _Data[i, 0] + "|" + _Data[i, 2] + "|" + _Data[i, 3] + "|" + _Data[i, 4] + "|" + _Data[i, 5] + "|" + _Data[i, 6];
                        break;
                    }

                    if (_text == null)
                    {
                        break;
                    }


                }
            }
            catch (Exception)
            {
                
               
            }

            return _valeur;
        }
        /// <summary>
        /// Uses the same case-insensitive label search as `Quel_Data`, but returns only the batch
        /// reference from column 7. It returns an empty string when nothing matches.
        /// </summary>
        public String Quel_RefLo(String _lArticle)
        {
            String _valeur = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    var _text = _Data[i, 1];
                    if (_text.ToUpper() == _lArticle.ToUpper())
                    {

                        _valeur = _Data[i, 7];
                        break;
                    }

                    if (_text == null)
                    {
                        break;
                    }


                }
            }
            catch (Exception)
            {


            }

            return _valeur;
        }
       
    }
}
