namespace Facture_
{
    /// <summary>
    /// L'utilisateur connecté (une ligne de tb_Employe), transmis d'une fenêtre à l'autre.
    /// </summary>
    public class lesUsers
    {
        public string _nomUser = "";
        public string _prenomUser = "";
        public bool _AcesPriv = false;
        public bool _AcesListC = false;
        public bool _AcesTransD = false;
        public bool _AcesPrixAchat = false;
        public bool _AcesPrixVente = false;
        public bool _AcesAjoutP = false;
        public bool _AcesModifP = false;
    }
}
