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
				// The store of the drone's weapons is reached as in the drone tutorial: the base,
				// then the Drones plate, then a weapon slot of the drone.
				new DroneTutorialStep_WaitForBaseCategoryScreen(),
				new DroneTutorialStep_WaitForDronesScreen(),
				new SupportDroneTutorialStep_WaitForDroneWeaponScreen(),
				new SupportDroneTutorialStep_Final()
			});
		}
	}
}
