/*
 * Reuses the shared landing screen step, passing the Interim tutorial data step to its base.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStep_LandingScreen : TutorialStep_LandingScreen
	{
		public DroneTutorialStep_LandingScreen() : base(TutorialData.Step.Interim) {}
	}
}
