// Stands in for the maker's native plugin wrapper AStats (its Adjust session and purchases): see README.md. Nothing is sent.
namespace Zenmetor.Plugins.AStats
{
    public static class ZenmetorAdjust
    {
        public static void Init(string appToken, bool sandbox)
        {
        }

        public static void TrackSuccessfulPurchase(int price, string eventToken)
        {
        }
    }
}
