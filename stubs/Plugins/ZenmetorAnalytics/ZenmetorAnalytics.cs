// Stands in for the maker's native plugin wrapper ZenmetorAnalytics (its analytics client): see README.md. Nothing is sent; the events handed to it are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Plugins.ZenmetorAnalytics
{
    public interface IZenmetorAnalytics
    {
        string GetAnalyticsDeviceIdentifier();

        void SetUserIdentifier(string userId);

        void LogInAppPurchaseInUsd(decimal price, string productId, string missionId, string missionType, string tier, int hcBalance, int scBalance, int secondsInGame, Dictionary<string, object> data);

        void LogEvent(string name, string st1, string st2, string st3, int value, int level, Dictionary<string, object> data);
    }

    public class ZenmetorAnalyticsFactory
    {
        /// <summary>The events handed to the clients, in order: group, event and name.</summary>
        public static readonly List<string[]> LoggedEvents = new List<string[]>();

        public IZenmetorAnalytics CreateZenmetorAnalytics(GameObject host, IDictionary<string, object> properties)
        {
            return new LocalAnalytics(properties);
        }

        /// <summary>An analytics client that keeps its properties and sends nothing.</summary>
        private class LocalAnalytics : IZenmetorAnalytics
        {
            private readonly IDictionary<string, object> _properties;
            private readonly string _deviceIdentifier = Guid.NewGuid().ToString("N");

            public LocalAnalytics(IDictionary<string, object> properties)
            {
                _properties = properties;
            }

            /// <summary>The id the client made for this device when it was created.</summary>
            public string GetAnalyticsDeviceIdentifier()
            {
                return _deviceIdentifier;
            }

            public void SetUserIdentifier(string userId)
            {
                _properties["USER_ID"] = userId;
            }

            public void LogInAppPurchaseInUsd(decimal price, string productId, string missionId, string missionType, string tier, int hcBalance, int scBalance, int secondsInGame, Dictionary<string, object> data)
            {
            }

            public void LogEvent(string name, string st1, string st2, string st3, int value, int level, Dictionary<string, object> data)
            {
                LoggedEvents.Add(new[] { st1, st2, name });
            }
        }
    }

    public static class XPlatformZenmetorAnalyticsFactoryUtil
    {
        /// <summary>The properties the analytics client starts with, from the build and the device.</summary>
        public static IDictionary<string, object> BuildProperties(IDictionary<string, string> buildProperties, string userId, int qualityTier, bool qualityFallback, string advertisingId, bool advertisingOptOut, bool deviceRooted)
        {
            var properties = new Dictionary<string, object>();
            foreach (var pair in buildProperties)
                properties[pair.Key] = pair.Value;
            properties["USER_ID"] = userId;
            properties["QUALITY_TIER"] = qualityTier;
            properties["QUALITY_FALLBACK"] = qualityFallback;
            properties["ADVERTISING_ID"] = advertisingId;
            properties["ADVERTISING_OPT_OUT"] = advertisingOptOut;
            properties["INTEGRITY_DEVICE_ROOTED"] = deviceRooted;
            return properties;
        }
    }
}
