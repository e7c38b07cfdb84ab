/*
 * Choice of external more-games service; there are two members.
 */
namespace Zenmetor.ContractKiller3
{
	public enum MoreGamesService
	{
		AdColony,
		PlayHaven
	}
}
