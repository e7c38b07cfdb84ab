/*
 * Integration tests for the Telbeto login service and its social login, run as Unity integration
 * test objects. Each test's Start begins a chain of asynchronous Telbeto calls. Each callback
 * checks results inside MakeChecks and either starts the next call or calls IntegrationTest.Pass.
 * TelbeToInit initialises Telbeto with the shared static TelbeToTest.wrapper and calls Think every
 * frame, which lets the callbacks arrive. The tests depend on each other's order:
 * FacebookRegistration records player ids and lastPlayerId, which FacebookLogin and
 * CheckCreatedPlayerIds read, and TelbeToCheckAttribute looks for the attribute that
 * TelbeToSetAttribute writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.Facebook.Tests
{
    using LoginState = zenmetor.Telbeto.LoginState;

    /// <summary>
    /// Passes only if the number of player ids recorded across earlier tests equals expectedCount,
    /// so it must run after the tests that register ids.
    /// </summary>
    public class CheckCreatedPlayerIds : TelbeToTest
    {
        /// <summary>
        /// Set on the test object and compared exactly with playerIDs.Count, so both too few and
        /// too many recorded ids fail.
        /// </summary>
        public int expectedCount;
        
        #region Unity methods

        protected override void Start()
        {
            base.Start();

            // On a mismatch the message carries both counts, for example "Created 1 accounts,
            // expected 2" when only one registration ran.
            MakeChecks(() =>
            {
                if (playerIDs.Count == expectedCount)
                {
                    IntegrationTest.Pass(gameObject);
                }
                else
                {
                    IntegrationTest.Fail(gameObject, string.Format("Created {0} accounts, expected {1}", playerIDs.Count, expectedCount));
                }
            }
            );
        }

        #endregion
    }

    /// <summary>
    /// Logs in as a guest, then registers a social account that is expected to already exist, and
    /// requires FACEBOOK_ALREADY_REGISTERED.
    /// </summary>
    public class FacebookDuplicateRegistration : TelbeToTest
    {
		#region Unity methods

		protected override void Start()
		{
			base.Start();

			MakeChecks(() =>
			{
				// The test starts from a logged-out state: Logout must report true, and the chain
				// continues in OnLogout.
				TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout), string.Empty);
			}
			);
		}

        #endregion

        #region Event handlers

        void OnLogout()
        {
            MakeChecks(() =>
            {
                // The login call must be accepted as in progress, and its outcome is checked only
                // when OnLoginFinished runs.
                LoginState state = Telbeto.Instance.LogInToTelbeto(OnLoginFinished);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, state);
            }
            );
        }

        void OnLoginFinished(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.Check(gameObject, success, string.Empty);

                // The registration call itself must start normally; the duplicate account shows up
                // only as the error in OnInvalidRegistrationComplete.
                LoginState loginFbState = Telbeto.Instance.RegisterFacebook(OnInvalidRegistrationComplete);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, loginFbState);
            }
            );
        }

        void OnInvalidRegistrationComplete(bool success)
        {
            MakeChecks(() =>
            {
                // A bare failure is not enough; the test passes only when a description is set and
                // the error code is exactly FACEBOOK_ALREADY_REGISTERED.
                TestHelper.Check(gameObject, !success, string.Empty);
                TestHelper.Check(gameObject, !string.IsNullOrEmpty(Telbeto.Instance.loginErrorDescription), string.Empty);
				TestHelper.CheckEqual(gameObject, ErrorType.FACEBOOK_ALREADY_REGISTERED, Telbeto.Instance.loginError);
                IntegrationTest.Pass(gameObject);
            }
            );
        }

        #endregion
    }

	public class FacebookLogin : TelbeToTest
	{
        #region Unity methods

		protected override void Start()
        {
            base.Start();

			MakeChecks(() =>
			{
				TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout), string.Empty);
			}
			);
		}

        #endregion

        #region Event handlers

        void OnLogout()
		{
			MakeChecks(() =>
			{
                // The first leg is a plain login; OnLogin then expects a social login on that open
                // session to be refused.
                LoginState state = Telbeto.Instance.LogInToTelbeto(OnLogin);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, state);
			}
			);
		}

        void OnLogout2()
        {
            MakeChecks(() =>
            {
                // This is the second leg, after the logout in OnLogin, so the social login must
                // now start and report back in OnFBLogin.
                LoginState state = Telbeto.Instance.LoginFacebookPlayer(OnFBLogin);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, state);
            }
            );
        }

        void OnFBLogin(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.CheckEqual(gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError);
                TestHelper.Check(gameObject, success, string.Empty);
                TestHelper.CheckEqual(gameObject, LoginType.FACEBOOK, Telbeto.Instance.loginType);
                // The social login has to come back to the player recorded by an earlier
                // registration test.
                TestHelper.CheckEqual(gameObject, wrapper.id, Telbeto.Instance.loginId);
                // The player reached through the social login must be the one FacebookRegistration
                // stored in lastPlayerId.
                TestHelper.CheckEqual(gameObject, lastPlayerId, Telbeto.Instance.playerInfo.playerId);

                IntegrationTest.Pass(gameObject);
            }
                );
        }

        /// <summary>
        /// Checks that a social login right after a guest login reports ALREADY_LOGGED_IN, then
        /// logs out and does a real social login in OnLogout2.
        /// </summary>
        void OnLogin(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.CheckEqual(gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError);
                TestHelper.Check(gameObject, success, string.Empty);

                // No callback is passed because the call is expected to return ALREADY_LOGGED_IN
                // at once without starting a login.
                LoginState state = Telbeto.Instance.LoginFacebookPlayer(null);
                TestHelper.CheckEqual(gameObject, LoginState.ALREADY_LOGGED_IN, state);
                TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout2), string.Empty);
            }
            );
        }

        #endregion
    }

	public class FacebookLoginWithFacebookError : TelbeToTest
	{
        #region Unity methods

        /// <summary>
        /// base.Start runs inside MakeChecks here, so its failures are reported as test failures.
        /// </summary>
        protected override void Start()
        {
            MakeChecks(() =>
            {
                base.Start();

                // The login type is cleared before logging in, so the DEVICE value checked in
                // OnFBLogin must be set by this login, not left over from an earlier test.
                Telbeto.Instance.loginType = LoginType.NONE;

                LoginState state = Telbeto.Instance.LogInToTelbeto(OnFBLogin);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, state);
            }
            );
		}

        #endregion

        #region Event handlers

        void OnFBLogin(bool success)
		{
			MakeChecks(() =>
			{
				// After a failed social login the login type is expected to fall back to DEVICE
				// with no error code.
				TestHelper.CheckEqual(gameObject, LoginType.DEVICE, Telbeto.Instance.loginType);
				TestHelper.Check(gameObject, !success, string.Empty);
				TestHelper.CheckEqual(gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError);

				IntegrationTest.Pass(gameObject);
			}
				);
		}

        #endregion
    }

	public class FacebookLoginWithoutRegistration : TelbeToTest
	{
        string _token;

        #region Unity methods

		/// <summary>
		/// Saves the real token before replacing it, so OnLogout2 can restore it for the valid
		/// login.
		/// </summary>
		protected override void Start()
        {
            base.Start();

			MakeChecks(() =>
			{
				// The wrapper's real auth value is kept in _token before the invalid one replaces
				// it, because the later valid-login leg needs it back.
				_token = wrapper.auth;
				wrapper.SetToken("invalid token");

				LoginState state = Telbeto.Instance.LoginFacebookPlayer(OnInvalidLoginFinished);
				// With a session still open the call returns ALREADY_LOGGED_IN, so the invalid
				// token is only tried after the logout.
				TestHelper.Check(gameObject, state == LoginState.ALREADY_LOGGED_IN, string.Empty);
				TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout), string.Empty);
			}
			);
        }

        #endregion

        #region Event handlers

        void OnLogout()
		{
			MakeChecks(() =>
			{
				// This is where the invalid token is actually sent, since no session is open now;
				// the login must be in progress.
				LoginState state = Telbeto.Instance.LoginFacebookPlayer(OnInvalidLoginFinished);
				TestHelper.Check(gameObject, state == LoginState.LOGIN_IN_PROGRESS, string.Empty);
			}
			);
		}

        void OnLogout2()
        {
            MakeChecks(() =>
            {
				// The saved token goes back into the wrapper before the second login, so that
				// login uses valid social credentials.
				wrapper.SetToken(_token);

                LoginState state = Telbeto.Instance.LoginFacebookPlayer(OnValidLoginFinished);
                TestHelper.Check(gameObject, state == LoginState.LOGIN_IN_PROGRESS, string.Empty);
            }
            );
        }

        /// <summary>
        /// This callback is reached only through the login started in OnLogout. It expects
        /// AUTHENTICATION_FAILURE with a description, then logs out to try the valid token.
        /// </summary>
        void OnInvalidLoginFinished(bool success)
		{
			MakeChecks(() =>
			{
				TestHelper.Check(gameObject, !success, string.Empty);
				TestHelper.CheckEqual(gameObject, ErrorType.AUTHENTICATION_FAILURE, Telbeto.Instance.loginError);
				TestHelper.Check(gameObject, !string.IsNullOrEmpty(Telbeto.Instance.loginErrorDescription), string.Empty);
				TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout2), string.Empty);
			}
			);
		}

        /// <summary>
        /// Even with a valid token, an account that was never registered must fail with
        /// CREDENTIAL_NOT_FOUND.
        /// </summary>
        void OnValidLoginFinished(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.CheckEqual(gameObject, ErrorType.CREDENTIAL_NOT_FOUND, Telbeto.Instance.loginError);
                TestHelper.Check(gameObject, !success, string.Empty);
                TestHelper.Check(gameObject, !string.IsNullOrEmpty(Telbeto.Instance.loginErrorDescription), string.Empty);

                IntegrationTest.Pass(gameObject);
            }
            );
        }

        #endregion
    }

    public class FacebookRegistration : TelbeToTest
    {
        #region Unity methods

        protected override void Start()
        {
            base.Start();

            MakeChecks(() =>
            {
                TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout), string.Empty);
            }
            );
        }

        #endregion

        #region Event handlers

        void OnLogout()
        {
            MakeChecks(() =>
            {
                // Registering with no session must return ERROR at once, so
                // OnInvalidRegistrationComplete must never be called; if it is, the test fails.
                LoginState loginState = Telbeto.Instance.RegisterFacebook(OnInvalidRegistrationComplete);
                // With no session the call must return ERROR immediately, before any login is
                // started below.
                TestHelper.CheckEqual(gameObject, LoginState.ERROR, loginState);

                // The return value of this login is not checked; success is judged only in
                // OnLoginFinished.
                Telbeto.Instance.LogInToTelbeto(OnLoginFinished);
            }
            );
        }

        void OnLoginFinished(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.CheckEqual(gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError);
                TestHelper.Check(gameObject, success, string.Empty);

                // The guest session from the login above must accept a social registration as in
                // progress.
                LoginState loginFbState = Telbeto.Instance.RegisterFacebook(OnValidRegistrationComplete);
                TestHelper.CheckEqual(gameObject, LoginState.LOGIN_IN_PROGRESS, loginFbState);
            }
            );
        }

        void OnValidRegistrationComplete(bool success)
        {
            MakeChecks(() =>
            {
				TestHelper.CheckEqual(gameObject, ErrorType.NO_ERROR, Telbeto.Instance.loginError);
                TestHelper.Check(gameObject, success, string.Empty);
                // The id the session logged in with must be the social account's id held by the
                // shared wrapper.
                TestHelper.CheckEqual(gameObject, wrapper.id, Telbeto.Instance.loginId);

                // Save playerId for future check
                RegisterPlayerId(Telbeto.Instance.playerInfo.playerId);
                TestHelper.CheckEqual(gameObject, lastPlayerId, Telbeto.Instance.playerInfo.playerId);
                // The new player id is stored so that FacebookLogin can later expect the social
                // login to return this same player.
                lastPlayerId = Telbeto.Instance.playerInfo.playerId;
                IntegrationTest.Pass(gameObject);
            }
            );
        }

        void OnInvalidRegistrationComplete(bool success)
        {
            MakeChecks(() =>
            {
                TestHelper.Check(gameObject, false, string.Empty);
            }
            );
        }

        #endregion
    }

	public class TelbeToCheckAttribute : TelbeToTest
	{
		public string attribute;

        #region Unity methods

		protected override void Start()
		{
			base.Start();

			// The call is made outside MakeChecks and reads the current session's player id, so an
			// earlier test must have left a logged-in player.
			Telbeto.Instance.GetAllAttributes(Telbeto.Instance.playerInfo.playerId, OnResponse);
		}

        #endregion

        #region Event handlers

        void OnResponse(GetAllAttributesMessage msg)
		{
			MakeChecks(() =>
			{
				// A failed request stops here, before the attribute list is scanned.
				TestHelper.CheckEqual(gameObject, TelbetoResponseStatus.SUCCESS, msg.response.status);

				bool found = false;
				// The whole list is scanned; a match anywhere counts, and an empty list fails the
				// check.
				foreach (PlayerAttribute playerAttribute in msg.response.attributes)
				{
					// Using |= keeps found true once any attribute matches, so later non-matching
					// entries cannot clear it.
					found |= playerAttribute.name == attribute;
				}

				TestHelper.Check(gameObject, found, string.Empty);

				IntegrationTest.Pass(gameObject);
			}
			);
		}

		#endregion
	}

    public class TelbeToConnectionTest : TelbeToTest
    {
        #region Unity methods

        protected override void Start()
        {
            base.Start();

            // The handler is subscribed before Connect is called, so it is already in place
            // whenever the connection result arrives.
            TelbetoClient.Instance.OnConnected += OnTelbetoConnected;

            TelbetoClient.Instance.Connect();
        }


        #endregion

        #region Event handlers

        protected override void OnTelbetoConnected(bool success)
        {
            base.OnTelbetoConnected(success);

            // The test passes only if the event reports success and the client also says it is
            // connected; either one alone fails it.
            if (success && TelbetoClient.Instance.IsConnected())
            {
                IntegrationTest.Pass(gameObject);
            }
            else
            {
                IntegrationTest.Fail(gameObject, "Connection failed");
            }

            // Unsubscribed after the result, so later reconnects do not pass or fail the test
            // again.
            TelbetoClient.Instance.OnConnected -= OnTelbetoConnected;

            // The base class's Telbeto event subscriptions are also removed, so this test reacts
            // to no further events.
            UnsubscribeFromTelbeToEvents();
        }

        #endregion
    }

	public class TelbeToInit : MonoBehaviour
	{
        /// <summary>
        /// gameId and edgeUrl are set on the object in the scene and passed unchanged to
        /// InitTelbeto.
        /// </summary>
        public string gameId;
        public string edgeUrl;

        bool _initialized;

        #region Unity methods

        /// <summary>
        /// The flag keeps a repeated Awake on this instance from initialising Telbeto twice.
        /// </summary>
        public void Awake()
        {
			if (!_initialized)
			{
                // The tests pass the static TelbeToTest.wrapper as the credential source, so
                // changes a test makes through wrapper.SetToken affect the later logins.
                Telbeto.Instance.InitTelbeto(gameId, TelbeToTest.wrapper, null, null, null, edgeUrl);
                _initialized = true;
			}
        }

        /// <summary>
        /// Telbeto is driven each frame from here, so its callbacks run only while this object is
        /// active.
        /// </summary>
        void Update()
        {
            // Telbeto is advanced only from here; if this object is missing or disabled, no test
            // callback is delivered.
            Telbeto.Instance.Think();
        }

        #endregion

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                // The constructor names the logger, so every instance logs under this one name.
                Logger.SetLoggerName("GlobalLogger.TelbeToTest");
            }
        }
    }

    public class TelbeToLogoutTest : TelbeToTest
    {
        #region Unity methods

        protected override void Start()
        {
            base.Start();

            MakeChecks(() =>
            {
                // Logout must report that it started; the test passes as soon as its callback
                // runs.
                TestHelper.Check(gameObject, Telbeto.Instance.Logout(OnLogout), string.Empty);
            }
            );
        }

        #endregion

        #region Event handlers

        void OnLogout()
        {
            // No state is checked after logout; the callback arriving is the whole test.
            IntegrationTest.Pass(gameObject);
        }

        #endregion
    }

    public class TelbeToSetAttribute : TelbeToTest
    {
        public string attribute;

        #region Unity methods

        protected override void Start()
        {
            base.Start();

            // Sets the attribute to 1; TelbeToCheckAttribute later looks only for its name.
            Telbeto.Instance.SetAttributes(Telbeto.Instance.playerInfo.playerId, new List<PlayerAttribute>()
            {
                new PlayerAttribute()
                {
                    // The attribute name comes from the test object and must match the one set on
                    // TelbeToCheckAttribute for that test to pass.
                    name = attribute,
                    value = 1,
                }
            }, OnResponse);
        }

        #endregion

        #region Event handlers

        void OnResponse(SetAttributesMessage msg)
        {
            MakeChecks(() =>
            {
                // Only the response status is checked here; whether the attribute was stored is
                // left to TelbeToCheckAttribute.
                TestHelper.CheckEqual(gameObject, TelbetoResponseStatus.SUCCESS, msg.response.status);

                IntegrationTest.Pass(gameObject);
            }
            );
        }

        #endregion
    }
}
