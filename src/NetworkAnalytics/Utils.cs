/*
 * Reads the network-analytics on/off flag from an A/B testing dictionary, returning false when the
 * value is missing or not a boolean.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor;
using Zenmetor.Crittercism;

namespace NetworkAnalytics
{
    public static class Utils
    {
        private const string NETWORK_ANALYTICS_KEY = "UseNetworkAnalytics";

        public static bool GetStateFromABTesting(Dictionary<string, string> abTesting)
        {
            string networkAnalyticsStringValue;
            // A missing key leaves the value null; abTesting itself must not be null.
            abTesting.TryGetValue(NETWORK_ANALYTICS_KEY, out networkAnalyticsStringValue);

            bool networkAnalyticsEnable = false;
            try
            {
                // bool.Parse accepts "true" or "false" in any case; null raises
                // ArgumentNullException and any other text raises FormatException. Both are
                // reported below, and the result stays false.
                networkAnalyticsEnable = bool.Parse(networkAnalyticsStringValue);
            }
            catch (ArgumentNullException e)
            {
                Crittercism.LogHandledException(e);
            }
            catch (FormatException e)
            {
                Crittercism.LogHandledException(e);
            }

            return networkAnalyticsEnable;
        }
    }
}
