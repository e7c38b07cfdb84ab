/*
 * Gives the player's level and clan level.
 */
namespace Zenmetor.ContractKiller3
{
	public interface IUserLevelProvider
	{
		int GetUserLevel();
		
		int GetUserClanLevel();
	}
}
