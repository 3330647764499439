namespace Welrano.RCPlugin.Venue
{
    public partial class EvbeTecStore
    {
        partial void ShowPurchase(PurchaseData purchaseData)
        {
            _frame.Navigate(new ConfirmPurchaseView(purchaseData));
        }
    }
}
