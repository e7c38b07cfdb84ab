/*
 * A landing-screen tutorial step constructed with the Interim step type, which
 * TutorialSteps.StartStep and TutorialStepsList.NextChapter treat specially.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneTutorialStep_LandingScreen : TutorialStep_LandingScreen
	{
		public SupportDroneTutorialStep_LandingScreen() : base(TutorialData.Step.Interim)
		{
		}
	}
}
