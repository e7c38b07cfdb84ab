/*
 * Holds the login request for an existing email player. It carries loginId, email and password,
 * plus game id, platform, store, and the protocol and client SDK versions copied from Config. Both
 * constructors encode the password with Common.EncodeMD5 before storing it, and they differ only
 * in whether passthrough is null or supplied by the caller. ToString lists every field on its own
 * line.
 */
namespace zenmetor.Telbeto
{
    public class AuthenticateEmailPlayerRequest : AbstractTelbetoMessage 
    {
        // constructors
        public AuthenticateEmailPlayerRequest(string loginId, string email, string password, string gameId, PlatformType platform, string store)

        {
            this.loginId = loginId;
            this.email = email;
            // The password is encoded at construction, so the property never holds the caller's
            // raw input unless it is reassigned later.
            this.password = Common.EncodeMD5(password);
			this.gameId = gameId;
			this.platform = platform;
			this.store = store;
			this.protocolVersion = Config.protocolVersion;
			this.clientSdkVersion = Config.clientSdkVersion;
			this.passthrough = null;
        }
        public AuthenticateEmailPlayerRequest(string loginId, string email, string password, string gameId, PlatformType platform, string store, string passthrough)

        {
            this.loginId = loginId;
            this.email = email;
            this.password = Common.EncodeMD5(password);
			this.gameId = gameId;
			this.platform = platform;
			this.store = store;
			this.protocolVersion = Config.protocolVersion;
			this.clientSdkVersion = Config.clientSdkVersion;
			this.passthrough = passthrough;
        }


        // properties
        public string loginId { get; set; }
		public string email { get; set; }
        public string password { get; set; }
		
		// session level properties
        public string gameId { get; set; }
        public PlatformType platform { get; set; }
        public string store { get; set; }
        /// <summary>
        /// protocolVersion is an int and clientSdkVersion is a string, and both are taken from
        /// Config rather than from the caller.
        /// </summary>
        public int protocolVersion { get; set; }
        public string clientSdkVersion { get; set; }
		

        // methods
        public override string ToString()
        {
            // passthrough comes last and prints as empty text when it is null.
            return "AuthenticateEmailPlayerRequest: \n" +
                   "  loginId: " + loginId + "\n" +
                   "  email: " + email + "\n" +
                   "  password: " + password + "\n" +
                   "  gameId: " + gameId + "\n" +
                   "  platform: " + platform + "\n" +
                   "  store: " + store + "\n" +
                   "  protocolVersion: " + protocolVersion + "\n" +
                   "  clientSdkVersion: " + clientSdkVersion + "\n" +
                   "  passthrough: " + passthrough;
        }

    }
}
