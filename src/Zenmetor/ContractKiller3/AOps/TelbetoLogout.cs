/*
 * Ends the Telbeto session. When no login is active, the operation finishes at once with a success
 * result. When Logout refuses to start, it fails with an exception. Otherwise it finishes with
 * success from the logout callback.
 */
using System;
using Zenmetor.AOps;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.AOps
{
    /// <summary>
    /// Logs out of Telbeto, succeeding immediately when no login is active.
    /// </summary>
    public class TelbetoLogout : OperationBase.FuncBase<ITelbetoAuthOperationResult>
    {
        public TelbetoLogout()
        {
            if(Telbeto.Instance.loginType == LoginType.NONE)
            {
                this.FinishWithResult(new TelbetoAuthOperationResult(true));
                return;
            }
                
            if (!Telbeto.Instance.Logout(this.OnLogout))
            {
                FinishWithException(new Exception("Failed to logout from telbeto"));
            }
        }

        #region OperationBase.FuncBase implementation       

        protected override void CancelImplementation()
        {
            this.FinishWithResult(null);
        }
        #region callbacks
        private void OnLogout()
        {
            // This check stops a callback that arrives after cancellation from finishing the
            // operation a second time.
            if (!isFinished)
            {
                this.FinishWithResult(new TelbetoAuthOperationResult(true));
            }
        }

        #endregion
        #endregion
    }
}
