/*
 * Pairs a player id with a MatchmakingErrorType and serves as the element returned by the active
 * and inactive matchmaking replies. Unlike the score types, ToString ends with a newline, so the
 * space those replies add lands at the start of the next entry's line.
 */
namespace zenmetor.Telbeto
{
    public class PlayerAndStatus
    {
        // constructors
        public PlayerAndStatus(string playerId, MatchmakingErrorType errorStatus)

        {
            this.playerId = playerId;
            this.errorStatus = errorStatus;
        }
		public PlayerAndStatus()
		{
		}


        // properties
        public string playerId { get; set; }
        public MatchmakingErrorType errorStatus { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    playerId: " + playerId + "\n" +
				   "    errorStatus: " + errorStatus + "\n";
        }
    }

}
