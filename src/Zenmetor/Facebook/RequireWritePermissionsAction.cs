using System;
using System.Linq;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// Logs in again asking for the write permissions unless the credentials already hold them all,
    /// then runs the given action and hands the first error on to onComplete.
    /// </summary>
    public class RequireWritePermissionsAction : ActionSequence
    {
        private readonly LoginViaSDKAction _login;
        private readonly BaseFacebookAction _action;
        private readonly Action<SDKError> _onComplete;

        public RequireWritePermissionsAction(FacebookService service, BaseFacebookAction action, Action<SDKError> onComplete)
        {
            _login = new LoginViaSDKAction(service, service.writePermissions);
            _action = action;
            _onComplete = onComplete;

            _login.skipIf = () => service.credentials.permissions != null &&
                service.writePermissions.All(service.credentials.permissions.Contains);
            Add(_login);
            if (_action != null)
            {
                _action.skipIf = () => _login.finished && !_login.success;
                Add(_action);
            }
        }

        protected override void Finish()
        {
            base.Finish();
            if (_onComplete != null)
            {
                _onComplete(_login.finished && !_login.success ? _login.error : _action != null ? _action.error : null);
            }
        }
    }
}
