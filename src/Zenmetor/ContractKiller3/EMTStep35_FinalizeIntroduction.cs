/*
 * Has no work of its own beyond storing IntroductionShown in the play state when it finishes.
 */
namespace Zenmetor.ContractKiller3
{
	public class EMTStep35_FinalizeIntroduction : EliteModeTutorialStep
	{
		public EMTStep35_FinalizeIntroduction(Model.EliteModeTutorialState requiredState) : base(requiredState)
		{
		}
		
		
		protected override void OnFinish()
		{
			base.OnFinish();
			Env.play.SetEliteModeTutorialState(Model.EliteModeTutorialState.IntroductionShown);
		}
	}
}
