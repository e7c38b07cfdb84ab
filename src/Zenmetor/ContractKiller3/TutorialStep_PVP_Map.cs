/*
 * Landing-screen step for the PVP stage. Colliders are disabled in OnPrepare and the returned
 * state is restored in OnFinish, and the step opts into IgnoreIfOnAnotherScreen.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_PVP_Map: TutorialStep_LandingScreen
{
	object _storedCollidersState;


	public TutorialStep_PVP_Map (): base (TutorialData.Step.PVP) { }


	protected override void OnPrepare ()
	{
		base.OnPrepare ();
		_storedCollidersState = TutorialColliders.Disable ();
	}


	protected override void OnFinish ()
	{
		TutorialColliders.Restore (_storedCollidersState);
		base.OnFinish ();
	}


	protected override bool IgnoreIfOnAnotherScreen{ get { return true; } }
}
}
