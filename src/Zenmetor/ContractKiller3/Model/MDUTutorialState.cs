/*
 * Steps of the MDU tutorial in declared order, plus Completed and Skip; an unset value reads as
 * NotStarted.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum MDUTutorialState
{
	NotStarted,
	RobotEquipped,
	GaveRoboToken,
	MysteryBoxSpun,
	Completed,
	Skip
}
}
