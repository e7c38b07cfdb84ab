/*
 * Wave-kill step for the second tutorial mission. It shows the HUD except covers, weapon switch
 * and consumables, displays the kill-all message, and logs T2_WAVE1_KILLED before the base finish
 * runs.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission02KillWave1: TutorialStep_WaitForWaveKilled
{
	public TutorialStep_Mission02KillWave1 (): base ("LID_TM_M05_KILL_ALL") { }


	protected override void OnStart ()
	{
		base.OnStart ();

		ShowAll ();
		HideCovers ();
		HideWeaponSwitch ();
		HideConsumables ();
		hud.Message.Show (LocalizedText);
	}


	protected override void OnFinish ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T2_WAVE1_KILLED);
		base.OnFinish ();
	}
}
}
