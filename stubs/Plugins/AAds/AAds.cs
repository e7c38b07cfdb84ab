// Stands in for the maker's native plugin wrapper AAds (Tapjoy offers): see README.md. No ad or offer is ever available.
namespace Zenmetor.Plugins.AAds
{
    public static class AAds
    {
        public static class Tapjoy
        {
            /// <summary>Opens the offer wall; with no ad network nothing opens.</summary>
            public static void Launch(bool showCurrency)
            {
            }

            /// <summary>Clears the points the offer wall granted; none are ever granted.</summary>
            public static void ClearPoints()
            {
            }
        }
    }
}
