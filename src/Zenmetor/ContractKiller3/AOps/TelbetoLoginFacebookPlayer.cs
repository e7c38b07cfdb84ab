using System;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.AOps;
using zenmetor.Telbeto;
using StubOperation = Zenmetor.AOps.StubOperation;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Logs into the Telbeto backend with Facebook, finishing with the login result or an exception.
    /// </summary>
    public class TelbetoLoginFacebookPlayer : OperationBase.FuncBase<ITelbetoAuthOperationResult>
    {
        /// <summary>
        /// The login starts in the constructor; any state other than STARTED fails the operation
        /// immediately.
        /// </summary>
        private TelbetoLoginFacebookPlayer()
        {
            var result = Telbeto.Instance.LoginFacebookPlayer(this.OnLoginFinished);
        
            //handle already logged in will never be called in flow coz it checks it in ctor, otherwise flow already has been
            if(result != LoginState.STARTED)
            {
                FinishWithException(new InvalidOperationException("Can't login player. Looks like you are already logged in. Try logout first"));
            }
        }
        
        /// <summary>
        /// Requires a full Facebook login, logs out of Telbeto if it is not NONE, logs in, then
        /// checks the result is non-null, error-free, successful and of Facebook type.
        /// </summary>
        public static IFunc<ITelbetoAuthOperationResult> Create(Zenmetor.Facebook.IFacebookService fb)
        {
            return
                Chaining
                    .Chain(
                        StubOperation.AssertOperation.Check(fb.isFullyLoggedIn, "fb not fully logged in"),
                        _ =>
                            StubOperation.AssertOperation.CheckEqualAndFix(
                                LoginType.NONE,
                                Telbeto.Instance.loginType,
                                () => new TelbetoLogout()))
                    .ChainWithResult(
                        _ => 
                            new TelbetoLoginFacebookPlayer())
                    .ChainWithResult(
                        (reg) =>
                            Transformation.ToFunc(
                                Chaining
                                    .Chain(
                                        StubOperation.AssertOperation.Check(reg.result != null, "registration result empty"),
                                        _ => StubOperation.AssertOperation.CheckEqual(ErrorType.NO_ERROR, reg.result.loginError))
                                    .Chain(
                                        _ => StubOperation.AssertOperation.Check(reg.result.success, "reg result wasn't successful"))
                                    .Chain(
                                        _ => StubOperation.AssertOperation.CheckEqual(LoginType.FACEBOOK, reg.result.loginType)),
                                result => reg.result as ITelbetoAuthOperationResult));
        }

        #region OperationBase.FuncBase implementation

        /// <summary>
        /// Cancelling finishes with a null result rather than an error.
        /// </summary>
        protected override void CancelImplementation()
        {
            this.FinishWithResult(null);
        }

        #region callbacks

        private void OnLoginFinished(bool success)
        {
            // Guards against the callback arriving after cancel or an early failure.
            if (!isFinished)
            {
                this.FinishWithResult(new TelbetoAuthOperationResult(success));
            }
        }

        #endregion

        #endregion
    }
}
