/*
 * Waits for the player to press fire. OnStart shows only the fire button, focuses it with an arrow
 * and message, and subscribes to input; the first Fire press sets the flag and logs T5_ROCKET.
 * OnFinish clears the focus, and OnCleanup sends a fire release before unsubscribing.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_005_FireRocket: TutorialStep,
												  MessageInput.ISubscriber
{
	bool _firePressed;


	public TutorialStep_Mission_005_FireRocket (): base () { }


	protected override string Text () { return "LID_TM_BLOW_THEM_UP"; }


	protected override void OnStart ()
	{
		HideAll ();
		ShowAndUnlock (TutorialElements.ItemType.Fire);
		FocusOnFireButton ();
		_firePressed = false;
		GameMessenger.Get <MessageInput> ().Subscribe (this);
	}


	protected override void OnFinish (){ hud.Focus.ClearFocus (); }


	protected override void OnCleanup ()
	{
		// The release is sent while the step is still subscribed, and OnInput ignores it because
		// pressed is false.
		GameMessenger.Get <MessageInput> ().Send (MessageInput.Type.Fire, false);
		GameMessenger.Get <MessageInput> ().Unsubscribe (this);
	}


	protected override bool IsComplete (){ return _firePressed; }


	public void OnInput (MessageInput.Type inputType, bool pressed)
	{
		// Only a press of Fire counts. Releases and other input types leave the flag unchanged.
		if (pressed && (inputType == MessageInput.Type.Fire)) {
			_firePressed = true;
			Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T5_ROCKET);
		}
	}


	void FocusOnFireButton ()
	{
		hud.Message.Show (LocalizedText);
		hud.Focus.FocusOn (TutorialElements.ItemType.Fire);
		hud.Arrow.PointAt (hud.Elements.GetFirst (TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);
	}
}
}
