namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Status of a clan-war map cell.
	/// </summary>
	public enum CellStatus
	{
		Idle,
		Available,
		Fight,
		Win,
		Lose,
		None,

		// The names the fight replay gives the same states: a cell taken, a cell the enemy
		// held against the attack, and a cell with a defender still to fight.
		GoodCell = Win,
		EnemyWinCell = Lose,
		EnemyCell = Fight
	}
}
