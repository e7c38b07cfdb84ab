/*
 * Implements the email account, password and general request operations of TelbetoImpl on top of
 * TelbetoClient, TelbetoInternal and loginEmailFlow. RegisterEmail and
 * AssociateEmailToAdditionalPlayer first resolve a login id, require a non-email, non-Facebook
 * login, store their arguments in fields and reset the connection. They then hand off to
 * loginEmailFlow; on failure they snapshot the error, re-authenticate by device and report false
 * to the caller. GetCurrentUTCTime, ForgotEmailPassword and UpdateEmailPassword send at once when
 * connected; otherwise they keep the message, delegate and timeout in fields, connect, and send or
 * fill a failure response in the connect callback. The remaining requests build a message and
 * choose a Send overload by which of delegate and timeout were given.
 */
using System;
using System.Text;
using System.Collections.Generic;
using zenmetor.Telbeto.Internal;
using UnityEngine;

namespace zenmetor.Telbeto
{
    public sealed partial class TelbetoImpl : Telbeto
    {
        //Login Email
        //==================================================================================================
        void OnConnectForLoginEmailPlayer(bool success)
        {
            // The client's OnConnected handler is cleared before branching, so this handler is
            // detached on both the success and the failure path.
            TelbetoClient.Instance.OnConnected = null;
            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Connect success, now login email player in Email Flow", LogLevel.LOG_LEVEL_DEBUG);

                // The stored address, password and the caller's own callback go straight to the
                // flow, so the flow reports the email login result directly to the caller and no
                // wrapper here sees it.
                loginEmailFlow.LoginEmailPlayer(this.loginEmailEmailAddress, this.loginEmailPassword, this.callersOnLoginEmail);
                // The device identifier is refreshed right after the flow call is started, not
                // when the flow reports back.
                _deviceId = getDeviceIdentifier();
            }
            else
            {
                // On a failed connect, the caller's callback gets false here and loginEmailFlow is
                // never called.
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Connect failed, set error details and return developer AuthEmail callback...", LogLevel.LOG_LEVEL_DEBUG);
                // A generic SEND_ERROR is written only when Telbeto.Instance shows no error yet,
                // so a more specific error already recorded during the connect attempt is kept.
                if (Telbeto.Instance.loginError == ErrorType.NO_ERROR)
                {
                    this.loginError = ErrorType.SEND_ERROR;
                    this.loginErrorDescription = "Connect failed prior to Email login";
                }

                // The caller's callback is invoked without a null check, so it must have been set
                // before the connect began.
                this.callersOnLoginEmail(false);
            }
        }


        //RegisterEmail
        //==================================================================================================
        public override LoginState RegisterEmail(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete)
        {
            // The LoginState returned here only says whether the request was started; the actual
            // outcome arrives later through onEmailLoginComplete, and only when LOGIN_IN_PROGRESS
            // is returned.
            try
            {
                // The login id is resolved in three steps: the value already in memory, then the
                // "TelbetoLoginId" PlayerPrefs entry, then the device identifier; each step runs
                // only if the previous left it null or empty.
                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    Telbeto.Instance.loginId = PlayerPrefs.GetString("TelbetoLoginId", string.Empty);
                }

                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    // Example: with nothing in memory and no "TelbetoLoginId" key, GetString
                    // returns string.Empty and the device identifier becomes the login id; this
                    // value is not written back to PlayerPrefs here.
                    Telbeto.Instance.loginId = getDeviceIdentifier();
                }

