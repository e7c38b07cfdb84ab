using LitJson;

namespace Zenmetor.Facebook
{
    /// <summary>
    /// Fetches the user's profile with the service's user fields and granted permissions. Without an
    /// SDK session it fails with an auth error, which asks for a new login.
    /// </summary>
    public class GetUserInfoAction : BaseFacebookAction
    {
        public Credentials credentials { get; private set; }

        public GetUserInfoAction(FacebookService service) : base(service) { }

        protected override void Run()
        {
            IFacebookAdapter fb = service.fbAdapter;
            if (!fb.IsLoggedIn)
            {
                Finish(SDKError.CreateAuthError("Not logged in"));
                return;
            }

            string fields = string.Join(",", service.userFields);
            string query = "/me?fields=" + (fields.Length > 0 ? fields + "," : "") + "permissions";
            fb.API(query, global::Facebook.HttpMethod.GET, result =>
            {
                SDKError err = SDKError.FromResult(result);
                if (err == null)
                {
                    credentials = new Credentials(fb.AccessToken, JsonMapper.ToObject(result.Text));
                }
                Finish(err);
            });
        }
    }
}
