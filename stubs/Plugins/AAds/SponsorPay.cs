// Stands in for the maker's native plugin wrapper AAds (SponsorPay offers): see README.md. No offer is ever available.
namespace Zenmetor.Plugins.AAds
{
    public static class SponsorPay
    {
        /// <summary>Opens the offer wall; with no ad network nothing opens.</summary>
        public static void LaunchOfferWall()
        {
        }
    }
}
