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
		None
	}
}