                // Only when all three sources give null or empty does the call fail, with
                // SEND_ERROR and no reset attempted.
                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    this.loginError = ErrorType.SEND_ERROR;
                    this.loginErrorDescription = "Unable to set the device Id";
                    return LoginState.ERROR;
                }

                // NONE means no successful login has happened yet, so there is no session to reset
                // and register from.
                if (this.loginType == LoginType.NONE)
                {
                    //Error not logged in (loginDevice not called yet?)
                    this.loginError = ErrorType.NOT_LOGGED_IN;
                    this.loginErrorDescription = "The device login method must be called successfully prior to RegisterEmail";
                    return LoginState.ERROR;
                }

                // An existing EMAIL or FACEBOOK login blocks registration and returns
                // ALREADY_LOGGED_IN; any other non-NONE login type falls through and proceeds.
                if (this.loginType == LoginType.EMAIL
                    || this.loginType == LoginType.FACEBOOK)
                {
                    //Already logged in, need to logout
                    this.loginError = ErrorType.ALREADY_LOGGED_IN;
                    this.loginErrorDescription = "Already Logged in with: " + this.loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }

                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Logged in with DEVICE as intended, resetting, then calling RegisterEmail...", LogLevel.LOG_LEVEL_DEBUG);

                // Arguments are kept in fields because they are read later by
                // OnResetForRegisterEmailPlayer, after the reset completes; a second call before
                // then overwrites them.
                this.registerEmailEmailAddress = email;
                this.registerEmailPassword = password;
                // rawPassword is also written by AssociateEmailToAdditionalPlayer, so it holds the
                // password from whichever of the two ran last.
                this.rawPassword = password;
                this.callersOnRegisterEmail = onEmailLoginComplete;

                // Registration continues in OnResetForRegisterEmailPlayer once the reset reports
                // back.
                Reset(new OnResetDelegate(OnResetForRegisterEmailPlayer));

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception e)
            {
                // Only the error type is set on an exception; loginErrorDescription keeps whatever
                // text it held before.
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                this.loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }

        /// <summary>
        /// Completion handler for the Reset started by RegisterEmail.
        /// </summary>
        void OnResetForRegisterEmailPlayer(bool success)
        {
            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Reset success, now register email player in Email Flow", LogLevel.LOG_LEVEL_DEBUG);

                // Unlike the login path, the flow reports to OnRegisterEmail rather than straight
                // to the caller, so a failed registration can be followed by a device
                // re-authentication.
                this.loginEmailFlow.RegisterEmailPlayer(this.registerEmailEmailAddress, this.registerEmailPassword, new LoginEmailFlow.OnEmailLoginCompleteDelegate(this.OnRegisterEmail));
                _deviceId = getDeviceIdentifier();
            }
            else
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Reset failed, set error details and return developer RegisterEmail callback...", LogLevel.LOG_LEVEL_DEBUG);
                // As in the login path, the generic SEND_ERROR is written only when no error is
                // recorded yet.
                if (Telbeto.Instance.loginError == ErrorType.NO_ERROR)
                {
                    this.loginError = ErrorType.SEND_ERROR;
                    this.loginErrorDescription = "Connection reset failed prior to Email register";
                }

                // A failed reset ends the attempt here with false; RegisterEmailPlayer is never
                // called.
                this.callersOnRegisterEmail(false);
            }
        }

        /// <summary>
        /// Success is passed straight to the caller; failure starts a device re-authentication, and
        /// the caller hears false only once that attempt has resolved.
        /// </summary>
        void OnRegisterEmail(bool success)
        {
            if (success == true)
            {
                this.callersOnRegisterEmail(success);
            }
            else
            {
                // Snapshots the register error before AuthenticateDevice can overwrite loginError
                // and loginErrorDescription.
                TelbetoClient.Instance.LogMessage("Since Register failed we need to re-login to device", LogLevel.LOG_LEVEL_DEBUG);

                //Register failed, save error values to return later
                this.registerEmailError = (ErrorType)Enum.Parse(typeof(ErrorType), this.loginError.ToString(), true);
                // Goes together with the line above; both fields are restored into loginError and
                // loginErrorDescription after the device attempt.
                this.registerEmailErrorDescription = this.loginErrorDescription;

                //Need to reauthenticate with Device, our initial RegisterEmail message failed after OPEN_CONNECTION and we are logged in as an Email user now
                AuthenticationState eResult = AuthenticateDevice(new AuthenticatePlayerFlow.OnAuthenticated(this.OnDeviceLoginForRegisterEmailFailure));
                // EDGE_SERVER_LOGIN_IN_PROGRESS is the only result that hands completion to
                // OnDeviceLoginForRegisterEmailFailure; for any other state this method restores
                // the error, tells the caller and disconnects itself.
                if (eResult != AuthenticationState.EDGE_SERVER_LOGIN_IN_PROGRESS)
                {
                    //We called AuthenticateDevice after failing to register...but AuthenticateDevice didn't return EDGE_SERVER_LOGIN_IN_PROGRESS as expected
                    TelbetoClient.Instance.LogMessage("AuthenticateDevice returned " + eResult + " after RegisterEmail failed, this was not expected.. trigger developer's RegisterEmail callback and OnDisconnected", LogLevel.LOG_LEVEL_WARN);

                    //Set the initial register error details
                    this.loginError = (ErrorType)Enum.Parse(typeof(ErrorType), this.registerEmailError.ToString(), true);
                    this.loginErrorDescription = this.registerEmailErrorDescription;

                    // The caller is told before the disconnect is reported, in that order.
                    this.callersOnRegisterEmail(false);
                    this.OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after RegisterEmail failed");
                }
            }
        }

        /// <summary>
        /// Completion handler for the device re-authentication after a failed registration; the
        /// caller receives false on both branches, because the registration itself did not succeed.
        /// </summary>
        void OnDeviceLoginForRegisterEmailFailure(bool success)
        {
            // On success the error fields still hold what the device attempt left; the saved
            // register error is restored only on the failure branch.
            if (success == true)
            {
                //Device login successful, but our initial RegisterEmail call failed, return developer RegisterEmail callback with success == false
                this.callersOnRegisterEmail(false);
            }
            else
            {
                //User was logged in as email but RegisterEmail failed and re-log of device failed
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] AuthenticateDevice failed after RegisterEmail failure, loginError: " + this.loginError + ", loginErrorDescription: " + this.loginErrorDescription, LogLevel.LOG_LEVEL_WARN);

                //From initial RegisterEmail failure
                this.loginError = (ErrorType)Enum.Parse(typeof(ErrorType), this.registerEmailError.ToString(), true);
                // Restoring only after the log line means the log shows the device-auth error,
                // while the caller sees the original register error.
                this.loginErrorDescription = this.registerEmailErrorDescription;

                this.callersOnRegisterEmail(false);
                // With registration and the device re-login both failed, a client-initiated
                // disconnect is reported after the caller's callback.
                this.OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after RegisterEmail failed");
            }
        }


        //AssociateEmail
        //==================================================================================================
        public override LoginState AssociateEmailToAdditionalPlayer(string email, string password, LoginEmailFlow.OnEmailLoginCompleteDelegate onEmailLoginComplete)
        {
            // Follows the same validation order as RegisterEmail: login id from memory,
            // PlayerPrefs, then device identifier; a required prior login; rejection of EMAIL and
            // FACEBOOK logins.
            try
            {
                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    Telbeto.Instance.loginId = PlayerPrefs.GetString("TelbetoLoginId", string.Empty);
                }

                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    Telbeto.Instance.loginId = getDeviceIdentifier();
                }

                // All three login id sources being null or empty fails with SEND_ERROR before any
                // reset.
                if (string.IsNullOrEmpty(Telbeto.Instance.loginId))
                {
                    this.loginError = ErrorType.SEND_ERROR;
                    this.loginErrorDescription = "Unable to set the device Id";
                    return LoginState.ERROR;
                }

                if (this.loginType == LoginType.NONE)
                {
                    //Error not logged in (loginDevice not called yet?)
                    this.loginError = ErrorType.NOT_LOGGED_IN;
                    this.loginErrorDescription = "The device login method must be called successfully prior to AssociateEmailToAdditionalPlayer";
                    return LoginState.ERROR;
                }

                // Any login type other than NONE, EMAIL or FACEBOOK is allowed to continue.
                if (this.loginType == LoginType.EMAIL
                    || this.loginType == LoginType.FACEBOOK)
                {
                    //Already logged in, need to logout
                    this.loginError = ErrorType.ALREADY_LOGGED_IN;
                    this.loginErrorDescription = "Already Logged in with: " + this.loginType + ", need to first Logout";
                    return LoginState.ALREADY_LOGGED_IN;
                }

                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Logged in with DEVICE as intended, resetting, then calling AssociateEmailToAdditionalPlayer...", LogLevel.LOG_LEVEL_DEBUG);

                // Stored in associate-specific fields, separate from the register fields, and read
                // by OnResetForAssociateEmailPlayer after the reset completes.
                this.associateEmailEmailAddress = email;
                this.associateEmailPassword = password;
                this.rawPassword = password;
                this.callersOnAssociateEmail = onEmailLoginComplete;

                // Association continues in OnResetForAssociateEmailPlayer.
                Reset(new OnResetDelegate(OnResetForAssociateEmailPlayer));

                return LoginState.LOGIN_IN_PROGRESS;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // As in RegisterEmail, only the error type changes; the description keeps its
                // earlier text.
                this.loginError = ErrorType.EXCEPTION;
                return LoginState.ERROR;
            }
        }

        void OnResetForAssociateEmailPlayer(bool success)
        {
            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Reset success, now associate email player in Email Flow", LogLevel.LOG_LEVEL_DEBUG);

                // The flow reports to OnAssociateEmail, not to the caller, so that a failure can
                // trigger a device re-login.
                this.loginEmailFlow.AssociateEmailToAdditionalPlayer(this.associateEmailEmailAddress, this.associateEmailPassword, new LoginEmailFlow.OnEmailLoginCompleteDelegate(OnAssociateEmail));
                _deviceId = getDeviceIdentifier();
            }
            else
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Reset failed, set error details and return developer AssociateEmail callback...", LogLevel.LOG_LEVEL_DEBUG);
                // SEND_ERROR is written only when Telbeto.Instance records no error yet.
                if (Telbeto.Instance.loginError == ErrorType.NO_ERROR)
                {
                    this.loginError = ErrorType.SEND_ERROR;
                    this.loginErrorDescription = "Connection reset failed prior to Email association";
                }

                // A failed reset ends the association attempt here with false.
                this.callersOnAssociateEmail(false);
            }
        }

        /// <summary>
        /// Mirrors OnRegisterEmail, but uses the associateEmail error fields and the association
        /// callback.
        /// </summary>
        void OnAssociateEmail(bool success)
        {
            if (success == true)
            {
                this.callersOnAssociateEmail(success);
            }
            else
            {

                TelbetoClient.Instance.LogMessage("Since association failed we need to re-login to device", LogLevel.LOG_LEVEL_DEBUG);

                //Association failed, save error values to return later
                this.associateEmailError = (ErrorType)Enum.Parse(typeof(ErrorType), this.loginError.ToString(), true);
                // The snapshot in associateEmailError and associateEmailErrorDescription is taken
                // before AuthenticateDevice can change loginError.
                this.associateEmailErrorDescription = this.loginErrorDescription;

                //Need to reauthenticate with Device, our initial Association of a new email failed after OPEN_CONNECTION and we are logged in as an Email user now
                AuthenticationState eResult = AuthenticateDevice(new AuthenticatePlayerFlow.OnAuthenticated(this.OnDeviceLoginForAssociateEmailFailure));
                // Any state other than EDGE_SERVER_LOGIN_IN_PROGRESS means the completion is
                // handled right here rather than in OnDeviceLoginForAssociateEmailFailure.
                if (eResult != AuthenticationState.EDGE_SERVER_LOGIN_IN_PROGRESS)
                {
                    //We called AuthenticateDevice after failing to associate...but AuthenticateDevice didn't return EDGE_SERVER_LOGIN_IN_PROGRESS as expected
                    TelbetoClient.Instance.LogMessage("AuthenticateDevice returned " + eResult + " after AssociateEmailToAnotherPlayer failed, this was not expected.. trigger developer's AssociateEmailToAnotherPlayer callback and OnDisconnected", LogLevel.LOG_LEVEL_WARN);

                    //Set the initial Association error details
                    this.loginError = (ErrorType)Enum.Parse(typeof(ErrorType), this.associateEmailError.ToString(), true);
                    // The caller sees the association error, not the error left by the device
                    // attempt.
                    this.loginErrorDescription = this.associateEmailErrorDescription;

                    this.callersOnAssociateEmail(false);
                    // The disconnect is reported after the caller's callback.
                    this.OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after AssociateEmailToAdditionalPlayer failed");
                }
            }
        }

        /// <summary>
        /// Completion handler for the device re-login after a failed association; both branches
        /// report false to the caller.
        /// </summary>
        void OnDeviceLoginForAssociateEmailFailure(bool success)
        {
            if (success == true)
            {
                //Device login successful, but our initial Association call failed, return developer Association callback with success == false
                this.callersOnAssociateEmail(false);
            }
            else
            {
                //User was logged in as email but Association failed and re-log of device failed
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] AuthenticateDevice failed after AssociateEmailToAdditionalPlayer failure, loginError: " + this.loginError + ", loginErrorDescription: " + this.loginErrorDescription, LogLevel.LOG_LEVEL_WARN);

                //From initial Association failure
                this.loginError = (ErrorType)Enum.Parse(typeof(ErrorType), this.associateEmailError.ToString(), true);
                // The log line above prints the device-auth error; only afterwards is the
                // association error put back for the caller.
                this.loginErrorDescription = this.associateEmailErrorDescription;

                this.callersOnAssociateEmail(false);
                // Both the association and the device re-login failed, so a client-initiated
                // disconnect follows the callback.
                this.OnDisconnectedByClient(DisconnectReason.ClientInitiated, "Failed to re-Login with device after AssociateEmailToAdditionalPlayer failed");
            }
        }


        //LogoutEmail
        //====================================================================================================
        private bool LogoutEmail(Telbeto.OnLogoutDelegate OnLogoutEmail)
        {
            // Returns true once the disconnect has been started, not when it finishes; the
            // caller's delegate fires later from OnDisconnectedForLogoutEmail.
            bool retVal;
            try
            {
                // The login type is set to NONE before anything else, so it stays NONE even if a
                // later step throws and false is returned.
                Telbeto.Instance.loginType = LoginType.NONE;

                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Logging out of Email.", LogLevel.LOG_LEVEL_INFO);

                // Kept in a field for OnDisconnectedForLogoutEmail, since DisconnectInternal
                // completes through a callback.
                onLogoutEmailInternal = OnLogoutEmail;

                //Clear the last login email address USED IF this device logged in as an Email user
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Resetting EncryptedLogin and EmailAddress in PlayerPrefs, then disconnecting", LogLevel.LOG_LEVEL_DEBUG);

                Telbeto.Instance.emailAddress = string.Empty;

                // The HasKey checks mean a missing "EmailHash" or "EmailAddress" entry is simply
                // skipped.
                if (PlayerPrefs.HasKey("EmailHash"))
                {
                    PlayerPrefs.DeleteKey("EmailHash");
                }

                if (PlayerPrefs.HasKey("EmailAddress"))
                {
                    PlayerPrefs.DeleteKey("EmailAddress");
                }

                // PlayerPrefs.Save writes the deletions to storage now instead of leaving them
                // until the application quits.
                PlayerPrefs.Save();

                DisconnectInternal(new OnDisconnectedDelegateInternal(OnDisconnectedForLogoutEmail));

                retVal = true;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // On an exception no disconnect is started, so the logout delegate is not called.
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Completion handler for the DisconnectInternal call in LogoutEmail.
        /// </summary>
        void OnDisconnectedForLogoutEmail()
        {
            TelbetoClient.Instance.LogMessage("[TelbetoImpl] OnDisconnectedForLogoutEmail hit, trigger OnLogoutEmail callback", LogLevel.LOG_LEVEL_DEBUG);

            // The stored delegate is invoked without a null check, so LogoutEmail must have been
            // given a non-null delegate.
            this.onLogoutEmailInternal();
        }



        //GetCurrentUTCTime
        //==================================================================================================
        public override GetCurrentUTCTimeMessage GetCurrentUTCTime(GetCurrentUTCTimeMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // When already connected, the request goes through TelbetoInternal and that message is
            // returned; none of the fields below are touched.
            if (TelbetoClient.Instance.IsConnected())
            {
                return TelbetoInternal.GetCurrentUTCTime(deleg, timeoutInSeconds);
            }

            TelbetoClient.Instance.LogMessage("[TelbetoImpl] We need to connect in order to GetCurrentUTCTime...", LogLevel.LOG_LEVEL_DEBUG);

            // When not connected, the returned message object is the same one that is sent or
            // given a failure response after connecting, so the caller can inspect it later.
            this.getCurrentUTCTimeMessage = new GetCurrentUTCTimeMessage();
            this.callersUTCTimeDelegate = deleg;
            // Only one pending request is held; a second call before the connect completes
            // overwrites the message, delegate and timeout.
            this.callersUTCTimeTimeout = timeoutInSeconds;

            ConnectForGetCurrentUTCTime(this.OnConnectedForGetCurrentUTCTime);

            return getCurrentUTCTimeMessage;
        }

        void OnConnectedForGetCurrentUTCTime(bool success)
        {
            // The client's handler for this connect is cleared before acting on the result.
            TelbetoClient.Instance.OnConnectedForGetCurrentUTCTime = null;

            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Connected - now we can GetCurrentUTCTime", LogLevel.LOG_LEVEL_DEBUG);
                // Picks the Send overload by what the caller supplied. Example: a delegate with a
                // null timeout skips the first two branches and calls Send(delegate); both null
                // calls Send().
                if (this.callersUTCTimeTimeout != null && this.callersUTCTimeDelegate != null)
                {
                    // .Value is read only after the timeout has been checked for null.
                    this.getCurrentUTCTimeMessage.Send(this.callersUTCTimeDelegate, this.callersUTCTimeTimeout.Value);
                }
                else if (this.callersUTCTimeTimeout != null)
                {
                    this.getCurrentUTCTimeMessage.Send(this.callersUTCTimeTimeout.Value);
                }
                else if (this.callersUTCTimeDelegate != null)
                {
                    this.getCurrentUTCTimeMessage.Send(this.callersUTCTimeDelegate);
                }
                else
                {
                    this.getCurrentUTCTimeMessage.Send();
                }
            }
            else
            {
                //Failed to connect, populate message with error details and (DISCARD) action and return to callersUTCTimeDelegate, if set
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Failed to connect to Edge for GetCurrentUTCTime", LogLevel.LOG_LEVEL_WARN);

                // A new response is built locally because nothing came from the server; it carries
                // the login error type and description with action DISCARD.
                this.getCurrentUTCTimeMessage.response = new GetCurrentUTCTimeResponse();
                this.getCurrentUTCTimeMessage.response.status = TelbetoResponseStatus.FAILURE;
                this.getCurrentUTCTimeMessage.response.errorType = Telbeto.Instance.loginError;
                this.getCurrentUTCTimeMessage.response.description = Telbeto.Instance.loginErrorDescription;
                this.getCurrentUTCTimeMessage.response.action = ErrorAction.DISCARD;

                // Without a delegate nobody is notified; the caller must read the response on the
                // message returned earlier.
                if (this.callersUTCTimeDelegate != null)
                {
                    this.callersUTCTimeDelegate(this.getCurrentUTCTimeMessage);
                }
            }
        }


        //ForgotEmailPassword
        //==========================================================================================================
        public override ForgotEmailPasswordMessage ForgotEmailPassword(string email, string gameId, ForgotEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Connected calls bypass the stored fields and go through TelbetoInternal.
            if (TelbetoClient.Instance.IsConnected())
            {
                return TelbetoInternal.ForgotEmailPassword(email, gameId, deleg, timeoutInSeconds);
            }

            TelbetoClient.Instance.LogMessage("[TelbetoImpl] We need to connect in order to call ForgotEmailPassword...", LogLevel.LOG_LEVEL_DEBUG);

            // The message is built before connecting and returned immediately; it is sent only
            // from OnConnectedForForgotEmailPassword.
            this.forgotEmailPasswordMessage = new ForgotEmailPasswordMessage(email, gameId);
            this.callersForgotEmailDelegate = deleg;
            this.callersForgotEmailTimeout = timeoutInSeconds;

            ConnectForForgotEmailPassword(this.OnConnectedForForgotEmailPassword);

            return forgotEmailPasswordMessage;
        }

        /// <summary>
        /// Overload that also passes languageCode to the message; it shares the same fields and
        /// connect callback as the overload above, so a call to either replaces any pending one.
        /// </summary>
        public override ForgotEmailPasswordMessage ForgotEmailPassword (string email, string gameId, string languageCode, ForgotEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds )
        {
            if( TelbetoClient.Instance.IsConnected() )
            {
                return TelbetoInternal.ForgotEmailPassword(email, gameId, languageCode, deleg, timeoutInSeconds);
            }

            TelbetoClient.Instance.LogMessage("[TelbetoImpl] We need to connect in order to call ForgotEmailPassword...", LogLevel.LOG_LEVEL_DEBUG);

            this.forgotEmailPasswordMessage = new ForgotEmailPasswordMessage(email, gameId, languageCode);
            this.callersForgotEmailDelegate = deleg;
            this.callersForgotEmailTimeout = timeoutInSeconds;

            ConnectForForgotEmailPassword(this.OnConnectedForForgotEmailPassword);

            return forgotEmailPasswordMessage;
        }

        void OnConnectedForForgotEmailPassword(bool success)
        {
            // The client's ForgotEmailPassword connect handler is cleared before acting on the
            // result.
            TelbetoClient.Instance.OnConnectedForForgotEmailPassword = null;

            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Connected - now we can call ForgotEmailPassword", LogLevel.LOG_LEVEL_DEBUG);

                // Same four-way choice of Send overload as the UTC time request: both, timeout
                // only, delegate only, or neither.
                if (this.callersForgotEmailTimeout != null && this.callersForgotEmailDelegate != null)
                {
                    this.forgotEmailPasswordMessage.Send(this.callersForgotEmailDelegate, this.callersForgotEmailTimeout.Value);
                }
                else if (this.callersForgotEmailTimeout != null)
                {
                    this.forgotEmailPasswordMessage.Send(this.callersForgotEmailTimeout.Value);
                }
                else if (this.callersForgotEmailDelegate != null)
                {
                    this.forgotEmailPasswordMessage.Send(this.callersForgotEmailDelegate);
                }
                else
                {
                    this.forgotEmailPasswordMessage.Send();
                }
            }
            else
            {
                //Failed to connect, populate message with error details and (DISCARD) action and return to callersForgotEmailDelegate, if set
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Failed to connect to Edge for ForgotEmailPassword", LogLevel.LOG_LEVEL_WARN);

                // On a failed connect, the pending message gets a FAILURE response with the
                // current login error and action DISCARD.
                this.forgotEmailPasswordMessage.response = new ForgotEmailPasswordResponse();
                this.forgotEmailPasswordMessage.response.status = TelbetoResponseStatus.FAILURE;
                this.forgotEmailPasswordMessage.response.errorType = Telbeto.Instance.loginError;
                this.forgotEmailPasswordMessage.response.description = Telbeto.Instance.loginErrorDescription;
                this.forgotEmailPasswordMessage.response.action = ErrorAction.DISCARD;

                // The delegate is called only if one was supplied; otherwise the result is only on
                // the message returned by ForgotEmailPassword.
                if (this.callersForgotEmailDelegate != null)
                {
                    this.callersForgotEmailDelegate(this.forgotEmailPasswordMessage);
                }
            }
        }


        //UpdateEmailPassword
        //==========================================================================================================
        public override UpdateEmailPasswordMessage UpdateEmailPassword(string email, string oldPassword, string newPassword, string gameId, UpdateEmailPasswordMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Connected calls go straight to TelbetoInternal with all four strings.
            if (TelbetoClient.Instance.IsConnected())
            {
                return TelbetoInternal.UpdateEmailPassword(email, oldPassword, newPassword, gameId, deleg, timeoutInSeconds);
            }

            TelbetoClient.Instance.LogMessage("[TelbetoImpl] We need to connect in order to call UpdateEmailPassword...", LogLevel.LOG_LEVEL_DEBUG);

            // Both passwords are held inside the pending message until the connect callback sends
            // it or gives it a failure response.
            this.updateEmailPasswordMessage = new UpdateEmailPasswordMessage(email, oldPassword, newPassword, gameId);
            this.callersUpdateEmailDelegate = deleg;
            this.callersUpdateEmailTimeout = timeoutInSeconds;

            // Sending happens only in OnConnectedForUpdateEmailPassword.
            ConnectForUpdateEmailPassword(this.OnConnectedForUpdateEmailPassword);

            return updateEmailPasswordMessage;
        }

        void OnConnectedForUpdateEmailPassword(bool success)
        {
            // This clears the UpdateEmailPassword handler.
            TelbetoClient.Instance.OnConnectedForUpdateEmailPassword = null;

            if (success)
            {
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Connected - now we can call UpdateEmailPassword", LogLevel.LOG_LEVEL_DEBUG);

                // The same four-way choice of Send overload applies, with .Value read only after
                // the null check.
                if (this.callersUpdateEmailTimeout != null && this.callersUpdateEmailDelegate != null)
                {
                    this.updateEmailPasswordMessage.Send(this.callersUpdateEmailDelegate, this.callersUpdateEmailTimeout.Value);
                }
                else if (this.callersUpdateEmailTimeout != null)
                {
                    this.updateEmailPasswordMessage.Send(this.callersUpdateEmailTimeout.Value);
                }
                else if (this.callersUpdateEmailDelegate != null)
                {
                    this.updateEmailPasswordMessage.Send(this.callersUpdateEmailDelegate);
                }
                else
                {
                    this.updateEmailPasswordMessage.Send();
                }
            }
            else
            {
                //Failed to connect, populate message with error details and (DISCARD) action and return to callersUpdateEmailDelegate, if set
                TelbetoClient.Instance.LogMessage("[TelbetoImpl] Failed to connect to Edge for UpdateEmailPassword", LogLevel.LOG_LEVEL_WARN);

                // The failure response copies the login error type and description and marks the
                // action DISCARD.
                this.updateEmailPasswordMessage.response = new UpdateEmailPasswordResponse();
                this.updateEmailPasswordMessage.response.status = TelbetoResponseStatus.FAILURE;
                this.updateEmailPasswordMessage.response.errorType = Telbeto.Instance.loginError;
                this.updateEmailPasswordMessage.response.description = Telbeto.Instance.loginErrorDescription;
                this.updateEmailPasswordMessage.response.action = ErrorAction.DISCARD;

                // A null delegate means the failure is only visible on the returned message.
                if (this.callersUpdateEmailDelegate != null)
                {
                    this.callersUpdateEmailDelegate(this.updateEmailPasswordMessage);
                }
            }
        }


        //GetCalendarEventSummaries
        //=========================================================================================================
        public override GetCalendarEventSummariesMessage GetCalendarEventSummaries(List<string> calendarNames, List<string> eventNames, long startTime, long endTime, int timezone, GetCalendarEventSummariesMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Unlike the email password requests, there is no connection check here; the message
            // is sent at once, and an exception in construction or Send is logged and null is
            // returned.
            try
            {
                GetCalendarEventSummariesMessage getCalendarEventSummariesMessage = new GetCalendarEventSummariesMessage(calendarNames, eventNames, startTime, endTime, timezone);

                // Example: a timeout with a null delegate selects Send(timeout); a delegate with a
                // null timeout selects Send(delegate).
                if (timeoutInSeconds != null && deleg != null)
                {
                    getCalendarEventSummariesMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    getCalendarEventSummariesMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    getCalendarEventSummariesMessage.Send(deleg);
                }
                else
                {
                    getCalendarEventSummariesMessage.Send();
                }

                return getCalendarEventSummariesMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // Callers must check for null, since an exception gives no message object.
                return null;
            }
        }


        //GetCalendarEventSummary
        //=========================================================================================================
        public override GetCalendarEventSummaryMessage GetCalendarEventSummary(string calendarName, string eventName, int timezone, GetCalendarEventSummaryMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Sent immediately with no connection check; calendarName, eventName and timezone are
            // passed to the message unchanged.
            try
            {
                GetCalendarEventSummaryMessage getCalendarEventSummaryMessage = new GetCalendarEventSummaryMessage(calendarName, eventName, timezone);

                if (timeoutInSeconds != null && deleg != null)
                {
                    getCalendarEventSummaryMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    getCalendarEventSummaryMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    getCalendarEventSummaryMessage.Send(deleg);
                }
                else
                {
                    getCalendarEventSummaryMessage.Send();
                }

                return getCalendarEventSummaryMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // A null return means an exception occurred and was logged.
                return null;
            }
        }

        //GetCatalog
        //==========================================================================================================
        public override GetCatalogMessage GetCatalog(string baseCatalogName, List<string> variantCatalogNames, List<CatalogSort> sorting, int pageIndex, int productsPerPage, GetCatalogMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // pageIndex and productsPerPage are passed through as given; nothing here checks their
            // range.
            try
            {
                GetCatalogMessage getCatalogMessage = new GetCatalogMessage(baseCatalogName, variantCatalogNames, sorting, pageIndex, productsPerPage);

                if (timeoutInSeconds != null && deleg != null)
                {
                    getCatalogMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    getCatalogMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    getCatalogMessage.Send(deleg);
                }
                else
                {
                    getCatalogMessage.Send();
                }

                return getCatalogMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // Null signals an exception during construction or sending.
                return null;
            }
        }


        //CustomGameServerMessage
        //==========================================================================================================
        public override CustomGameServerMessageMessage CustomGameServerMessage(object payload, string cgsId, CustomGameServerMessageMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // The payload object and cgsId go into the message unchanged, and the message is sent
            // immediately.
            try
            {
                CustomGameServerMessageMessage customGameServerMessage = new CustomGameServerMessageMessage(payload, cgsId);

                if (timeoutInSeconds != null && deleg != null)
                {
                    customGameServerMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    customGameServerMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    customGameServerMessage.Send(deleg);
                }
                else
                {
                    customGameServerMessage.Send();
                }

                return customGameServerMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // Null is returned only when an exception was logged.
                return null;
            }
        }

        /// <summary>
        /// Standard multicast delegate add: registering the same delegate twice makes it fire
        /// twice.
        /// </summary>
        public override void AddCustomGameServerCallback(OnCustomGameServerNotification deleg)
        {
            this.onCustomGameServer += deleg;
        }

        /// <summary>
        /// Removing a delegate that was never added leaves the list unchanged; removing one that
        /// was added twice removes a single copy.
        /// </summary>
        public override void RemoveCustomGameServerCallback(OnCustomGameServerNotification deleg)
        {
            this.onCustomGameServer -= deleg;
        }


        //GetJoinedRooms
        //=========================================================================================================
        public override GetJoinedRoomsMessage GetJoinedRooms(GetJoinedRoomsMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // The message takes no arguments and is sent immediately, with the overload chosen by
            // which of delegate and timeout are given.
            try
            {
                GetJoinedRoomsMessage getJoinedRoomsMessage = new GetJoinedRoomsMessage();

                if (timeoutInSeconds != null && deleg != null)
                {
                    getJoinedRoomsMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    getJoinedRoomsMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    getJoinedRoomsMessage.Send(deleg);
                }
                else
                {
                    getJoinedRoomsMessage.Send();
                }

                return getJoinedRoomsMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // Null means an exception was logged.
                return null;
            }
        }


        //GetPlayersInRoom
        //=========================================================================================================
        public override GetPlayersInRoomMessage GetPlayersInRoom(string roomName, GetPlayersInRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            try
            {
                // roomName goes into the message unchanged; nothing here checks it for null or
                // empty.
                GetPlayersInRoomMessage getPlayersInRoomMessage = new GetPlayersInRoomMessage(roomName);

                if (timeoutInSeconds != null && deleg != null)
                {
                    getPlayersInRoomMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    getPlayersInRoomMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    getPlayersInRoomMessage.Send(deleg);
                }
                else
                {
                    getPlayersInRoomMessage.Send();
                }

                return getPlayersInRoomMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                return null;
            }
        }


        //JoinRoom
        //=========================================================================================================
        public override JoinRoomMessage JoinRoom(string roomName, JoinRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Sent immediately with the given room name and no connection check.
            try
            {
                JoinRoomMessage joinRoomMessage = new JoinRoomMessage(roomName);

                if (timeoutInSeconds != null && deleg != null)
                {
                    joinRoomMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    joinRoomMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    joinRoomMessage.Send(deleg);
                }
                else
                {
                    joinRoomMessage.Send();
                }

                return joinRoomMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                return null;
            }
        }


        //LeaveRoom
        //=========================================================================================================
        public override LeaveRoomMessage LeaveRoom(string roomName, LeaveRoomMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // Sent immediately; any exception is logged and the method returns null.
            try
            {
                LeaveRoomMessage leaveRoomMessage = new LeaveRoomMessage(roomName);

                if (timeoutInSeconds != null && deleg != null)
                {
                    leaveRoomMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    leaveRoomMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    leaveRoomMessage.Send(deleg);
                }
                else
                {
                    leaveRoomMessage.Send();
                }

                return leaveRoomMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                return null;
            }
        }


        //ReceivePrivateMessage
        //=========================================================================================================
        public override void AddReceivePrivateMessageCallback(OnReceivePrivateMessageNotification deleg)
        {
            // Multicast add; the same delegate added twice is invoked twice per notification.
            this.onReceivePrivateMessage += deleg;
        }

        public override void RemoveReceivePrivateMessageCallback(OnReceivePrivateMessageNotification deleg)
        {
            // Multicast remove; removes one copy and does nothing if the delegate is absent.
            this.onReceivePrivateMessage -= deleg;
        }


        //ReceiveRoomMessage
        //=========================================================================================================
        public override void AddReceiveRoomMessageCallback(OnReceiveRoomMessageNotification deleg)
        {
            // Adds to the room message delegate list, with the same duplicate behavior as the
            // private message list.
            this.onReceiveRoomMessage += deleg;
        }

        public override void RemoveReceiveRoomMessageCallback(OnReceiveRoomMessageNotification deleg)
        {
            // Removes one copy of the delegate from the room message list, if it is present.
            this.onReceiveRoomMessage -= deleg;
        }


        //SendPrivateMessage
        //===========================================================================================================
        public override SendPrivateMessageMessage SendPrivateMessage(string to, string message, SendPrivateMessageMessage.OnResponse deleg, float? timeoutInSeconds)
        {
            // The recipient and text go into the message unchanged, and it is sent immediately
            // using the same choice of Send overload as the other requests.
            try
            {
                SendPrivateMessageMessage sendPrivateMessageMessage = new SendPrivateMessageMessage(to, message);

                if (timeoutInSeconds != null && deleg != null)
                {
                    sendPrivateMessageMessage.Send(deleg, timeoutInSeconds.Value);
                }
                else if (timeoutInSeconds != null)
                {
                    sendPrivateMessageMessage.Send(timeoutInSeconds.Value);
                }
                else if (deleg != null)
                {
                    sendPrivateMessageMessage.Send(deleg);
                }
                else
                {
                    sendPrivateMessageMessage.Send();
                }

                return sendPrivateMessageMessage;
            }
            catch (Exception e)
            {
                TelbetoClient.Instance.ExceptionDetailsToErrorLog(e, Environment.StackTrace);
                // A null return tells the caller an exception was logged and no message exists.
                return null;
            }
        }
    }
}
