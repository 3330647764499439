/*
 * A title listing paired with the purchase type chosen for it.
 */
namespace Welrano.RCPlugin.Venue
{
    public class PurchaseData
    {
        public Valletra.Venue.CNDownloadAPI.TitleListing TitleListing { get; set; }
        public Valletra.Venue.CNDownloadAPI.StreamAPIPurchaseType PurchaseType { get; set; }
    }
}
