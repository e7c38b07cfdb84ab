using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a request for calendar event summaries.
	/// </summary>
	public class GetCalendarEventSummariesResponse : AbstractTelbetoResponseMessage
	{
		public GetCalendarEventSummariesResponse()
		{
		}

		public override string ToString()
		{
			return "GetCalendarEventSummariesResponse: " +
				"\n  " + StatusToString();
		}
	}
}
