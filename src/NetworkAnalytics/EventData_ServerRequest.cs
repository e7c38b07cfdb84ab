/*
 * Server-request event data that records the request command: it fixes the type to ServerRequest,
 * uses the command as the logged event name and appends it to the debug string.
 */
namespace NetworkAnalytics
{
    public class EventData_ServerRequest : EventData
    {
        private readonly string _cmd;

        public EventData_ServerRequest(string cmd) : base(Event.Type.ServerRequest)
        {
            _cmd = cmd;
        }

        protected override string GetDataString()
        {
            return string.Format("{0}, cmd={1}", base.GetDataString(), _cmd);
        }

        protected override void UpdateData(ref string name, ref string st1, ref string st2, ref string st3, ref int? level, ref int? value)
        {
            // Base runs first, so the name set here wins over anything the base hook assigns.
            base.UpdateData(ref name, ref st1, ref st2, ref st3, ref level, ref value);
            name = _cmd;
        }
    }
}
