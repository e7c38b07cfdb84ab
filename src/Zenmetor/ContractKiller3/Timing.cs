using System;
using System.Globalization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// When a reference override is in force: from start to end (UTC), once or again every
    /// "every" periods. An empty start or end leaves that side open.
    /// </summary>
    public class Timing
    {
        public enum Period
        {
            once,
            day,
            week
        }

        public string strStart;
        public string strEnd;
        public Period period = Period.once;
        public string every = "1";

        public bool IsOngoing(DateTime utcNow, out DateTime end)
        {
            DateTime start = string.IsNullOrEmpty(strStart) ? DateTime.MinValue : Parse(strStart);
            end = string.IsNullOrEmpty(strEnd) ? DateTime.MaxValue : Parse(strEnd);

            if (period != Period.once && start != DateTime.MinValue && end != DateTime.MaxValue && utcNow >= start)
            {
                // Repeats the window start..end every "every" days or weeks.
                TimeSpan step = TimeSpan.FromDays((period == Period.day ? 1 : 7) * int.Parse(every, CultureInfo.InvariantCulture));
                long cycles = (utcNow - start).Ticks / step.Ticks;
                start += TimeSpan.FromTicks(step.Ticks * cycles);
                end += TimeSpan.FromTicks(step.Ticks * cycles);
            }
            return utcNow >= start && utcNow < end;
        }

        private static DateTime Parse(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
