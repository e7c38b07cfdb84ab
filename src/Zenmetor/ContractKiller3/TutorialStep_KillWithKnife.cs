/*
 * Waits for any unit to die. OnStart hides the HUD, shows the constructor's message and subscribes
 * to MessageUnitDied. The first death sets the flag that IsComplete returns, and OnCleanup
 * unsubscribes.
 */
using Zenmetor.Destructible;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_KillWithKnife: TutorialStep, MessageUnitDied.ISubscriber
{
	readonly string _message;

	bool _unitDied = false;


	public TutorialStep_KillWithKnife (string message): base ()
	{
		_message = message;
	}


	protected override string Text ()
	{
		return _message;
	}


	protected override void OnStart ()
	{
		HideAll ();
		hud.Message.Show (LocalizedText);
		// The flag is reset before subscribing, so a stale true from an earlier run of this step
		// cannot end it.
		_unitDied = false;
		GameMessenger.Get <MessageUnitDied> ().Subscribe (this);
	}


	protected override void OnFinish () { }


	protected override void OnCleanup ()
	{
		GameMessenger.Get <MessageUnitDied> ().Unsubscribe (this);
	}


	protected override bool IsComplete ()
	{
		return _unitDied;
	}


	public void OnUnitDied (Unit unit, IWeapon weapon, Hitable hitable)
	{
		_unitDied = true;
	}
}
}
