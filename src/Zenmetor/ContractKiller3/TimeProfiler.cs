/*
 * Keeps named stopwatches in one static dictionary so that time can be measured under string ids.
 * Every public method carries Conditional("CHEATS"), so calls to these methods are removed from
 * builds that do not define that symbol. Start creates and starts a timer the first time an id is
 * used and resumes it on later calls, so repeated Start and Stop pairs add up. Reset zeroes one
 * timer, ResetAll and StopAll act on every timer, and Clear forgets all of them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Zenmetor.ContractKiller3
{
    public static class TimeProfiler
    {
        /// <summary>
        /// Keys are timer ids compared with the default string comparer, which is ordinal and
        /// case-sensitive, so "AI" and "ai" are two separate timers.
        /// </summary>
        private static readonly Dictionary<string, Stopwatch> _timers = new Dictionary<string, Stopwatch>();

        [Conditional("CHEATS")]
        public static void Start(string timerId)
        {
            var timer = GetTimer(timerId);

            if (timer == null)
            {
                timer = Stopwatch.StartNew();
                _timers.Add(timerId, timer);
            }
            else
            {
                timer.Start();
            }
        }

        [Conditional("CHEATS")]
        public static void Stop(string timerId)
        {
            // Stopping an id that is not known does nothing and does not create a timer; Reset
            // behaves the same way.
            var timer = GetTimer(timerId);
            if (timer != null)
            {
                timer.Stop();
            }
        }

        [Conditional("CHEATS")]
        public static void Reset(string timerId)
        {
            var timer = GetTimer(timerId);
            if (timer != null)
            {
                timer.Reset();
            }
        }

        [Conditional("CHEATS")]
        public static void ResetAll()
        {
            foreach (var pair in _timers)
            {
                pair.Value.Reset();
            }
        }

        [Conditional("CHEATS")]
        public static void StopAll()
        {
            foreach (var pair in _timers)
            {
                pair.Value.Stop();
            }
        }

        [Conditional("CHEATS")]
        public static void Clear()
        {
            _timers.Clear();
        }

        [Conditional("CHEATS")]
        public static void StopAndPrint(string timerId)
        {
        
        }

        [Conditional("CHEATS")]
        public static void PrintStats(string timerId)
        {
            TimeSpan elapsed = TimeSpan.Zero;
            Stopwatch timer;
            if (_timers.TryGetValue(timerId, out timer))
            {
                elapsed = timer.Elapsed;
            }
        }

        [Conditional("CHEATS")]
        public static void PrintStats()
        {
            var builder = new StringBuilder();
            builder.AppendLine("timerId\ttime");
            // Rows are ordered by elapsed time, longest first.
            foreach (var pair in _timers.Select(x => x).OrderByDescending(x => x.Value.Elapsed))
            {
                builder.AppendFormat("{0}\t{1}\n", pair.Key, pair.Value.Elapsed);
            }
        }

        private static Stopwatch GetTimer(string timerId)
        {
            Stopwatch result;
            // Returns null for an id that was never started or that was removed by Clear.
            return _timers.TryGetValue(timerId, out result) ? result : null;
        }
    }
}
