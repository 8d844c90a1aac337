/*
 * A WPF dialog collects order references (order number, responsible person, delegate) and delivery
 * details (address, receptionist, date) into public string fields. Each group is saved only when
 * the user answers Yes to its prompt, from its OK button or from Return in its key handler;
 * answering No keeps the earlier values. ValeurPardefaut copies the saved fields back into the
 * controls, so the form reopens showing the last confirmed entries.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Facture_
{
    /// <summary>
    /// Logique d'interaction pour ref-liv.xaml
    /// </summary>
    public partial class Ref_Liv : Window
    {
        public string bonCommande = "";
        public string responsable = "";
        public string delegue = "";
        public string adresseLiv = "";
        public string receptionist = "";
        /// <summary>
        /// Starts as today's date in current-culture text, so a fresh form's date picker shows
        /// today.
        /// </summary>
        public string dateLivraison = DateTime.Today.ToString();
        public Ref_Liv()
        {
            InitializeComponent();
        }

        private void btCMDOK_Click(object sender, RoutedEventArgs e)
        {
            string question = "Voulez vous valider ces références ?";
            MessageBoxResult reponse = MessageBox.Show(question, "Facture+ : Références facture", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (reponse == MessageBoxResult.Yes)
                {
                    bonCommande = tbNumBCD.Text;
                    responsable = tbReponBCMD.Text;
                    delegue = tbdelegue.Text;
                }
        }

        private void OkclavierLiv_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return reuses the click handler, so the same Yes/No confirmation applies to
                // keyboard validation.
                btLivraisonOK_Click(sender, e);
            }
        }
        private void OkclavierRef_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                btCMDOK_Click(sender, e);
            }
        }

        private void btLivraisonOK_Click(object sender, RoutedEventArgs e)
        {
            string question = "Voulez vous valider ces informations sur la Livraison ?";
            MessageBoxResult reponse = MessageBox.Show(question, "Facture+ : Livraison facture", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (reponse == MessageBoxResult.Yes)
            {
                adresseLiv = tbAdresseLivraison.Text;
                receptionist = tbReceptioniste.Text;
                // With no date picked, SelectedDate is null and the string becomes empty, which
                // ValeurPardefaut later turns back into an empty picker.
                dateLivraison = dPDateLivraison.SelectedDate.ToString();
            }
        }
        private void btQuitRef_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps this instance and its saved fields alive for a later reopen.
            this.Hide();
        }
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The title-bar × hides the window like "Quitter", so Window1 can show it again.
            e.Cancel = true;
            this.Hide();
        }
        public void ValeurPardefaut()
        {
            tbNumBCD.Text = bonCommande;
            tbReponBCMD.Text = responsable;
            tbdelegue.Text = delegue;
            tbAdresseLivraison.Text = adresseLiv;
            tbReceptioniste.Text = receptionist;
            DateTime date;
            // Parsing uses the same current culture that produced the string; empty or unparsable
            // text leaves the picker blank.
            if (DateTime.TryParse(dateLivraison, out date))
                dPDateLivraison.SelectedDate = date;
            else
                dPDateLivraison.SelectedDate = null;
        }
    }
}
