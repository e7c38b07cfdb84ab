using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Response to a request for one calendar event summary.
	/// </summary>
	public class GetCalendarEventSummaryResponse : AbstractTelbetoResponseMessage
	{
		public GetCalendarEventSummaryResponse()
		{
		}

		public override string ToString()
		{
			return "GetCalendarEventSummaryResponse: " +
				"\n  " + StatusToString();
		}
	}
}
