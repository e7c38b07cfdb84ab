/*
 * Holds one event's type and measured duration and turns them into a game analytics call. Log
 * fills fixed category strings, the type name and the time in milliseconds. It then passes them
 * through the virtual UpdateData hook so subclasses can change any field, and sends them only when
 * Env.gameAnalytics is set. ToString builds its text from the overridable GetDataString.
 */
namespace NetworkAnalytics
{
    public class EventData
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("NetworkAnalytics.EventData");
            }
        }
        
        private readonly Event.Type _eventType;
        private float _time;

        public EventData(Event.Type eventType)
        {
            _eventType = eventType;
        }

        public Event.Type Type
        {
            get { return _eventType; }
        }

        public int TimeMs
        {
            // Converts seconds to milliseconds and truncates toward zero, e.g. 1.2345 s gives
            // 1234.
            get { return (int) (1000.0f*_time); }
        }

        public void SetTime(float time)
        {
            _time = time;
        }

        public void Log()
        {
            // name starts empty and level null; the base UpdateData leaves every value as set
            // here.
            string name = string.Empty;
            string st1 = "APP";
            string st2 = "NETWORK_OPP";
            string st3 = Type.ToString();
            int? value = TimeMs;
            int? level = null;
            UpdateData(ref name, ref st1, ref st2, ref st3, ref level, ref value);

            // Without an analytics instance the event is dropped silently.
            if (Env.gameAnalytics != null)
            {
                Env.gameAnalytics.LogEvent(st1, st2, st3, name, value, level, null, false);
            }
        }

        public override string ToString()
        {
            return string.Format("[EventData: {0}]", GetDataString());
        }

        protected virtual string GetDataString()
        {
            return string.Format("type={0}, time={1}", _eventType, _time);
        }

        protected virtual void UpdateData(ref string name, ref string st1, ref string st2, ref string st3, ref int? level, ref int? value)
        {
        }
    }
}
