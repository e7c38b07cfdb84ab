/*
 * Brag categories Pvp, Gun and LevelUp; Pvp is 0 and the default.
 */
namespace Zenmetor.ZenmetorAnalytic.Facebook;

public enum BragType
{
	Pvp,
	Gun,
	LevelUp
}
