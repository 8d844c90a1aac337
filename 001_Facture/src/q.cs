namespace Facture_
{
    /// <summary>
    /// Le numéro d'une sortie de stock lu par une requête LINQ.
    /// </summary>
    public class q<T>
    {
        public T NumSortie;
        public q(T _numSortie)
        {
            NumSortie = _numSortie;
        }
    }
}
