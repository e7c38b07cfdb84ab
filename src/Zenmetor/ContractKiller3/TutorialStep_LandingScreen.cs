/*
 * Binds the generic screen step to LandingScreen and passes the tutorial step through unchanged.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_LandingScreen: TutorialStep_BaseScreen <LandingScreen>
{
	public TutorialStep_LandingScreen (TutorialData.Step tutorialStep)
		: base (tutorialStep) { }
}
}
