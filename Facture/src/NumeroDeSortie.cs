namespace Facture_
{
    /// <summary>
    /// Le numéro d'une sortie de stock lu par une requête LINQ.
    /// </summary>
    public class NumeroDeSortie<T>
    {
        public T NumSortie;
        public NumeroDeSortie(T _numSortie)
        {
            NumSortie = _numSortie;
        }
    }
}
