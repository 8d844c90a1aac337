/*
 * Loads the stock articles into a list of "Nom : Description" strings for display, skipping the
 * Prestation, Service and Infini types. It also keeps a parallel two-column array that QuelNum
 * uses to map a chosen string back to its article number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Windows;

namespace Facture_
{
    public class lesArticlesArr : List<string>
    {
        /// <summary>
        /// Not assigned before the constructor's check, so it is still false there and the load
        /// always runs.
        /// </summary>
        public bool deja;
        /// <summary>
        /// After construction these three properties hold the last article read.
        /// </summary>
        public string NumeroArticle { get; set; }
        public string NomArticle { get; set; }
        public string DescriptionArticle { get; set; }
        /// <summary>
        /// Column 0 holds the same "Nom : Description" text added to the list and column 1 holds
        /// its article number. Slots fill from 0 with no gaps; the constructor sizes it to the rows
        /// read.
        /// </summary>
        public string[,] NumPArt = new string[1000, 2];

        public lesArticlesArr()
        {
            OleDbConnection cnn = new OleDbConnection();
         
            try
            {               

                // deja is false on this check, so this branch always runs.
                if (deja == false)
                {
                    string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
                    OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
                    DataSet ds = new DataSet();
                    String sqlArticle = "select * from tb_Article;";
                    cnn.ConnectionString = strConn;
                    cnn.Open();
                    ds.Clear();
                    
                    MyAdapter.SelectCommand = new OleDbCommand(sqlArticle, cnn);
                    MyAdapter.Fill(ds, "tb_rticle");

                    deja = true;

                    // Rows with a null TypeArticle pass these filters. The query is deferred, so
                    // Count() and the loop below each enumerate it.
                    var articlesStockes = from rArt in ds.Tables["tb_rticle"].AsEnumerable()
                                    where rArt.Field<string>("TypeArticle") != "Prestation"
                                    && rArt.Field<string>("TypeArticle") != "Service"
                                    && rArt.Field<string>("TypeArticle") != "Infini"
                                    select new
                                    {
                                        NumeroArticle = rArt.Field<string>("NumeroArticle"),
                                        NomArticle = rArt.Field<string>("NomArticle"),
                                        DescriptionArticle = rArt.Field<string>("DescriptionArticle")
                                    };
                    // If the constructor fails before this line, NumPArt keeps its initial
                    // 1000-row array with every slot null.
                    NumPArt = new string[articlesStockes.Count(), 2];
                    int y = -1;
                    foreach (var art in articlesStockes)
                    {
                        y++;

                        // A null name or description is read as empty.
                        NumeroArticle = art.NumeroArticle.ToString();
                        NomArticle = art.NomArticle;
                        DescriptionArticle = art.DescriptionArticle;

                        Add(NomArticle + " : " + DescriptionArticle);

                        NumPArt[y, 0] = NomArticle + " : " + DescriptionArticle;
                        NumPArt[y, 1] = NumeroArticle;
                    }
                }

                cnn.Close();
            }
            catch (Exception)
            {
                cnn.Close();
            }
        }

        /// <summary>
        /// Compares ignoring case and returns the first match. It returns "" when nothing matches,
        /// and stops at the first null slot, which marks the end of the filled rows.
        /// </summary>
        public string QuelNum(string _lArticle)
        {
            string _num = "";
            try
            {
                for (int i = 0; i < NumPArt.GetLength(0); i++)
                {
                    if (NumPArt[i, 0] != null)
                    {
                        if (NumPArt[i, 0].ToUpper() == _lArticle.ToUpper())
                        {
                                _num = NumPArt[i, 1];
                                break;
                        }
                    }
                    else
                    {
                        // A null slot means no later slot is filled.
                        break;
                    }
                }
                
            }
            catch (Exception)
            {
                // A null argument throws once it is compared with a filled slot, which shows this
                // message and returns "".
                MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            return _num;
        }
    }
}
