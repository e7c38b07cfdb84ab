/*
 * Asks for the summary of one event, named by calendarName and eventName, with a timezone value
 * sent alongside. It is the single-event form of GetCalendarEventSummariesRequest, which takes
 * lists and a time span.
 */
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Request for the summary of one calendar event.
	/// </summary>
	public class GetCalendarEventSummaryRequest : AbstractTelbetoMessage
	{
		public GetCalendarEventSummaryRequest(string calendarName, string eventName, int timezone)
		{
			this.calendarName = calendarName;
			this.eventName = eventName;
			this.timezone = timezone;
			this.passthrough = null;
		}

		/// <summary>
		/// Leaves timezone at 0 and both names null.
		/// </summary>
		public GetCalendarEventSummaryRequest()
		{
		}

		public string calendarName
		{
			get;
			set;
		}

		public string eventName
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
			return "GetCalendarEventSummaryRequest: " +
				"\n  calendarName: " + calendarName +
				"\n  eventName: " + eventName +
				"\n  timezone: " + timezone +
				"\n  passthrough: " + passthrough;
		}
	}
}
