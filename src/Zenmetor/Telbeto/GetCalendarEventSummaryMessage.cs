/*
 * Follows the same pattern for a single calendar event. The request carries one calendar name, one
 * event name and a timezone. A callback set through Send is called from CompleteRequest after the
 * base step, and validation fails only when either name is null.
 */
namespace zenmetor.Telbeto
{
	/// <summary>
	/// Get calendar event summary message.
	/// </summary>
	public class GetCalendarEventSummaryMessage : TelbetoMessage<GetCalendarEventSummaryRequest, GetCalendarEventSummaryResponse>
	{
		public OnResponse onResponse;

		public GetCalendarEventSummaryMessage(string calendarName, string eventName, int timezone) 
			: this(new GetCalendarEventSummaryRequest(calendarName, eventName, timezone)) {}

		/// <summary>
		/// Builds a request with no arguments; whatever names it ends up holding must still pass
		/// ValidateRequest.
		/// </summary>
		public GetCalendarEventSummaryMessage() : this(new GetCalendarEventSummaryRequest()) {}

		public GetCalendarEventSummaryMessage(GetCalendarEventSummaryRequest req) : base(req)
		{
		}

		public void Send(OnResponse deleg)
		{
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
			// Null when no callback was ever given, and the call is skipped in that case.
			if (onResponse != null)
				onResponse(this);
		}

		protected override bool ValidateRequest()
		{
			if (request.calendarName == null) return false;
			if (request.eventName == null) return false;
			
			return true;
		}
		public delegate void OnResponse(GetCalendarEventSummaryMessage getCalendarEventSummaryMessage);
	}
}
