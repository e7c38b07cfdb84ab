// Stands in for the maker's native plugin wrapper AStats (Adjust tracking): see README.md. Nothing is sent.
namespace Zenmetor.Plugins.AStats
{
    public static class Adjust
    {
        public static void LogEvent(string eventName)
        {
        }

        public static void TrackRevenueInUsd(decimal amount)
        {
        }
    }
}
