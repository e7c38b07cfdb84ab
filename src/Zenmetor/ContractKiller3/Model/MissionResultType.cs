/*
 * Mission outcomes: Any is -2 and Win is -1, while the losses run from 0 to 3, so
 * default(MissionResultType) is LoseAny, not Any.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum MissionResultType
{
	Any = -2,
	Win = -1,
	LoseAny,
	LoseForfeit,
	LoseTime,
	LoseDeath
}
}
