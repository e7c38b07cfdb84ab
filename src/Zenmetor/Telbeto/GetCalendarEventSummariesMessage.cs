/*
 * Builds a GetCalendarEventSummariesRequest from calendar and event name lists, a time range and a
 * timezone, or accepts a ready-made one. It sends the request and stores an optional callback,
 * which CompleteRequest calls with this message once the base completion step has run.
 */
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// Get calendar event summaries message.
	/// </summary>
	public class GetCalendarEventSummariesMessage : TelbetoMessage<GetCalendarEventSummariesRequest, GetCalendarEventSummariesResponse>
	{
		public OnResponse onResponse;

		public GetCalendarEventSummariesMessage(List<string> calendarNames, List<string> eventNames, long startTime, long endTime, int timezone) 
			: this(new GetCalendarEventSummariesRequest(calendarNames, eventNames, startTime, endTime, timezone)) {}

		public GetCalendarEventSummariesMessage() : this(new GetCalendarEventSummariesRequest()) {}

		public GetCalendarEventSummariesMessage(GetCalendarEventSummariesRequest req) : base(req)
		{
		}

		public void Send(OnResponse deleg)
		{
			// The delegate is stored before Send is called, so the callback is already in place
			// whenever CompleteRequest runs.
			onResponse = deleg;
			Send();
		}

		public void Send(OnResponse deleg, float timeout)
		{
			onResponse = deleg;
			Send(timeout);
		}

		protected override void CompleteRequest ()
		{
			base.CompleteRequest();
			if (onResponse != null)
				onResponse(this);
		}

		protected override bool ValidateRequest()
		{
			// Only null lists fail here; empty lists pass, and startTime, endTime and timezone are
			// not checked at all.
			if (request.calendarNames == null) return false;
			if (request.eventNames == null) return false;
			
			return true;
		}
		public delegate void OnResponse(GetCalendarEventSummariesMessage getCalendarEventSummariesMessage);
	}
}
