namespace Zenmetor.Facebook
{
    /// <summary>
    /// An error of the social SDK or of the game's handling of it; null stands for success.
    /// </summary>
    public class SDKError
    {
        public enum Kind
        {
            Network,
            Auth,
            Unknown
        }

        public Kind kind { get; private set; }

        public string message { get; private set; }

        /// <summary>
        /// Auth errors mean the session is gone and only a new login helps.
        /// </summary>
        public bool isReloginRequired { get { return kind == Kind.Auth; } }

        private SDKError(Kind kind, string message)
        {
            this.kind = kind;
            this.message = message;
        }

        public static SDKError CreateNetworkError(string message = null)
        {
            return new SDKError(Kind.Network, message);
        }

        public static SDKError CreateAuthError(string message)
        {
            return new SDKError(Kind.Auth, message);
        }

        public static SDKError CreateUnknownError(string message)
        {
            return new SDKError(Kind.Unknown, message);
        }

        /// <summary>
        /// An SDK answer with an error text is an auth error when it says the session or its token
        /// is gone, else a network error.
        /// </summary>
        public static SDKError FromResult(FBResult result)
        {
            if (result == null)
            {
                return CreateNetworkError();
            }
            if (string.IsNullOrEmpty(result.Error))
            {
                return null;
            }
            string text = result.Error.ToLowerInvariant();
            return text.Contains("session") || text.Contains("token") || text.Contains("logged")
                ? CreateAuthError(result.Error)
                : CreateNetworkError(result.Error);
        }

        public override string ToString()
        {
            return string.Format("{0} error: {1}", kind, message);
        }
    }
}
