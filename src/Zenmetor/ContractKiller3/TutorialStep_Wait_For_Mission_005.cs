/*
 * A wait-for-mission step of type Wait_For_Mission_005, whose mission id is resolved from the
 * reference key tutorial_mission_005.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStep_Wait_For_Mission_005 : TutorialStep_Wait_For_Mission
	{
		public TutorialStep_Wait_For_Mission_005() : base(TutorialData.Step.Wait_For_Mission_005, "tutorial_mission_005")
		{
		}
	}
}
