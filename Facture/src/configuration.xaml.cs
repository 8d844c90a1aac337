/*
 * Loads three tables from an Access database (tb_Param, tb_Employe and tb_Config) into one
 * DataSet, binds the form panels to them and writes edits back. Company and software parameters
 * are saved through the shared adapter with a command builder. Fiscal years, the logo path and
 * employees are saved by ManipExercice and ManipEmploye, which open the shared connection, run one
 * statement with positional "?" parameters inside a transaction, commit and close. The field
 * codeModif chooses between insert and update: "A" is set by btNewExo and "AEmp" by btNewEmp.
 * ChargerConfig must run before any navigation, because it creates myNav and myNavE.
 */
using System;
using System.Data;
using System.Windows;
using System.Linq;
using Microsoft.Win32;
using System.ComponentModel;
using System.IO;
using System.Data.OleDb;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.Globalization;

namespace Facture_
{
	public partial class Configuration : Window
	{
		/// <summary>
		/// One connection is shared by every method. Each method sets ConnectionString, opens it,
		/// and closes it on both success and failure, so the next call can open it again.
		/// </summary>
		OleDbConnection Conn = new OleDbConnection();
		/// <summary>
		/// ChargerConfig fills tb_Param last, so SelectCommand is left on "select * from tb_Param".
		/// The OleDbCommandBuilder in the save handlers derives its UPDATE from that query, so the
		/// fill order matters.
		/// </summary>
		OleDbDataAdapter MyAdapter = new OleDbDataAdapter();
		DataSet dsConfig = new DataSet();
		/// <summary>
		/// tbL_change holds the modified rows of mesParam copied out by GetChanges before they are
		/// sent to the database.
		/// </summary>
		DataTable mesParam = new DataTable(), mesEmp = new DataTable(), mesConfig = new DataTable(), tbL_change = new DataTable();
		/// <summary>
		/// Opens the Access file bdfbz in the application's base directory through the ACE OLE DB
		/// provider.
		/// </summary>
		string StrConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data source=" + System.AppDomain.CurrentDomain.BaseDirectory + "\\bdfbz; Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";
		/// <summary>
		/// myNav moves over the fiscal years, sorted by DebutExo. myNavE moves over the employees,
		/// sorted by NumControle. Moving the current item changes what the bound panel shows.
		/// </summary>
		ICollectionView myNav, myNavE;
		/// <summary>
		/// Folder, created when needed, that holds copies of the logos the user picks.
		/// </summary>
		string _dossierFichier = System.AppDomain.CurrentDomain.BaseDirectory + "\\dossierFichier";
		lesUsers _Lutilisateur = new lesUsers();
		/// <summary>
		/// codeModif is "A" while a new fiscal year is being entered, "AEmp" for a new employee,
		/// and empty otherwise. smgerreur holds the fiscal-year result message and smgerreur0 the
		/// employee one; the click handlers show them after the Manip call.
		/// </summary>
		string codeModif = "", smgerreur = "", smgerreur0 = "";
		/// <summary>
		/// Set once a logo has been copied and cleared by any successful ManipExercice, so a logo
		/// change alone can still be saved.
		/// </summary>
		bool updateLogo;

		public Configuration(lesUsers _UserEncours)
		{
			InitializeComponent();
			_Lutilisateur = _UserEncours;

			#region Seuil d'autorisation
			// Only users whose _AcesPriv is true can edit privileges, validate them, create
			// employees or delete them.
			wpPrivilege.IsEnabled = _Lutilisateur._AcesPriv;
			tbOkPrivilege.IsEnabled = _Lutilisateur._AcesPriv;
			btNewEmp.IsEnabled = _Lutilisateur._AcesPriv;
			btSuppression.IsEnabled = _Lutilisateur._AcesPriv;
			#endregion
			ChargerConfig();
		}

