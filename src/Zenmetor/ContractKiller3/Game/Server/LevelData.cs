namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Level data class.
	/// </summary>
    public class LevelData
    {
		/// <summary>
		/// The level.
		/// </summary>
		public int level;
		/// <summary>
		/// The level percent.
		/// </summary>
		public int levelPercent;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Zenmetor.ContractKiller3.Game.Server.LevelData"/> class.
		/// </summary>
		/// <param name="level">Level.</param>
		/// <param name="levelPercent">Level percent.</param>
		public LevelData( int level, int levelPercent ){
			// Values are stored as given; no range is checked.
			this.level = level;
			this.levelPercent = levelPercent;
		}
    }
}
