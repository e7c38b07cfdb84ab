/*
 * Signs the player in to the Telbeto service with a bounded retry loop. Authentication builds an
 * ActionSequence that runs one AuthenticationAttempt, counts it, and then either reports success
 * or waits and starts a fresh sequence until the attempt limit is reached. AuthenticationAttempt
 * asks Telbeto to authenticate within the netflow timeout for this operation. On success it hands
 * the player ID to analytics, crash reporting and several SDK wrappers before finishing. The only
 * state carried between attempts is the authenticated flag and attemptsCount on the Authentication
 * instance.
 */
namespace Services
{
	using UnityEngine;
	using System;
	using jsonObject = System.Collections.Generic.Dictionary<string, object>;

    internal class AuthenticationAttempt : GameAction
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() 
            { 
                LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.AuthenticationAttempt");
            }
        }

        private Action onAuthenticaionAttemptSuccess;
        private Action onAuthenticaionAttemptFailed;

        public AuthenticationAttempt(Action onAuthenticaionAttemptSuccess, Action onAuthenticaionAttemptFailed)
        {
            this.onAuthenticaionAttemptSuccess = onAuthenticaionAttemptSuccess;
            this.onAuthenticaionAttemptFailed = onAuthenticaionAttemptFailed;
        }

        public override void Start()
        {
            base.Start();

            // The callback receives the outcome. The action stays started until
            // Handle_AuthenticationResult calls Finish, so an enclosing sequence waits here for
            // the server reply or the timeout.
            Env.telbeto.AttemptAuthentication(Handle_AuthenticationResult, Env.netflow.GetOperationTimeout(OperationCode.TelbeToAuthenticate));
        }

        private void Handle_AuthenticationResult(bool success)
        {
            if (!success)
            {
                // On failure no user ID is passed to any service; the action just reports and
                // ends.
                LangUtils.InvokeEvent(onAuthenticaionAttemptFailed);

                Finish();
                return;
            }

            if (Env.gameAnalytics != null)
            {
                Env.gameAnalytics.SetTelbeToUserId(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            }

            if (Env.crittercism != null)
            {
                Env.crittercism.SetTelbeToUserId(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            }

            // The success callback fires before the SDK setup below and before Finish. A caller
            // that reads a flag set here therefore sees it by the time this action completes.
            LangUtils.InvokeEvent(onAuthenticaionAttemptSuccess);

            ADebug.Log("DDD: TelbeTo signed in as Player ID: " + zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId + " on " + Env.ids.envName.ToString().ToUpper());

            AAds_Wrapper.Instance.AAdsInitWithUserId();
            ACS_Wrapper.Instance.SetUserID();
            GWH_Wrapper.Init(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            ACS_Wrapper.Instance.SetUserData("GWalletID", GWallet.m_UserId);
            ANM_Wrapper.Init(true);
            CustomAndroidUtils.Instance.ApteligentSetUserID(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);
            CustomAndroidUtils.Instance.ApteligentSetValue(Env.ids.envName.ToString().ToUpper(), "Environment");
            Finish();
        }

        protected override void Release()
        {
            base.Release();
        }
    }

    internal class Authentication : GameAction
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() 
            { 
                LoggerSingleton<Logger>.SetLoggerName("GlobalLogger.Authentication");
            }
        }

        private const int MAX_AUTHENTICATION_ATTEMPTS = 2;
        private const int AUTHENTICATION_RETRY_WAIT_SEC = 2;

        private Action onAuthenticaionSuccess;
        private Action onAuthenticaionFailed;
        /// <summary>
        /// Set only by the success callback of an AuthenticationAttempt and never reset, so once
        /// true it stays true for this instance.
        /// </summary>
        private bool authenticated;
        private int attemptsCount;
        private GameAction operationSequence;

        public Authentication(Action onAuthenticaionSuccess, Action onAuthenticaionFailed, Action onTimeout) 
        {
            this.onAuthenticaionSuccess = onAuthenticaionSuccess;
            this.onAuthenticaionFailed = onAuthenticaionFailed;
        }

        public override void Start()
        {
            base.Start();

            Attempt();
        }

        private void Attempt()
        {
            // Each call builds a new sequence and overwrites operationSequence, so Terminate stops
            // the most recent one. With a limit of 2: a first failure gives count 1, a 2-second
            // wait and a second attempt; a second failure gives count 2, another wait, then
            // onAuthenticaionFailed.
            operationSequence = new ActionSequence(

                new AuthenticationAttempt(() => { authenticated = true; }, null),
                new ActionCall(() => { attemptsCount++; }),

                new ActionConditional(() => authenticated, 
                    
                    new ActionCall(() => 
                                { 
                                    LangUtils.InvokeEvent(onAuthenticaionSuccess); 
                                    Finish(); 
                                }),

                    new ActionSequence(
                    
                        new ActionDelayRealtimeSec(AUTHENTICATION_RETRY_WAIT_SEC),
                        new ActionCall(() => 
                                    {  
                                        // This check runs after both the increment and the wait,
                                        // so the count includes the attempt that just failed. The
                                        // equality test depends on attemptsCount growing by
                                        // exactly one per pass.
                                        if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS)
                                        { 
                                            LangUtils.InvokeEvent(onAuthenticaionFailed);
                                            Finish();
                                        }
                                        else
                                        {
                                            Attempt();      
                                        }
                                    })))
            );

            operationSequence.Start();
        }

        public override void Terminate()
        {
            // operationSequence is assigned only once Start has run Attempt, so the state check
            // keeps Terminate from touching it before then.
            if (actionState == ActionState.Started)
            {
                operationSequence.Terminate();
            }

            base.Terminate();
        }

        protected override void Release()
        {
            base.Release();
        }
    }
}
