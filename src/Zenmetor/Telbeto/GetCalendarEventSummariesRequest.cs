/*
 * Asks for summaries of events from the listed calendars and event names between startTime and
 * endTime, with timezone sent alongside. All five values go out exactly as the caller gave them.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the summaries of calendar events between two times.
	/// </summary>
	public class GetCalendarEventSummariesRequest : AbstractTelbetoMessage
	{
		/// <summary>
		/// Nothing here checks that startTime comes before endTime or that the lists are non-null;
		/// the values are only stored.
		/// </summary>
		public GetCalendarEventSummariesRequest(List<string> calendarNames, List<string> eventNames, long startTime, long endTime, int timezone)
		{
			this.calendarNames = calendarNames;
			this.eventNames = eventNames;
			this.startTime = startTime;
			this.endTime = endTime;
			this.timezone = timezone;
			this.passthrough = null;
		}

		public GetCalendarEventSummariesRequest()
		{
		}

		public List<string> calendarNames
		{
			get;
			set;
		}

		public List<string> eventNames
		{
			get;
			set;
		}

		public long startTime
		{
			get;
			set;
		}

		public long endTime
		{
			get;
			set;
		}

		public int timezone
		{
			get;
			set;
		}

		public override string ToString()
		{
			// The two lists print as their type name, while the longs and the int print as plain
			// numbers.
			return "GetCalendarEventSummariesRequest: " +
				"\n  calendarNames: " + calendarNames +
				"\n  eventNames: " + eventNames +
				"\n  startTime: " + startTime +
				"\n  endTime: " + endTime +
				"\n  timezone: " + timezone +
				"\n  passthrough: " + passthrough;
		}
	}
}
