/*
 * Completes as soon as the game rules report the first real mission completed. On finish, it
 * stores the FirstRealMissionCompleted tutorial state and reports the matching analytics step.
 */
namespace Zenmetor.ContractKiller3
{
	public class EMTStep110_FirstRealMissionCompleted : EliteModeTutorialStep
	{
		public EMTStep110_FirstRealMissionCompleted(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}


		protected override void OnFinish()
		{
			base.OnFinish();
			// The stored state is written only in OnFinish, after completion has been seen.
			Env.play.SetEliteModeTutorialState(Model.EliteModeTutorialState.FirstRealMissionCompleted);
			Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT8_EVO_M1_COMPL);
		}


		protected override bool IsComplete()
		{
			return Env.play.rules.IsMissionCompleted((string)_consts.firstRealMission.id);
		}
	}
}
