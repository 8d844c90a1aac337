/*
 * Loads the articles whose status begins with "Consig" from a local password-protected database
 * into a list of "Nom : Description" labels and a parallel table of label, number and stock. It
 * then resolves a label back to its number or stock. The constructor does all database work once.
 * QuelNum and QuelQuantite only scan the in-memory table, so they depend on the constructor having
 * filled it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data;
using System.Data.OleDb;
using System.Windows;

namespace Facture_
{
   /// <summary>
   /// The list's own entries are the display labels, in query order; the same label sits in column
   /// 0 of _Data at the same index.
   /// </summary>
   public class lesArticlesCS : List<string>
    {
        /// <summary>
        /// After construction these four properties hold the values of the last row read, not of
        /// any selected article.
        /// </summary>
        public string NumeroArticle { get; set; }
        public string NomArticle { get; set; }
        public string DescriptionArticle { get; set; }
        public string QuantiteDispo { get; set; }

        /// <summary>
        /// It is false on entry to the constructor, so the load always runs; it becomes true once
        /// the adapter has filled the data set.
        /// </summary>
        public bool deja = false;

        /// <summary>
        /// Columns are label, article number and stock as text. If loading fails before the resize,
        /// this 1000-row table stays all null, so lookups find nothing and return an empty string.
        /// </summary>
        public string[,] _Data = new string[1000, 3];

        public lesArticlesCS()
        {
            OleDbConnection oldb = new OleDbConnection();
            try
            {
                if (deja == false)
                {
                     string conn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + System.AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
                    OleDbDataAdapter adapter = new OleDbDataAdapter();
                    DataSet ds = new DataSet();
                    string requete = "select * from tb_Article where StatutArticle like 'Consig%' ;";
                    oldb.ConnectionString = conn;
                    oldb.Open();
                    ds.Clear();
                    adapter.SelectCommand = new OleDbCommand(requete, oldb);
                    // The table name given here must match the one read back in the query below.
                    adapter.Fill(ds, "tb_rticle");
                    deja = true;
                    var les_Article =
                        from rArt in ds.Tables["tb_rticle"].AsEnumerable()
                        select new
                        {
                            NumeroArticle = rArt.Field<string>("NumeroArticle"),
                            NomArticle = rArt.Field<string>("NomArticle"),
                            DescriptionArticle = rArt.Field<string>("DescriptionArticle"),
                            QuantiteDispo = rArt.Field<double?>("StockArticle") ?? 0
                        };


                    // This sizes the table exactly to the row count, so no null row ends a
                    // successful load and lookups scan every row.
                    _Data = new string[les_Article.Count(), 3];
                    int n = -1;
                    foreach (var item in les_Article)
                    {
                        n++;
                        // A null article number throws here. Control goes to the catch, and rows
                        // added before it stay in the list and the table.
                        this.NumeroArticle = item.NumeroArticle.ToString();
                        this.NomArticle = item.NomArticle;
                        this.DescriptionArticle = item.DescriptionArticle;
                        this.QuantiteDispo = item.QuantiteDispo.ToString();

                        this.Add(this.NomArticle+" : "+this.DescriptionArticle);
                        _Data[n, 0] = this.NomArticle+" : "+this.DescriptionArticle;
                        _Data[n, 1] = this.NumeroArticle;
                        _Data[n, 2] = this.QuantiteDispo;
                    }
                }
                oldb.Close();
            }
            catch (Exception)
            {
                oldb.Close();
                MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public string QuelNum(string _lArticle)
        {
            string _NumArticle = "";
            try
            {
                // Rows are scanned in order and the first label matching without regard to case
                // wins. With two articles sharing a label, the later one is never returned.
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string _Article = _Data[i, 0];
                    // A null label marks the unfilled rest of the table, so the scan stops there.
                    if (_Article == null)
                    {
                        break;
                    }
                    else if (_Article.ToUpper() == _lArticle.ToUpper())
                    {
                        _NumArticle = _Data[i, 1];
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // A null argument makes ToUpper throw, which lands here and gives an empty result.
                MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _NumArticle;
        }

        /// <summary>
        /// This works like QuelNum but returns column 2, the stock text. It gives an empty string
        /// when nothing matches.
        /// </summary>
        public string QuelQuantite(string _lArticle)
        {
            string _Quantite = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string _Article = _Data[i, 0];
                    if (_Article == null)
                    {
                        break;
                    }
                    else if (_Article.ToUpper() == _lArticle.ToUpper())
                    {
                        _Quantite = _Data[i, 2];
                        break;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return _Quantite;
        }
    }
}
