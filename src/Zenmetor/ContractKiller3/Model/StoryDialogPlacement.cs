/*
 * When a story dialog is placed; a zero-initialised value means MissionStart.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum StoryDialogPlacement
{
	MissionStart,
	AfterMission
}
}
