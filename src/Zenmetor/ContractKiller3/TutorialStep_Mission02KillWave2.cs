/*
 * Uses the same wave-kill wait as wave one, but also reveals and unlocks the left and right
 * cover-change buttons. It shows no message itself, and its OnFinish only defers to the base.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission02KillWave2: TutorialStep_WaitForWaveKilled
{
	public TutorialStep_Mission02KillWave2 (): base ("LID_TM_M05_KILL_ALL") { }


	protected override void OnStart ()
	{
        base.OnStart ();

		ShowAll ();
		HideCovers ();
		HideWeaponSwitch ();
		HideConsumables ();

		ShowAndUnlock (TutorialElements.ItemType.ChangeCoverLeft);
		ShowAndUnlock (TutorialElements.ItemType.ChangeCoverRight);
	}


	protected override void OnFinish ()
	{
		base.OnFinish ();
	}
}
}
