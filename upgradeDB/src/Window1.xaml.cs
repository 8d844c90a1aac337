/*
 * Applies a schema upgrade to the password-protected database file bdfbz in the program's folder
 * as soon as the window is built. The constructor calls AlterAdd, which opens one shared
 * OleDbConnection, runs ALTER TABLE, CREATE TABLE and index statements in a fixed order, then
 * closes it. The outcome is written to the lbInfo label: green success text, or an error message
 * when a statement outside the inner guards throws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data.OleDb;
using System.Data;
using System.Windows.Media;


namespace upgradeDB
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Shared by every command in AlterAdd; it is opened once and closed on both the success
        /// and the error path.
        /// </summary>
        OleDbConnection Conn = new OleDbConnection();
        DataTable mesSerie = new DataTable();
        /// <summary>
        /// BaseDirectory is the executable's folder, so the tool upgrades the bdfbz file that sits
        /// next to it, whatever the working directory.
        /// </summary>
        string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + System.AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
        string msgOk = "Votre mise à jour a été effectuée avec succès !!!";
        string msgErreur1 = "Impossible d’effectuer la mise jour de votre copie.\nVérifiez que le logiciel n'est pas ouvert!!!";
        public Window1()
        {
            InitializeComponent();

            // Runs after InitializeComponent so that lbInfo exists when the result is written.
            AlterAdd();


        }

        private void AlterAdd()
        {

            try
            {
                // [NomTable] Modification d'une colonne par type 
                string sql1 = "alter table tb_Facture add CoditionsPaie varchar(255); ";

                // [NomTable] ajout nouvelle table proforma
                string sql2 = "create table tb_Proforma (NumeroFacture varchar(12), NumeroClient varchar(12), Client varchar(255), NumeroBonCmd varchar(50), DateFacturation DateTime, NbrJourCredit byte," +
                    "	MontantFacture real, TVA real, RemiseGenerale real, AdresseLivraison varchar(255), ResponsableBonCmd varchar(35), Delegue varchar(30), DateLivraison DateTime, Receptioniste varchar(30), " +
                    "	ReglementFacture yesno, TypeReglement varchar(100), ResteApayer real, Observations varchar(255), NumControle AUTOINCREMENT, FaitePar varchar(255), ModifPar varchar(255), Exercice varchar(10), Periode varchar(25), CoditionsPaie varchar(255))";

                // [NomTable] ajout nouvelle table lignesProforma
                string sql3 = "create table tb_LigneProforma (NumeroLigne varchar(10)," +
                    "	NumeroArticle varchar(12), NomArticle varchar(255), NumeroLot varchar(12), PrixUnitaireArticle real, RemiseArticle real, QuantiteCmdArticle real, " +
                    "	MontantArticle real, NumeroFacture varchar(12)," +
                    "	NumControle AUTOINCREMENT)";
                // SupprimerIndexPrimarykey Proforma
                string sql4 = "drop index PrimaryKey on tb_Proforma; ";
                // [NomTable] Ajout Index de  la cleprimaire de  Proforma
                string sql5 = "alter table tb_Proforma add constraint PrimaryKey primary key(NumeroFacture); ";
                // SupprimerIndexPrimarykey Proforma lignes
                string sql6 = "drop index PrimaryKey on tb_LigneProforma; ";
                // [NomTable] Ajout Index de la cleprimaire de Proforma lignes
                string sql7 = "alter table tb_LigneProforma add constraint PrimaryKey primary key(NumeroLigne, NumeroFacture,	NumControle)";
                // [NomTable] Modification d'une colonne par type 
                string sql8 = "alter table tb_Facture add FaitePar varchar(255), ModifPar varchar(255), Exercice varchar(10), Periode varchar(25); ";


                Conn.ConnectionString = StrConn;

                Conn.Open();
                // Adding these tb_Facture columns may fail, for instance when they already exist;
                // the error is ignored and the remaining statements still run.
                try
                {

                    OleDbCommand cmd = new OleDbCommand(sql8, Conn);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception e) { }

                // From here on, an unguarded failure jumps to the outer catch and skips every
                // later statement, while statements already executed stay applied.
                OleDbCommand cmd1 = new OleDbCommand(sql1, Conn);
                cmd1.ExecuteNonQuery();
                OleDbCommand cmd2 = new OleDbCommand(sql2, Conn);
                cmd2.ExecuteNonQuery();
                OleDbCommand cmd3 = new OleDbCommand(sql3, Conn);
                cmd3.ExecuteNonQuery();
                // The drop is guarded because tb_Proforma may have no index named PrimaryKey; the
                // next statement then adds the key on NumeroFacture either way.
                try
                {
                    OleDbCommand cmd4 = new OleDbCommand(sql4, Conn);
                    cmd4.ExecuteNonQuery();
                }
                catch (Exception e) { }

                OleDbCommand cmd5 = new OleDbCommand(sql5, Conn);
                cmd5.ExecuteNonQuery();

                try
                {
                    OleDbCommand cmd6 = new OleDbCommand(sql6, Conn);
                    cmd6.ExecuteNonQuery();
                }
                catch (Exception e) { }
                // The line table's key spans three columns, so rows are unique only for each
                // combination of line number, invoice number and NumControle.
                OleDbCommand cmd7 = new OleDbCommand(sql7, Conn);
                cmd7.ExecuteNonQuery();
                Conn.Close();
                lbInfo.Foreground = Brushes.Green;
                lbInfo.Content = msgOk;
            }
            catch (Exception e)
            {
                Conn.Close();
                // An error whose message starts with "Fichier" becomes the directory message; any
                // other error shows its own text followed by msgErreur1.
                lbInfo.Content = e.Message.StartsWith("Fichier") ? "Le repertoire de facture+ n'est pas correct" : e.Message + "\n" + msgErreur1;
            }
        }


    } 







}
