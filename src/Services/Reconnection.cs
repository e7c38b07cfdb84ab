/*
 * Tries to authenticate again after a disconnect, up to MAX_AUTHENTICATION_ATTEMPTS times, and
 * reports success or failure through the two callbacks. Each Attempt builds and starts an action
 * sequence: authenticate, count the attempt, then either finish with success or wait and try
 * again. authenticated and attemptsCount are shared across attempts.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Crittercism;
using UnityEngine;

namespace Services
{
    internal class Reconnection : GameAction
    {
        private const int MAX_AUTHENTICATION_ATTEMPTS = 3;
        private const int AUTHENTICATION_RETRY_WAIT_SEC = 3;

        private System.Action onReconnectionSuccess;
        private System.Action onReconnectionFailed;
        
        /// <summary>
        /// Set by the authentication callback and never reset.
        /// </summary>
        private bool authenticated;

        private int attemptsCount;

        public Reconnection(System.Action onReconnectionSuccess, System.Action onReconnectionFailed, System.Action onTimeout)
        {
            this.onReconnectionSuccess = onReconnectionSuccess;
            this.onReconnectionFailed = onReconnectionFailed;
        }

        public override void Start()
        {
            Attempt();
        }

        private void Attempt()
        {
            new ActionSequence(
                new AuthenticationAttempt(()=>authenticated = true, null),
            
                new ActionCall(() => attemptsCount++),

                new ActionConditional(() => authenticated,
                    new ActionCall(() =>
                    {
                        LangUtils.InvokeEvent(onReconnectionSuccess);
                        Finish();
                    }),

                    new ActionSequence(
                        new ActionDelayRealtimeSec(AUTHENTICATION_RETRY_WAIT_SEC),
                        new ActionCall(() =>
                        {
                            // The wait comes before this check, so three failures run as fail,
                            // wait, fail, wait, fail, wait, then onReconnectionFailed: nine
                            // seconds of waiting in all.
                            if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS)
                            {
                                LangUtils.InvokeEvent(onReconnectionFailed);
                                Finish();
                            }
                            else
                            {
                                Attempt();
                            }
                        })))).Start();
        }

        protected override void Release()
        {
            base.Release();
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.Disconnection");
            }
        }
    }
}
