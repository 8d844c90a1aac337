/*
 * Loads the active articles from an Access database into memory once, when the object is built,
 * and then answers lookups by display label. The constructor fills two parallel views: the list
 * itself holds each label (name, " : ", description) for binding, and the _Data grid holds that
 * label with the article number, policy quantity and purchase price as strings. The lookup methods
 * scan the grid's first column without regard to case and return one of the other columns, or an
 * empty string when nothing matches.
 */
namespace Facture_
{
    using System;
    using System.Collections.Generic;
    using System.Data.OleDb;
    using System.Data;
    using System.Linq;
    
    /// <summary>
    /// The base list holds one label per loaded article, in the same order as the rows of _Data.
    /// </summary>
    public class lesArticlesBC : List<string>
    {
        /// <summary>
        /// Starts false on every new instance and becomes true after the table is filled.
        /// </summary>
        public bool deja = false;
        public string NumeroArticle { get; set; }
        public string NomArticle { get; set; }
        public string DescriptionArticle { get; set; }
        public string QuantiteAppro { get; set; }
        public string PrixAchat { get; set; }
        /// <summary>
        /// One row per article; the constructor sizes it to the rows read.
        /// </summary>
        public string[,] _Data = new string[1000, 4];

        /// <summary>
        /// Any error during the load closes the connection and shows a message box instead of
        /// throwing, so the object may end up partly filled or empty.
        /// </summary>
        public lesArticlesBC()
        {
                OleDbConnection sqlconn = new OleDbConnection();
            try
            {
                    if (deja==false)
                        {
                        string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
                        OleDbDataAdapter SqlDa = new OleDbDataAdapter();
                        DataSet oDS = new DataSet();
                        // Only rows whose StatutArticle begins with "Actif" are read, ordered by
                        // NumControle; that order decides which row a lookup finds first when
                        // labels repeat.
                        string requete = "select * from tb_Article where StatutArticle like 'Actif%' order by NumControle;";
                        sqlconn.ConnectionString = strConn;
                        sqlconn.Open();
                        oDS.Clear();
                        SqlDa.SelectCommand = new OleDbCommand(requete, sqlconn);
                        SqlDa.Fill(oDS, "tb_rticle");
                        deja = true;
                        int i = -1;
                        // Null quantity or price values become 0, so those columns never hold
                        // nulls.
                        var réponse = from mA in oDS.Tables["tb_rticle"].AsEnumerable() //les numéroArticles
                                      select new ArticleCommande<string, string, string, double, double>(
                                                                         mA.Field<string>("NumeroArticle"),
                                                                         mA.Field<string>("NomArticle"),
                                                                         mA.Field<string>("DescriptionArticle"),
                                                                         mA.Field<double?>("QuantitePolitique") ?? 0,
                                                                         mA.Field<double?>("PrixAchatUnitaire") ?? 0
                                                                         );
                        // The query runs over the already-filled DataTable, so counting it here
                        // does not query the database again; it only sizes the grid to the exact
                        // number of rows.
                        _Data = new string[réponse.Count(), 4];
                        foreach (ArticleCommande<string, string, string, double, double> art in réponse)
                        {
                            i++;
                            NumeroArticle = art._NumeroArticle.ToString();
                            NomArticle = art._NomArticle;
                            DescriptionArticle = art._DescriptionArticle;
                            // The double is formatted with the current culture, so 12.5 may be
                            // stored as "12,5".
                            QuantiteAppro = art._QuantiteAppro.ToString();
                            PrixAchat = art._PrixAchat.ToString();
                            // With name "Stylo" and description "Bleu" the label is "Stylo :
                            // Bleu"; a null description gives "Stylo : ".
                            this.Add(NomArticle + " : " + DescriptionArticle);
                            _Data[i, 0] = NomArticle + " : " + DescriptionArticle;
                            _Data[i, 1] = NumeroArticle;
                            _Data[i, 2] = QuantiteAppro;
                            _Data[i, 3] = PrixAchat;
                        }
                    }
                sqlconn.Close();
            }
                catch (Exception err)
            {
                    sqlconn.Close();
                    System.Windows.MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Returns column 1, the article number, for the first row whose label matches; for example
        /// QuelNum("STYLO : BLEU") finds "Stylo : Bleu" because both sides are upper-cased before
        /// comparing.
        /// </summary>
        public string QuelNum(string _lArticle)
        {
            string _valeur = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string nom = _Data[i, 0];
                    if (nom != null && nom.ToUpper() == _lArticle.ToUpper())
                    {
                        _valeur = _Data[i, 1];
                        break;
                    }
                    else
                    {
                        // A null label marks the end of the filled rows; this matters when the
                        // load failed early and _Data is still the default grid of 1000 empty
                        // rows.
                        if (nom == null)
                            break;
                    }
                }
            }
            catch (Exception EE)
            {
                // A null argument throws here only once a non-null label is reached; the exception
                // is caught, a message box is shown and the empty string is returned.
                System.Windows.MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            return _valeur;
        }
        /// <summary>
        /// Same scan as QuelNum, but returns column 2, the policy quantity as text, such as "0"
        /// when the database value was null.
        /// </summary>
        public string QuelQuantite(string _lArticle)
        {
            string _valeur = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string nom = _Data[i, 0];
                    if (nom != null && nom.ToUpper() == _lArticle.ToUpper())
                    {
                        _valeur = _Data[i, 2];
                        break;
                    }
                    else
                    {
                        if (nom == null)
                            break;
                    }
                }
            }
            catch (Exception EE)
            {
                System.Windows.MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            return _valeur;
        }
        /// <summary>
        /// Same scan again, returning column 3, the purchase price as text; callers that need a
        /// number must parse it with the same culture that formatted it.
        /// </summary>
        public string QuelPrix(string _lArticle)
        {
            string _valeur = "";
            try
            {
                for (int i = 0; i < _Data.GetLength(0); i++)
                {
                    string nom = _Data[i,0];
                    if (nom != null && nom.ToUpper() == _lArticle.ToUpper())
                    {
                        _valeur = _Data[i,3];
                        break;
                    }
                    else
                    {
                        if (nom == null)
                            break;
                    }
                }
            }
            catch (Exception EE)
            {
                System.Windows.MessageBox.Show("Erreur survenue lors du chargement des données sur le produit, vérifiez que les données produits sont bien renseignés", "Facture+ : Données sur le produit", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            return _valeur;
        }
    }
}
