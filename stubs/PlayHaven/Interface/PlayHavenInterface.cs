// Stands in for the maker's PlayHaven wrapper (Zenmetor.PlayHavenInterface): see README.md. No content service: nothing is shown, tracked or pushed.
using System;

namespace Zenmetor
{
    public static class PlayHavenInterface
    {
        public enum PurchaseResult
        {
            Bought,
            Cancelled,
            Error
        }

        public static event Action<string> OnDismiss;
        public static event Action<string, string> OnError;
        public static event Action<string> OnPurchaseInitiated;

        public static void Init(string appToken, string secret)
        {
        }

        public static void CancelCurrentContentRequest()
        {
        }

        public static void SendIapTrackingRequest(string productId, PurchaseResult result)
        {
        }

        public static void SendVgpResolutionRequest(PlayHaven.PurchaseResolution resolution)
        {
        }

        public static void RegisterForPushNotifications()
        {
        }

        /// <summary>The badge the service shows on its button; with no service, none.</summary>
        public static string GetBadgeNumber()
        {
            return string.Empty;
        }
    }
}
