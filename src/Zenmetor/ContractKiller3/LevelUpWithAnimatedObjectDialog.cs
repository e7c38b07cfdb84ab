/*
 * A level-up dialog subtype with no members of its own.
 */
namespace Zenmetor.ContractKiller3
{
	public class LevelUpWithAnimatedObjectDialog : LevelUpDialog
	{
	}
}
