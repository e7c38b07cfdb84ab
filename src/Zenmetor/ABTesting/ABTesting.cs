using System.Collections.Generic;

namespace Zenmetor.ABTesting
{
    /// <summary>
    /// The values the A/B test resolution is asked with (such as LOCALE) and the ones the server
    /// hands back with it (such as __RandomId), kept by name for the whole run.
    /// </summary>
    public static class ABTesting
    {
        public class Parameters
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            /// <summary>
            /// A name that was never set reads as null.
            /// </summary>
            public object this[string name]
            {
                get
                {
                    object value;
                    return _values.TryGetValue(name, out value) ? value : null;
                }
            }

            public void Set(string name, object value)
            {
                _values[name] = value;
            }

            public Dictionary<string, object> ToDictionary()
            {
                return new Dictionary<string, object>(_values);
            }
        }

        public static readonly Parameters parameters = new Parameters();

        /// <summary>
        /// Until the server hands one back (offline, never), the random id that throttling compares
        /// with a percentage is drawn here, from 0 to 99.
        /// </summary>
        static ABTesting()
        {
            parameters.Set("__RandomId", new System.Random().Next(100));
        }
    }
}
