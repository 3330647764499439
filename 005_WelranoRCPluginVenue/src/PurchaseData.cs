namespace Welrano.RCPlugin.Venue
{
    /// <summary>
    /// Pairs a listing with the purchase type chosen for it.
    /// </summary>
    public class PurchaseData
    {
        public Welrano.RCPlugin.Venue.CNBrowseAPI.TitleListing TitleListing { get; set; }
        public Welrano.RCPlugin.Venue.CNBrowseAPI.StreamAPIPurchaseType PurchaseType { get; set; }
    }
}
