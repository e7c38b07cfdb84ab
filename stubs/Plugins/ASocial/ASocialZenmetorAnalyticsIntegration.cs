// Stands in for the maker's native plugin wrapper ASocial (its analytics hook): see README.md. Nothing is sent.
namespace Zenmetor.Plugins.ASocial
{
    public class ASocialZenmetorAnalyticsIntegration
    {
        public static ASocialZenmetorAnalyticsIntegration Integrate()
        {
            return new ASocialZenmetorAnalyticsIntegration();
        }

        public void LogSignIn()
        {
        }

        public void LogSignOut()
        {
        }
    }
}
