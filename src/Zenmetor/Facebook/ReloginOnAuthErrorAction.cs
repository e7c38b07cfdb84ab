using System;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// Checks the session by fetching the user's info; when that fails with an error that asks for a
    /// new login, logs in with the read permissions and fetches again. Then runs the given action,
    /// if any, and hands the first error on to onComplete.
    /// </summary>
    public class ReloginOnAuthErrorAction : ActionSequence
    {
        private readonly GetUserInfoAction _check;
        private readonly LoginViaSDKAction _login;
        private readonly GetUserInfoAction _recheck;
        private readonly BaseFacebookAction _action;
        private readonly Action<SDKError> _onComplete;

        public ReloginOnAuthErrorAction(FacebookService service, BaseFacebookAction action, Action<SDKError> onComplete)
        {
            _check = new GetUserInfoAction(service);
            _login = new LoginViaSDKAction(service, service.readPermissions);
            _recheck = new GetUserInfoAction(service);
            _action = action;
            _onComplete = onComplete;

            _login.skipIf = () => _check.success || !_check.error.isReloginRequired;
            _recheck.skipIf = () => !_login.success;
            Add(_check);
            Add(_login);
            Add(_recheck);
            if (_action != null)
            {
                _action.skipIf = () => !_check.success && !_recheck.success;
                Add(_action);
            }
        }

        protected override void Finish()
        {
            base.Finish();
            if (_onComplete != null)
            {
                _onComplete(FirstError());
            }
        }

        private SDKError FirstError()
        {
            if (!_check.success && !_login.finished)
            {
                return _check.error;
            }
            if (_login.finished && !_login.success)
            {
                return _login.error;
            }
            if (_recheck.finished && !_recheck.success)
            {
                return _recheck.error;
            }
            return _action != null ? _action.error : null;
        }
    }
}
