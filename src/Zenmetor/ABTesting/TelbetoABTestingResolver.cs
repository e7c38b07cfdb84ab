using System;
using System.Collections.Generic;
using System.Diagnostics;
using LitJson;
using zenmetor.Telbeto;

namespace Zenmetor.ABTesting
{
    /// <summary>
    /// Asks the A/B testing game server behind Telbeto which variant this device is in: the
    /// request carries the A/B parameters as JSON, the reply is a JSON object of strings that
    /// names the variant ("VariantId", "groupId") and what it gives. With no connection, an error
    /// or no reply within the timeout (in seconds) the fallback resolution is given (null when
    /// there is none), and the failure is logged through regularLogEventFallback.
    /// </summary>
    public class TelbetoABTestingResolver : IABTestingResolver
    {
        public static Action<string, string, string, string, int?, int?, Dictionary<string, string>> regularLogEventFallback;

        private readonly string _serverCode;
        private readonly float _timeout;
        private readonly ABTestingResolution _fallbackResolution;

        public TelbetoABTestingResolver(string serverCode, float timeout, ABTestingResolution fallbackResolution)
        {
            _serverCode = serverCode;
            _timeout = timeout;
            _fallbackResolution = fallbackResolution;
        }

        public ABTestingResolution Resolve()
        {
            if (Telbeto.Instance == null || !Env.telbeto.IsConnectionEstablished())
            {
                return Fail("no_connection");
            }

            var message = new CustomGameServerMessageMessage(JsonMapper.ToJson(ABTesting.parameters.ToDictionary()), _serverCode);
            message.Send(_timeout);

            var watch = Stopwatch.StartNew();
            while (!message.complete && watch.Elapsed.TotalSeconds < _timeout)
            {
                Telbeto.Instance.Think();
                System.Threading.Thread.Sleep(10);
            }

            if (!message.succeeded || !(message.response.payload is string))
            {
                message.Cancel();
                return Fail(message.complete ? "error" : "timeout");
            }

            try
            {
                var data = JsonMapper.ToObject<Dictionary<string, string>>((string)message.response.payload);
                string groupId;
                data.TryGetValue("groupId", out groupId);
                return new ABTestingResolution(string.IsNullOrEmpty(groupId) ? 0 : int.Parse(groupId), data["VariantId"], data);
            }
            catch (Exception)
            {
                return Fail("bad_reply");
            }
        }

        private ABTestingResolution Fail(string reason)
        {
            if (regularLogEventFallback != null)
            {
                regularLogEventFallback("ABTESTING_RESOLVE_FAILED", "abtesting", "resolve", reason, null, null, null);
            }
            return _fallbackResolution;
        }
    }
}
