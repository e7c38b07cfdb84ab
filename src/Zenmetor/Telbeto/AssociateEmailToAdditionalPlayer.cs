/*
 * Builds the request that ties an email login to an additional player, and models the reply. The
 * two constructors fill the same fields. The request passes the password through Common.EncodeMD5
 * and stamps the protocol and client SDK versions from Config, so callers supply only the login
 * details, game id, platform and store. The reply carries the zenmetorId, session, PlayerInfo,
 * loginId and an expiry time. Its ToString ends with the base class status text.
 */
using System;

namespace zenmetor.Telbeto
{
    public class AssociateEmailToAdditionalPlayerRequest : AbstractTelbetoMessage 
    {
        // constructors
        public AssociateEmailToAdditionalPlayerRequest(string loginId, string email, string password, string gameId, PlatformType platform, string store)

        {
            this.loginId = loginId;
            this.email = email;
            // The property holds what Common.EncodeMD5 returns, not the caller's input. Assigning
            // password directly afterward skips this step.
            this.password = Common.EncodeMD5(password);
			this.gameId = gameId;
			this.platform = platform;
			this.store = store;
			// The version values are copied from Config when the request is built, so later
			// changes to Config do not alter a request that already exists.
			this.protocolVersion = Config.protocolVersion;
			this.clientSdkVersion = Config.clientSdkVersion;
			this.passthrough = null;
        }
        /// <summary>
        /// This overload matches the first one, except that passthrough comes from the caller
        /// instead of being left null.
        /// </summary>
        public AssociateEmailToAdditionalPlayerRequest(string loginId, string email, string password, string gameId, PlatformType platform, string store, string passthrough)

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
        public PlatformType platform { get; set; }
        public string store { get; set; }
		
		// session level properties
        public string gameId { get; set; }
        public int protocolVersion { get; set; }
        public string clientSdkVersion { get; set; }
		

        // methods
        public override string ToString()
        {
            return "AssociateEmailToAdditionalPlayerRequest: \n" +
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

    public class AssociateEmailToAdditionalPlayerResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public AssociateEmailToAdditionalPlayerResponse()
        {
        }


        // properties
        public string zenmetorId { get; set; }
        public string session { get; set; }
        public PlayerInfo playerInfo { get; set; }
        public string loginId { get; set; }
        /// <summary>
        /// expireTime is a DateTime, and ToString prints it with the default format of the current
        /// culture.
        /// </summary>
        public DateTime expireTime { get; set; }


        // methods
        public override string ToString()
        {
            // playerInfo starts on its own line after its label, and the StatusToString text from
            // the base class closes the output.
            return "AssociateEmailToAdditionalPlayerResponse: \n" +
                   "  zenmetorId: " + zenmetorId + "\n" +
                   "  session: " + session + "\n" +
                   "  playerInfo: \n" + playerInfo + "\n" +
                   "  loginId: " + loginId + "\n" +
                   "  expireTime: " + expireTime + "\n" +
                   "  " + StatusToString();
        }

    }

}
