// Stands in for the maker's native deep-link plugin (Zenmetor.DeepLinking): see README.md. No link ever opens the game here.
namespace Zenmetor
{
    public static class DeepLinking
    {
        /// <summary>Forgets the link the game was opened with; there is none to forget.</summary>
        public static void Clear()
        {
        }
    }
}
