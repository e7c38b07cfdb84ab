/*
 * Times network events by recording a start timestamp per event type and logging the elapsed time
 * when the event finishes. Started stores the current time only if that type has no pending entry.
 * Finished looks up that entry, removes it, writes the difference into the EventData and logs it.
 * The enabled flag gates Started, Finished and InProgress, but entries recorded before disabling
 * stay in the dictionary. All state is static and shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NetworkAnalytics
{
    public static class Event
    {
        public enum Type
        {
            TelbeToInit,
            DCPUpdate,
            ServerRequest,
            StatusCheck,
            IAPPurchase
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("NetworkAnalytics.Event");
            }
        }

        private static bool _enabled = true;

        // Keeps track of start times for events that are currently in progress
        // Need this due to some events overlapping.
        private static Dictionary<Type, float> _eventStartTimes = new Dictionary<Type, float>();

        public static void SetEnabled(bool enabled)
        {
            _enabled = enabled;
        }

        public static void Started(Type eventType)
        {
            // A second Started before Finished is ignored, so the duration is measured from the
            // first start.
            if (_enabled && !_eventStartTimes.ContainsKey(eventType))
            {
                _eventStartTimes.Add(eventType, GetTime());
            }
        }

        public static void Finished(EventData eventData)
        {
            // Finished without a matching Started logs nothing; removing the entry lets the next
            // Started begin a fresh timing.
            if (_enabled && _eventStartTimes.ContainsKey(eventData.Type))
            {
                float startTime = _eventStartTimes[eventData.Type];
                _eventStartTimes.Remove(eventData.Type);
                eventData.SetTime(GetTime() - startTime);
                eventData.Log();
            }
        }

        public static bool InProgress(Type eventType)
        {
            // Returns false while disabled, even if a start time was recorded before disabling.
            return (_enabled && _eventStartTimes.ContainsKey(eventType));
        }

        public static void Finished(Type eventType)
        {
            // Uses the base EventData, whose UpdateData hook changes nothing, so only type and
            // time are logged.
            Finished(new EventData(eventType));
        }

        private static float GetTime()
        {
            // Use relatime since startup for time.
            return Time.realtimeSinceStartup;
        }
    }
}
