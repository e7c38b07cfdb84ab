/*
 * Pairs a player id with a long time to live in seconds and serves as an element of
 * SetMatchmakingPlayersInactiveRequest. The parameterless constructor leaves the TTL at 0.
 * ToString ends with its own newline, so the request's added newline leaves a blank line between
 * entries.
 */
namespace zenmetor.Telbeto
{
    public class PlayerAndTTL
    {
        // constructors
        public PlayerAndTTL(string playerId, long timeToLiveInSeconds)

        {
            this.playerId = playerId;
            this.timeToLiveInSeconds = timeToLiveInSeconds;
        }
		public PlayerAndTTL()
		{
		}


        // properties
        public string playerId { get; set; }
        public long timeToLiveInSeconds { get; set; }
		
        // methods
        public override string ToString()
        {
            return "    playerId: " + playerId + "\n" +
				   "    timeToLiveInSeconds: " + timeToLiveInSeconds + "\n";
        }
    }

}
