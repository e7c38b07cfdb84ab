/*
 * Logs in through the service's adapter, passing the permissions as one comma-joined string. When
 * the callback arrives, its result becomes an SDKError and a Credentials value, and the action
 * finishes with that error. A result that carries no error but leaves the adapter logged out is
 * treated as an auth error.
 */
using System.Collections.Generic;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// Logs in through the SDK asking for the given permissions.
    /// </summary>
    public class LoginViaSDKAction : BaseFacebookAction
    {
        private readonly IEnumerable<string> _permissions;

        public Credentials credentials { get; private set; }

        public LoginViaSDKAction(FacebookService service, IEnumerable<string> permissions) : base(service)
        {
            _permissions = permissions;
        }

        protected override void Run()
        {
            IFacebookAdapter fb = service.fbAdapter;
            // The permissions {"email", "public_profile"} are sent as "email,public_profile"; an
            // empty sequence gives an empty string.
            fb.Login(string.Join(",", _permissions), result =>
            {
                SDKError err = SDKError.FromResult(result);
                // The adapter can report no error while the user did not log in, so IsLoggedIn is
                // checked as well.
                if (err == null && !fb.IsLoggedIn)
                {
                    err = SDKError.CreateAuthError("Login cancelled");
                }
                // The credentials are set before Finish, so anything Finish triggers already sees
                // them. On any error they are an empty Credentials, never the adapter's values.
                credentials = err == null ? new Credentials(fb.UserId, fb.AccessToken) : new Credentials();
                Finish(err);
            });
        }
    }
}
