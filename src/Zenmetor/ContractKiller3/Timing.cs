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

        /// <summary>
        /// The window that is on now, or else the next one, while a change is still ahead: null
        /// once the timing is over, or when it is on with no end.
        /// </summary>
        public Range GetCloseRange(DateTime utcNow)
        {
            DateTime start = string.IsNullOrEmpty(strStart) ? DateTime.MinValue : Parse(strStart);
            DateTime end = string.IsNullOrEmpty(strEnd) ? DateTime.MaxValue : Parse(strEnd);

            if (period != Period.once && start != DateTime.MinValue && end != DateTime.MaxValue && utcNow >= start)
            {
                TimeSpan step = TimeSpan.FromDays((period == Period.day ? 1 : 7) * int.Parse(every, CultureInfo.InvariantCulture));
                long cycles = (utcNow - start).Ticks / step.Ticks;
                start += TimeSpan.FromTicks(step.Ticks * cycles);
                end += TimeSpan.FromTicks(step.Ticks * cycles);
                if (utcNow >= end)
                {
                    start += step;
                    end += step;
                }
            }
            if (utcNow >= end || (utcNow >= start && end == DateTime.MaxValue))
            {
                return null;
            }
            return new Range { start = start, end = end };
        }

        public class Range
        {
            public DateTime start;
            public DateTime end;
        }

        private static DateTime Parse(string value)
        {
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
