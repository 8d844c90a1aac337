namespace Facture_
{
    /// <summary>
    /// Un article à commander lu par une requête LINQ : numéro, nom, description, quantité et prix d'achat.
    /// </summary>
    public class ArticleCommande<T1, T2, T3, T4, T5>
    {
        public T1 _NumeroArticle;
        public T2 _NomArticle;
        public T3 _DescriptionArticle;
        public T4 _QuantiteAppro;
        public T5 _PrixAchat;
        public ArticleCommande(T1 _numero, T2 _nom, T3 _description, T4 _quantite, T5 _prix)
        {
            _NumeroArticle = _numero;
            _NomArticle = _nom;
            _DescriptionArticle = _description;
            _QuantiteAppro = _quantite;
            _PrixAchat = _prix;
        }
    }
}
