/*
 * Starts a tutorial PVE mission and waits for its level to load. The constructor resolves the
 * reference key to a mission id. OnStart builds a PVE descriptor from the MissionRef and starts
 * PrototypeGame. LevelLoadedMessage sets the flag that IsComplete reads. While the step runs, each
 * TutorialHUD start locks and hides every HUD element, and the later steps reveal elements with
 * ShowAndUnlock.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission: TutorialStep,
								   LevelLoadedMessage.ISubscriber,
								   TutorialHUDStartedMessage.ISubscriber
{
	readonly string _missionId;

	bool _levelLoaded;


	public TutorialStep_Mission (TutorialData.Step chapter, string missionId)
		: base (chapter)
	{
		_missionId = Env.play.reference.GetString (missionId);
	}


	protected override void OnPrepare ()
	{
		_levelLoaded = false;
	}


	protected override void OnStart ()
	{
		var missionRef = Env.play.reference.Get <MissionRef> (_missionId);

		// Both subscriptions are made before PrototypeGame.Start, so messages raised during the
		// start can still be received.
		GameMessenger.Get <LevelLoadedMessage> ().Subscribe (this);
		GameMessenger.Get <TutorialHUDStartedMessage> ().Subscribe (this);

		PrototypeGame.Mission = MissionDescriptor.CreatePVE (missionRef);
		PrototypeGame.Start ();
	}


	protected override void OnFinish () { }


	protected override void OnCleanup ()
	{
		GameMessenger.Get <LevelLoadedMessage> ().Unsubscribe (this);
		GameMessenger.Get <TutorialHUDStartedMessage> ().Unsubscribe (this);
	}


	protected override bool IsComplete ()
	{
		return _levelLoaded;
	}


	public void OnTutorialHUDStarted (TutorialHUD thud)
	{
		thud.Elements.SetAllLocked (true);
		thud.Elements.SetAllVisible (false);
	}


	public void OnLevelLoaded ()
	{
		_levelLoaded = true;
	}
}
}
