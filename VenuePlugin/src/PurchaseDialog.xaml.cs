/*
 * Shows a buy or rent confirmation for one title and reports the choice through DialogResult, true
 * for Buy Now and false for Cancel.
 */
namespace Welrano.RCPlugin.Venue {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    
    /// <summary>
    /// Interaction logic for PurchaseDialog.xaml
    /// </summary>
    public partial class PurchaseDialog : Window
    {
        public PurchaseDialog(string purchaseType, MovieTitle movie)
        {
            this.InitializeComponent();
            // The XAML text is the pattern "{0}", so purchaseType is placed in front of it and the
            // title fills the placeholder. For example, "Rent " gives "Rent Heat". Braces inside
            // purchaseType would be read as format items.
            _buyText.Text = string.Format(purchaseType + _buyText.Text, movie.TitleName);
        }

        private void BuyNow_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
