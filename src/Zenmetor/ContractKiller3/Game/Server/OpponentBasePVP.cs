using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// PvP base data; robots maps robot id to robot level.
	/// </summary>
	public class OpponentBasePVP : OpponentBase
	{
		public int ai_level;					// level of artificial intelligence of the base
		public int sentry_gun_level;			// level of sentry gun of the base
		public float player_health;
		public long power;
		public float tier;
		public Dictionary<string, int> robots;  // Dictionary keyed by robot id.  Value is level of robot
		
	}
}
