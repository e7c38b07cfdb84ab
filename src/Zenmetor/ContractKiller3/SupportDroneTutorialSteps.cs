using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The support drone tutorial's steps, run in queue order.
	/// </summary>
	public class SupportDroneTutorialSteps : TutorialStepsAbstract
	{
		public SupportDroneTutorialSteps(ITutorialHUDProvider hudProvider) : base(hudProvider)
		{
			_steps = new Queue<TutorialStepBase>(new TutorialStep[]
			{
				new SupportDroneTutorialStep_LandingScreen(),
				new SupportDroneTutorialStep_WaitForDroneWeaponScreen(),
				new SupportDroneTutorialStep_Final()
			});
		}
	}
}