		public void ChargerConfig()
		{
			try
			{
				string sql = "select * from tb_Param; ", leSql_2 = "select * from tb_Employe order by NumControle; ", leSql_3 = " select * from tb_Config order by DebutExo; ";

				Conn.ConnectionString = StrConn;
				Conn.Open();

				// Clear removes the rows of every table in the DataSet, so a reload refills the
				// same tables instead of appending duplicate rows.
				dsConfig.Clear();
				MyAdapter.SelectCommand = new OleDbCommand(leSql_2, Conn);
				MyAdapter.Fill(dsConfig, "tb_Employe");
				mesEmp = dsConfig.Tables["tb_Employe"];

				MyAdapter.SelectCommand = new OleDbCommand(leSql_3, Conn);
				MyAdapter.Fill(dsConfig, "tb_Config");
				mesConfig = dsConfig.Tables["tb_Config"];

				MyAdapter.SelectCommand = new OleDbCommand(sql, Conn);
				MyAdapter.Fill(dsConfig, "tb_Param");
				mesParam = dsConfig.Tables["tb_Param"];

				Conn.Close();

				wpInfoSociete.DataContext = mesParam;
				wpComptabilite.DataContext = mesConfig;
				wpParamLog.DataContext = mesParam;
				wpPrivilege.DataContext = mesEmp;

				// Starting on the last row shows the most recent fiscal year, since rows are
				// ordered by DebutExo.
				myNav = CollectionViewSource.GetDefaultView(mesConfig);
				myNav.MoveCurrentToLast();

				myNavE = CollectionViewSource.GetDefaultView(mesEmp);
				myNavE.MoveCurrentToLast();
			}
			catch (Exception)
			{
				Conn.Close();
				// The views are still created, over empty tables, so the navigation buttons do not
				// dereference a null myNav or myNavE after a failed load.
				myNav = CollectionViewSource.GetDefaultView(mesConfig);
				myNavE = CollectionViewSource.GetDefaultView(mesEmp);
				MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		/// <summary>
		/// Parses with the invariant culture and NumberStyles.Number, which allows surrounding
		/// spaces, a sign, "." as the decimal point and "," as the group separator, then prints the
		/// value back as plain invariant text for the SQL. Example: " 19.6 " gives "19.6". Input
		/// that is not a number throws, and the caller's catch turns that into false.
		/// </summary>
		private string Nombre(string texte)
		{
			return decimal.Parse(texte, NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// laManip 'I' inserts a fiscal year, 'U' updates the current one and 'L' writes the logo
		/// path. Any other character leaves sql empty, so execution fails and the method returns
		/// false.
		/// </summary>
		public bool ManipExercice(Char laManip)
		{
			try
			{
				String sql = "";
				string tva;
				List<string> valeurs = new List<string>();
				// Captured before anything is saved so the update can key on the row's original
				// ExerciceComptable.
				DataRowView exoCourant = myNav.CurrentItem as DataRowView;
				Conn.ConnectionString = StrConn;
				Conn.Open();
				OleDbTransaction Mytransaction = this.Conn.BeginTransaction();

				tva = ckbTVA.IsChecked == true ? "1" : "0";
				// Normalises the rate in the text box itself: "19,6 %" becomes "19.6 ", and Nombre
				// then gives "19.6".
				tbTVA.Text = tbTVA.Text.Replace("%", "");
				tbTVA.Text = tbTVA.Text.Replace(",", ".");

				//nouvel enregistrement
				if (laManip == 'I')
				{
					// Numbers and dates are written into the SQL text. The nine text values are
					// bound to the "?" marks in order: ExerciceComptable, Devise, then the four
					// account fields, GestErreur, GestRetour and Proforma. The list below must
					// keep that order.
					sql = "insert into tb_Config(ExerciceComptable, DureeExo, DebutExo, FinExo, Devise, PreciDecimal, TVA, ActiveTVA, CompteFournisseur, CompteAchat, CompteClient, CompteVente, GestErreur, GestRetour, Proforma) values(?," +
						Nombre(tbDuree.Text) + ",'" + dPDebutExercice.SelectedDate + "','" + dpFinExercice.SelectedDate + "',?," + Nombre(tbDecimal.Text) + "," + Nombre(tbTVA.Text) +
						"," + tva + ",?,?,?,?,?,?,?)";
					valeurs.AddRange(new string[] { tbExercice.Text, cbDevise.Text, tbCompteFournisseur.Text, tbCompteAchat.Text, tbCompteClient.Text, tbCompteVente.Text,
						tbErreur.Text, tbRetour.Text, tbProforma.Text });
					smgerreur = "Nouvel exercice comptable enregistré avec succès !!!";
				}
				//mise à jour
				if (laManip == 'U')
				{
					sql = "update tb_Config set ExerciceComptable = ?" +
						",DureeExo =" + Nombre(tbDuree.Text) + ",DebutExo ='" + dPDebutExercice.SelectedDate + "',FinExo ='" + dpFinExercice.SelectedDate +
						"',Devise =?,PreciDecimal=" + Nombre(tbDecimal.Text) + ",TVA=" + Nombre(tbTVA.Text) +
						",ActiveTVA=" + tva + ",CompteFournisseur=?" +
						",CompteAchat=?,CompteClient=?" +
						",CompteVente=?,GestErreur=?" +
						",GestRetour=?,Proforma=?" +
						" where ExerciceComptable =?";
					// The tenth value fills the WHERE. It is the original ExerciceComptable, so
					// renaming year "2023" to "2024" updates the row stored as 2023. With no
					// current row, the new text is used.
					valeurs.AddRange(new string[] { tbExercice.Text, cbDevise.Text, tbCompteFournisseur.Text, tbCompteAchat.Text, tbCompteClient.Text, tbCompteVente.Text,
						tbErreur.Text, tbRetour.Text, tbProforma.Text, exoCourant == null ? tbExercice.Text : exoCourant.Row["ExerciceComptable", DataRowVersion.Original].ToString() });
					smgerreur = "Données comptables validées avec succès !!!";
				}


                if (laManip == 'L')
                {
                    // There is no WHERE, so LogoSociete is set on every tb_Param row.
                    sql = "update tb_Param set LogoSociete =?;";
                    valeurs.Add(tbCheminLogo.Text);
                }


				OleDbCommand MyTransCmd = new OleDbCommand(sql, Conn, Mytransaction);
				foreach (string valeur in valeurs)
				{
					// OLE DB ignores parameter names and binds by position, so only the order of
					// valeurs counts.
					MyTransCmd.Parameters.AddWithValue("?", valeur);
				}
				MyTransCmd.ExecuteNonQuery();
				Mytransaction.Commit();
				// AcceptChanges makes the saved values the row's originals. The next update then
				// keys on the new ExerciceComptable, and the row no longer counts as Modified.
				if (laManip == 'U' && exoCourant != null) exoCourant.Row.AcceptChanges();
                updateLogo = false;
				Conn.Close();
				return true;
			}
			catch (Exception)
			{
				// Closing without Commit rolls back the open transaction.
				Conn.Close();
				smgerreur = "Cela peut arriver si un type de données n'est pas correct..\nUn caractère à la place d'un entier par exemple";
				MessageBox.Show("Erreur survenue lors de la mise à jour de vos données. \nVérifiez vos données...", "Facture+ : Mise à jour base", MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}

		}
		/// <summary>
		/// laManip 'I' inserts, 'U' updates and 'D' deletes an employee. The ten access check boxes
		/// are written into the SQL as 1 or 0, and the text fields are bound as parameters.
		/// </summary>
		public bool ManipEmploye(Char laManip)
		{
			try
			{
				String sql = "";
				string leLogin = tbLogin.Text.Replace("'", ""), nom = tbNomUtilisateur.Text, prenom = tbPrenom.Text,
				pwd = tbPass.Text, privi = cbPrivilege.Text, conf, Priv, crea, listC, transD, prixAchat, prixvente, StockAjout, modifP, CAA;
				List<string> valeurs = new List<string>();
				DataRowView empCourant = myNavE.CurrentItem as DataRowView;

				conf = ckbConfAcces.IsChecked == true ? "1" : "0";
				Priv = ckbPriviAces.IsChecked == true ? "1" : "0";
				crea = ckbCreanceAces.IsChecked == true ? "1" : "0";
				listC = ckbListeCAces.IsChecked == true ? "1" : "0";
				transD = ckbDepot.IsChecked == true ? "1" : "0";
				prixAchat = ckbAchatAces.IsChecked == true ? "1" : "0";
				prixvente = ckbVente.IsChecked == true ? "1" : "0";
				StockAjout = ckbAjoutP.IsChecked == true ? "1" : "0";
				modifP = ckbModifP.IsChecked == true ? "1" : "0";
				CAA = ckbCAces.IsChecked == true ? "1" : "0";

				leLogin = leLogin.Replace(" ", "");

				Conn.ConnectionString = StrConn;
				Conn.Open();
				OleDbTransaction Mytransaction = this.Conn.BeginTransaction();

				//nouvel enregistrement
				if (laManip == 'I')
				{
					sql = "insert into tb_Employe (LoginEmploye, NomEmploye, PrenomEmploye, PassEmploye, PrivilegeEmploye, AcesConf, AcesPriv, AcesCrea, AcesListC, AcesTransD, AcesPrixAchat, AcesPrixVente, AcesAjoutP, AcesModifP, AcesCA) values(" +
						"?,?,?,?,?," + conf + "," + Priv + "," + crea + "," + listC + "," + transD + "," + prixAchat +
						"," + prixvente + "," + StockAjout + "," + modifP + "," + CAA + ")";
					valeurs.AddRange(new string[] { leLogin, nom, prenom, pwd, privi });
					smgerreur0 = "Nouvel utilisateur enregistré avec succès !!!";
				}
				//mise à jour
				if (laManip == 'U')
				{
					sql = "update tb_Employe set LoginEmploye = ?,NomEmploye =?,PrenomEmploye =?" +
						",PassEmploye =?,PrivilegeEmploye =?,AcesConf =" + conf + ",AcesPriv =" + Priv +
						",AcesCrea =" + crea + ",AcesListC =" + listC + ",AcesTransD =" + transD + ",AcesPrixAchat =" + prixAchat +
						",AcesPrixVente =" + prixvente + ",AcesAjoutP =" + StockAjout + ",AcesModifP =" + modifP + ",AcesCA =" + CAA +
						" where LoginEmploye =?";
					// The last value is the original LoginEmploye of the current row, so changing
					// a login still updates the right record.
					valeurs.AddRange(new string[] { leLogin, nom, prenom, pwd, privi, empCourant == null ? leLogin : empCourant.Row["LoginEmploye", DataRowVersion.Original].ToString() });
					smgerreur0 = "Données utilisateur validées avec succès !!!";
				}
				//suppression
				if (laManip == 'D')
				{
					sql = "delete from tb_Employe where LoginEmploye =?";
					// The delete keys on the login as currently typed, after stripping, not on the
					// row's original value.
					valeurs.Add(leLogin);
					smgerreur0 = "Utilisateur supprimé avec succès !!!";
				}

				OleDbCommand MyTransCmd = new OleDbCommand(sql, Conn, Mytransaction);
				foreach (string valeur in valeurs)
				{
					MyTransCmd.Parameters.AddWithValue("?", valeur);
				}
				MyTransCmd.ExecuteNonQuery();
				Mytransaction.Commit();
				if (laManip == 'U' && empCourant != null) empCourant.Row.AcceptChanges();
				Conn.Close();
				return true;
			}
			catch (Exception)
			{
				Conn.Close();
				smgerreur0 = "Cela peut arriver si un type de données n'est pas correct... ou si vous tenter d'outre-passer vos privilèges";
				MessageBox.Show("Erreur survenue lors de la connexion à la base de données. \nVérifiez si elle n'est pas ouverte ailleurs ou un accès concurrentiel réseau", "Facture+ : Connexion à la base", MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}
		}
		/// <summary>
		/// Int32.Parse uses the current culture and also fails on values outside the Int32 range,
		/// which count as not numeric here.
		/// </summary>
		public Boolean IsNumeric(String leString)
		{
			try
			{
				Int32.Parse(leString);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Returns the next number. Plain integers add one ("2023" gives "2024"). Otherwise every
		/// non-digit character is counted as a prefix and the rest is incremented: "EX2023" has i =
		/// 2, giving "EX" + "2024". Leading zeros are lost ("EX009" gives "EX10"). When non-digits
		/// are not all at the front ("2023A"), or the text is empty, parsing throws, a message is
		/// shown and "" is returned.
		/// </summary>
		public string IncrementNum(string lenum)
		{
			string newNum = "";

			try
			{
				if (IsNumeric(lenum))
				{
					int mylenum = Int32.Parse(lenum) + 1;
					newNum = mylenum.ToString();
				}
				else
				{
					int i = 0, mylenum = lenum.Length;
					foreach (char c in lenum)
					{
						if (!char.IsDigit(c))
						{i++;}
					}
					newNum = lenum.Substring(0, i) + (Int32.Parse(lenum.Substring(i, mylenum - i)) + 1).ToString();
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Vous ne pouvez pas avoir des numéros automatiques avec ce type de numéro...\n--------------\n" +
					"Désactivez cela dans les paramètres", "Facture+ : Numéro automatique", MessageBoxButton.OK, MessageBoxImage.Hand);
			}

			return newNum;
		}

		private void btLoaderLogo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				OpenFileDialog dlg = new OpenFileDialog();
				dlg.Filter = "Image Files(*.png;*.jpg; *.jpeg; *.gif; *.bmp)|*.png;*.jpg; *.jpeg; *.gif; *.bmp";
				string savedPath;

				if (dlg.ShowDialog() == true)
				{
					if (!Directory.Exists(_dossierFichier))
					{ Directory.CreateDirectory(_dossierFichier); }

					// The file is copied under its own name into _dossierFichier, overwriting any
					// file with that name.
					savedPath = Path.Combine(_dossierFichier, dlg.SafeFileName);
					File.Copy(dlg.FileName, savedPath, true);

					tbCheminLogo.Text = savedPath;
					// Pushing the path into the bound mesParam row marks it Modified, which lets
					// btOkInfoSociete detect the change.
					tbCheminLogo.GetBindingExpression(TextBox.TextProperty).UpdateSource();
					imgLoaderLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(tbCheminLogo.Text, UriKind.RelativeOrAbsolute));
                    updateLogo = true;
				}
			}
			catch (Exception)
			{
				MessageBox.Show("Erreur survenue lors du chargement de votre logo", "Facture+ : Chargement logo", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		private void cbRaisonSociale_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// The list is rebuilt on every focus, so it is cleared first to avoid adding the
				// entries again.
				cbRaisonSociale.Items.Clear();
				cbRaisonSociale.Items.Add("EI  : Entreprise Individuelle");
				cbRaisonSociale.Items.Add("EURL: Entreprise Unipersonnelle à Responsabilité Limitée");
				cbRaisonSociale.Items.Add("SARL: Société Anonyme à Responsabilité Limitée");
				cbRaisonSociale.Items.Add("SA  : Société Anonyme");
				cbRaisonSociale.Items.Add("GIE : Groupement d'Intérêt Economique");
				cbRaisonSociale.Items.Add("SEM : Société d'Economie Mixte");
				cbRaisonSociale.Items.Add("ONG : Organisation Non Gouvernementale");
				cbRaisonSociale.Items.Add("SCP : Société Civile Professionnelle");
				cbRaisonSociale.Items.Add("SAS : Société par Action Simplifiée");
				cbRaisonSociale.Items.Add("SCA : Société en Commandite par Action");
				cbRaisonSociale.Items.Add("SEL : Société d'Exercice Libéral");
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Only warns and does not block saving. If either date is unset, the lifted comparison is
		/// false and nothing is shown.
		/// </summary>
		private void dpFinExercice_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				DateTime? dlDeb = dPDebutExercice.SelectedDate;
				DateTime? dlFin = dpFinExercice.SelectedDate;

				if (dlDeb > dlFin)
				{
					MessageBox.Show("La date de fin d'exercice doit être forcement supérieur à celle du début d'exercice", "Facture+: Date non logique");
				}
			}
			catch (Exception) { }
		}
		private void cbDevise_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// Cleared and refilled on every focus so entries do not accumulate.
				cbDevise.Items.Clear();
				cbDevise.Items.Add("franc cfa-bceao");
				cbDevise.Items.Add("franc cfa-beac");
				cbDevise.Items.Add("euros");
				cbDevise.Items.Add("dollars");
				cbDevise.Items.Add("francs suisse");
				cbDevise.Items.Add("dirhams");
				cbDevise.Items.Add("dinar");
				cbDevise.Items.Add("francs guinéen");
				cbDevise.Items.Add("livre sterling");
				cbDevise.Items.Add("naira");
				cbDevise.Items.Add("cedi");
				cbDevise.Items.Add("riyal");
				cbDevise.Items.Add("livre libannaise");
				cbDevise.Items.Add("rand");
				cbDevise.Items.Add("yuan");
				cbDevise.Items.Add("yen");
				cbDevise.Items.Add("roupie");
				cbDevise.Items.Add("rand");
				cbDevise.Items.Add("sheqel");
				cbDevise.Items.Add("peso");
				cbDevise.Items.Add("real");
				cbDevise.Items.Add("rupiah");
			}
			catch (Exception) { }
		}

		private void btOkInfoSociete_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// HasChanges looks at the whole DataSet, so a modified row in any of the three
				// tables opens the prompt.
				if (dsConfig.HasChanges(DataRowState.Modified))
				{
					string message = "Voulez vous valider ces données ?";
					MessageBoxResult result = MessageBox.Show(message, "Facture+ : Identification de la société", MessageBoxButton.YesNo, MessageBoxImage.Question);

					if (result == MessageBoxResult.Yes)
					{
						// The builder attaches itself to MyAdapter and builds the UPDATE from its
						// current SelectCommand, the tb_Param query, so it needs no variable.
						new OleDbCommandBuilder(MyAdapter);
						bool logoOk = true;

						tbL_change = mesParam.GetChanges(DataRowState.Modified);

						if (tbL_change != null && !tbL_change.HasErrors)
						{
							MyAdapter.Update(tbL_change);
							// The success message depends only on this logo write. If no tb_Param
							// row changed, logoOk stays true.
							logoOk = ManipExercice('L');
						}
						// Marks every row in the DataSet unchanged, including edited fiscal-year
						// or employee rows. Their values stay in memory but are no longer reported
						// by HasChanges.
						dsConfig.AcceptChanges();

						if (logoOk)
						{
							string m = "Données validées avec succès !!!";
							MessageBox.Show(m, "Facture+ : Identification de la société", MessageBoxButton.OK, MessageBoxImage.Asterisk);
						}
					}
				}
                else if (updateLogo)
                {
                    ManipExercice('L');
                }
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Facture+ : Identification de la société", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		private void btOkCompta_Click(object sender, RoutedEventArgs e)
		{
			string message = "Voulez vous valider ces données comptables ?";
			MessageBoxResult result = MessageBox.Show(message, "Facture+ : Données comptables", MessageBoxButton.YesNo, MessageBoxImage.Question);

			if (result == MessageBoxResult.Yes)
			{
				// Updates unless btNewExo set "A". codeModif is reset only when the insert
				// succeeds, so a failed insert is tried again as an insert. The message box shows
				// smgerreur whether the call succeeded or failed.
				if (codeModif != "A")
				{
					ManipExercice('U');
					MessageBox.Show(smgerreur, "Facture+ : Données comptables", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
					if (ManipExercice('I')) codeModif = "";
					MessageBox.Show(smgerreur, "Facture+ : Données comptables", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}
		private void bbOkParam_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (dsConfig.HasChanges(DataRowState.Modified))
				{
					string message = "Voulez vous valider ces paramètres ?";
					MessageBoxResult result = MessageBox.Show(message, "Facture+ : Paramètres logiciels", MessageBoxButton.YesNo, MessageBoxImage.Question);

					if (result == MessageBoxResult.Yes)
					{
						new OleDbCommandBuilder(MyAdapter);
						// Same save path as the company panel, without the logo write.
						DataTable tbL_change2 = mesParam.GetChanges(DataRowState.Modified);
						if (tbL_change2 != null && !tbL_change2.HasErrors)
						{
							MyAdapter.Update(tbL_change2);
						}
						dsConfig.AcceptChanges();

						string m = "Paramètres validés avec succès !!!";
						MessageBox.Show(m, "Facture+ : Paramètres logiciels", MessageBoxButton.OK, MessageBoxImage.Asterisk);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Facture+ : Paramètres logiciels", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}
		private void tbOkPrivilege_Click(object sender, RoutedEventArgs e)
		{
			string message = "Voulez vous valider ces données utilisateur ?";
			MessageBoxResult result = MessageBox.Show(message, "Facture+ : Privilèges users", MessageBoxButton.YesNo, MessageBoxImage.Question);

			if (result == MessageBoxResult.Yes)
			{
				// Follows the btOkCompta pattern with "AEmp" and smgerreur0.
				if (codeModif != "AEmp")
				{
					ManipEmploye('U');
					MessageBox.Show(smgerreur0, "Facture+ : Privilèges users", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				else
				{
					if (ManipEmploye('I')) codeModif = "";
					MessageBox.Show(smgerreur0, "Facture+ : Privilèges users", MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
			}
		}
		private void ValiderPriv_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return)
			{
				// Pressing Enter validates the employee as if the button were clicked.
				tbOkPrivilege_Click(sender, e);
			}
		}
		private void Passer_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Return)
			{
				// Tab or Enter in the password field moves focus to the privilege list.
				cbPrivilege.Focus();
			}
		}

		private void btNewExo_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The values of the last fiscal year are copied before moving past the end, which
				// leaves the bound fields without a row. They are then refilled as defaults for
				// the new year.
				myNav.MoveCurrentToLast();
				string _newNum, duree, devise, decimales, tva, compteFournisseur, compteAchat, compteClient, compteVente, retour, erreur, proforma;
				bool activeTva;
				_newNum = IncrementNum(tbExercice.Text);
				duree = tbDuree.Text;
				devise = cbDevise.Text;
				decimales = tbDecimal.Text;
				tva = tbTVA.Text;
				activeTva = Convert.ToBoolean(ckbTVA.IsChecked);
				compteFournisseur = tbCompteFournisseur.Text;
				compteAchat = tbCompteAchat.Text;
				compteClient = tbCompteClient.Text;
				compteVente = tbCompteVente.Text;

				retour = tbRetour.Text;
				erreur = tbErreur.Text;
				proforma = tbProforma.Text;

				myNav.MoveCurrentToNext();
				codeModif = "A";

				tbExercice.Text = _newNum;
				tbDuree.Text = duree;
				cbDevise.Text = devise;
				tbDecimal.Text = decimales;
				tbTVA.Text = tva;
				ckbTVA.IsChecked = activeTva;
				tbCompteFournisseur.Text = compteFournisseur;
				tbCompteAchat.Text = compteAchat;
				tbCompteClient.Text = compteClient;
				tbCompteVente.Text = compteVente;

				tbRetour.Text = retour;
				tbErreur.Text = erreur;
				tbProforma.Text = proforma;

				// The new number is used as a calendar year, so "2024" gives 01/01/2024 to
				// 31/12/2024. This only parses when the number is a plain year.
				dPDebutExercice.Text = "01/01/" + _newNum;
				dpFinExercice.Text = "31/12/" + _newNum;
			}
			catch (Exception) { }
		}
		private void btPrecedante_Click(object sender, RoutedEventArgs e)
		{
			// Moving before the first row leaves the bound fields empty. An empty tbExercice is
			// taken as that sign and the view snaps back to the first row.
			myNav.MoveCurrentToPrevious();
			if (tbExercice.Text == "")
			{
				myNav.MoveCurrentToFirst();
			}
		}
		private void btSuivante_Click(object sender, RoutedEventArgs e)
		{
			// Moving past the last row empties the bound fields, so an empty tbExercice sends the
			// view back to the last row.
			myNav.MoveCurrentToNext();
			if (tbExercice.Text == "")
			{
				myNav.MoveCurrentToLast();
			}
		}

		private void btNewEmp_Click(object sender, RoutedEventArgs e)
		{
			// Moving past the last row empties the bound fields for a new entry, and "AEmp" makes
			// the next validation an insert.
			myNavE.MoveCurrentToLast();
			myNavE.MoveCurrentToNext();
			codeModif = "AEmp";
		}
		private void btPrecedentEmp_Click(object sender, RoutedEventArgs e)
		{
			myNavE.MoveCurrentToPrevious();
			if (tbLogin.Text == "")
			{
				myNavE.MoveCurrentToFirst();
			}
		}
		private void btSuivantEmp_Click(object sender, RoutedEventArgs e)
		{
			myNavE.MoveCurrentToNext();
			if (tbLogin.Text == "")
			{
				myNavE.MoveCurrentToLast();
			}
		}
		private void tbShowPass_Click(object sender, RoutedEventArgs e)
		{
			// The password text is shown in blue on click and set back to white when focus leaves.
			tbPass.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Blue);
		}
		private void tbShowPass_LostFocus(object sender, RoutedEventArgs e)
		{
			tbPass.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
		}
		private void cbPrivilege_GotFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				cbPrivilege.Items.Clear();
				cbPrivilege.Items.Add("maiguida");
				cbPrivilege.Items.Add("aboki");
				cbPrivilege.Items.Add("yaro");
				cbPrivilege.Items.Add("bara");
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Presets apply only while a new employee is being created, so existing employees keep
		/// their boxes. "maiguida" checks all ten boxes, "aboki" all but ckbPriviAces, "yaro"
		/// clears configuration, privilege and purchase-price access, and "bara" keeps only
		/// ckbAjoutP and ckbListeCAces.
		/// </summary>
		private void cbPrivilege_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				if (codeModif == "AEmp")
				{
					if (cbPrivilege.Text == "maiguida")
					{
						ckbConfAcces.IsChecked = true;
						ckbPriviAces.IsChecked = true;
						ckbCreanceAces.IsChecked = true;
						ckbListeCAces.IsChecked = true;
						ckbDepot.IsChecked = true;
						ckbAchatAces.IsChecked = true;
						ckbVente.IsChecked = true;
						ckbAjoutP.IsChecked = true;
						ckbModifP.IsChecked = true;
						ckbCAces.IsChecked = true;
					}
					if (cbPrivilege.Text == "aboki")
					{
						ckbConfAcces.IsChecked = true;
						ckbPriviAces.IsChecked = false;
						ckbCreanceAces.IsChecked = true;
						ckbListeCAces.IsChecked = true;
						ckbDepot.IsChecked = true;
						ckbAchatAces.IsChecked = true;
						ckbVente.IsChecked = true;
						ckbAjoutP.IsChecked = true;
						ckbModifP.IsChecked = true;
						ckbCAces.IsChecked = true;
					}

					if (cbPrivilege.Text == "yaro")
					{
						ckbConfAcces.IsChecked = false;
						ckbPriviAces.IsChecked = false;
						ckbAchatAces.IsChecked = false;
						ckbCreanceAces.IsChecked = true;
						ckbListeCAces.IsChecked = true;
						ckbDepot.IsChecked = true;
						ckbVente.IsChecked = true;
						ckbAjoutP.IsChecked = true;
						ckbModifP.IsChecked = true;
						ckbCAces.IsChecked = true;
					}

					if (cbPrivilege.Text == "bara")
					{
						ckbConfAcces.IsChecked = false;
						ckbPriviAces.IsChecked = false;
						ckbCreanceAces.IsChecked = false;
						ckbDepot.IsChecked = false;
						ckbAchatAces.IsChecked = false;
						ckbVente.IsChecked = false;
						ckbCAces.IsChecked = false;
						ckbModifP.IsChecked = false;
						ckbAjoutP.IsChecked = true;
						ckbListeCAces.IsChecked = true;
					}

				}
			}
			catch (Exception) { }
		}
		private void tbPassConfirm_LostFocus(object sender, RoutedEventArgs e)
		{
			try
			{
				// A mismatch returns focus to tbPass and warns, but does not prevent saving.
				if (tbPassConfirm.Text != tbPass.Text)
				{
					tbPass.Focus();
					MessageBox.Show("Le mot de passe doit être conforme pour être que c'est votre mot de passe", "Facture+ : Conformité de mot de passe", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
			catch (Exception) { }
		}
        private void btSuppression_Click(object sender, RoutedEventArgs e)
        {
            string message = "Voulez vous supprimer cet utilisateur ?";
            MessageBoxResult result = MessageBox.Show(message, "Facture+ : Suppression utilisateur", MessageBoxButton.YesNo, MessageBoxImage.Question);

            // The login "maiguida" is never deleted. If the user answers No while that login is
            // shown, the refusal message still appears through the else branch.
            if (result == MessageBoxResult.Yes && tbLogin.Text != "maiguida")
            {
                ManipEmploye('D');
                MessageBox.Show(smgerreur0, "Facture+ : Suppression utilisateur", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            else if (tbLogin.Text == "maiguida")
            {
                string m = "Vous ne pouvez pas supprimer cet utilisateur...\nIl est préférable que vous changiez son mot de passe et le gardiez comme gestionnaire de privilège utilisateur !!!";
                MessageBox.Show(m, "Facture+ : On ne touche pas à maiguida", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }
}
