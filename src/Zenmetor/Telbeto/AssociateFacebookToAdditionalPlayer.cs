/*
 * Builds the request that ties a Facebook login to an additional player, and models the reply. The
 * seven-argument constructor stores the access token, client id and client secret as given. Both
 * constructors copy the protocol and client SDK versions from Config. The reply holds the same
 * fields as the email association reply: zenmetorId, session, PlayerInfo, loginId and an expiry
 * time.
 */
using System;

namespace zenmetor.Telbeto
{
    public class AssociateFacebookToAdditionalPlayerRequest : AbstractTelbetoMessage 
    {
        // constructors
        public AssociateFacebookToAdditionalPlayerRequest(string loginId, string accessToken, string clientId, string clientSecret, string gameId, PlatformType platform, string store)

        {
            this.loginId = loginId;
            // The token and client credentials are stored unchanged, unlike the email requests,
            // which pass their password through Common.EncodeMD5 first.
            this.accessToken = accessToken;
            this.clientId = clientId;
            this.clientSecret = clientSecret;
			this.gameId = gameId;
			this.platform = platform;
			this.store = store;
			// As in the other login requests, the version values are read from Config at
			// construction, not taken from the caller.
			this.protocolVersion = Config.protocolVersion;
			this.clientSdkVersion = Config.clientSdkVersion;
			this.passthrough = null;
        }
        /// <summary>
        /// This overload assigns only loginId, gameId, platform, store, the Config versions and
        /// passthrough. accessToken, clientId and clientSecret keep their default null unless they
        /// are set through their properties.
        /// </summary>
        public AssociateFacebookToAdditionalPlayerRequest(string loginId, string email, string password, string gameId, PlatformType platform, string store, string passthrough)

        {
            this.loginId = loginId;
			this.gameId = gameId;
			this.platform = platform;
			this.store = store;
			this.protocolVersion = Config.protocolVersion;
			this.clientSdkVersion = Config.clientSdkVersion;
			this.passthrough = passthrough;
        }


        // properties
        public string loginId { get; set; }
		public string accessToken { get; set; }
		public string clientId { get; set; }
		public string clientSecret { get; set; }
        public PlatformType platform { get; set; }
        public string store { get; set; }
		
		// session level properties
        public string gameId { get; set; }
        public int protocolVersion { get; set; }
        public string clientSdkVersion { get; set; }
		

        // methods
        public override string ToString()
        {
            // Null fields print as empty text after their labels, for example the token after the
            // passthrough overload.
            return "AssociateFacebookToAdditionalPlayerRequest: \n" +
                   "  loginId: " + loginId + "\n" +
                   "  accessToken: " + accessToken + "\n" +
                   "  clientId: " + clientId + "\n" +
                   "  clientSecret: " + clientSecret + "\n" +
                   "  gameId: " + gameId + "\n" +
                   "  platform: " + platform + "\n" +
                   "  store: " + store + "\n" +
                   "  protocolVersion: " + protocolVersion + "\n" +
                   "  clientSdkVersion: " + clientSdkVersion + "\n" +
                   "  passthrough: " + passthrough;
        }

    }

    public class AssociateFacebookToAdditionalPlayerResponse : AbstractTelbetoResponseMessage
    {
        // constructors
        public AssociateFacebookToAdditionalPlayerResponse()
        {
        }


        // properties
        public string zenmetorId { get; set; }
        public string session { get; set; }
        public PlayerInfo playerInfo { get; set; }
        public string loginId { get; set; }
        public DateTime expireTime { get; set; }


        // methods
        public override string ToString()
        {
            // The layout matches the email association reply: playerInfo on its own lines, ending
            // with the base class status text.
            return "AssociateFacebookToAdditionalPlayerResponse: \n" +
                   "  zenmetorId: " + zenmetorId + "\n" +
                   "  session: " + session + "\n" +
                   "  playerInfo: \n" + playerInfo + "\n" +
                   "  loginId: " + loginId + "\n" +
                   "  expireTime: " + expireTime + "\n" +
                   "  " + StatusToString();
        }

    }

}
