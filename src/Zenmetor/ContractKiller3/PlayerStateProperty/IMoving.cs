namespace Zenmetor.ContractKiller3.PlayerStateProperty
{
	/// <summary>
	/// Marks a player state in which the player is on the way between nodes.
	/// </summary>
	public interface IMoving
	{
	}
}
