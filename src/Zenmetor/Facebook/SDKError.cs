namespace Zenmetor.Facebook
{
    /// <summary>
    /// The error a Facebook operation ended with. A network or unknown error leaves the login as it
    /// is; only an expired session asks for a new login.
    /// </summary>
    public class SDKError
    {
        private SDKError(string message, bool isReloginRequired)
        {
            this.message = message;
            this.isReloginRequired = isReloginRequired;
        }

        public string message { get; private set; }

        public bool isReloginRequired { get; private set; }

        public static SDKError CreateNetworkError(string message = "Network error")
        {
            return new SDKError(message, false);
        }

        public static SDKError CreateUnknownError(string message)
        {
            return new SDKError(message, false);
        }

        public override string ToString()
        {
            return message;
        }
    }
}
