/*
 * Teaches rocket selection. OnStart hides the HUD, reveals and focuses the rocket button with an
 * arrow and message, grants one rocket, releases fire input, opens a story dialog and subscribes
 * to HUD state changes. The step completes once the HUD enters LawRocketShooting. OnFinish clears
 * the focus, and OnCleanup unsubscribes.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_005_ChooseRocket: TutorialStep,
													MessageHUDState.ISubscriber
{
	bool _inRocketView;


	public TutorialStep_Mission_005_ChooseRocket (): base () { }


	protected override string Text () { return "LID_TM_ROCKET"; }


	protected override void OnStart ()
	{
		HideAll ();
		ShowAndUnlock (TutorialElements.ItemType.LawRocketButton);
		FocusOnRocketButton ();
		AddRocket ();

		// Sends Fire with pressed false, so any held fire input is released while the prompt and
		// dialog are up.
		GameMessenger.Get <MessageInput> ().Send (MessageInput.Type.Fire, false);

		StoryDialog.Create ("LID_STORY_ROCKET_TITLE", "LID_STORY_ROCKET_TEXT");

		_inRocketView = false;
		GameMessenger.Get <MessageHUDState> ().Subscribe (this);

	}


	protected override void OnFinish (){ hud.Focus.ClearFocus (); }


	protected override void OnCleanup (){ GameMessenger.Get <MessageHUDState> ().Unsubscribe (this); }


	protected override bool IsComplete (){ return _inRocketView; }


	public void OnHUDStateChanged (HUDState state)
	{
		switch (state) {
			case HUDState.LawRocketShooting:
				// Every other HUD state is ignored. Once set, the flag stays true until the next
				// OnStart resets it.
				_inRocketView = true;
				break;
		}
	}


	void AddRocket ()
	{
		// After the rocket is added, the total read back from the rules is broadcast with the item
		// id. For example, holding 0 before gives 1 after AddCountableItem.
		Env.play.rules.gameState.Inventory.AddCountableItem (CountableItemType.law_rocket, 1);
		GameMessenger.Get <MessageCountableAmountChanged> ()
					 .Send (CountableItem.id (CountableItemType.law_rocket),
							Env.play.rules.GetAmount (CountableItemType.law_rocket));
	}


	void FocusOnRocketButton ()
	{
		hud.Message.Show (LocalizedText);
		hud.Focus.FocusOn (TutorialElements.ItemType.LawRocketButton);
		hud.Arrow.PointAt (hud.Elements.GetFirst (TutorialElements.ItemType.LawRocketButton), UIWidget.Pivot.TopRight);
	}
}
}
