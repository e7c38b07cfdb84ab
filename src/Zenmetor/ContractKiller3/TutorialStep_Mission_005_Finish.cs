/*
 * Waits for the fifth mission to end with everything but consumables shown. On start it consumes
 * one rocket and broadcasts the inventory's new count, and closing the result dialog logs
 * T5_FINISH.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_005_Finish: TutorialStep_WaitForLevelFinished
{
	public TutorialStep_Mission_005_Finish (): base () { }


	protected override void OnStart ()
	{
		base.OnStart ();
		ShowAll ();
		HideConsumables ();
		var itemId = CountableItem.id (CountableItemType.law_rocket);
		Env.play.rules.gameState.Inventory.ConsumeItem (itemId, 1);
		GameMessenger.Get <MessageCountableAmountChanged> ()
					 .Send (itemId, Env.play.rules.gameState.Inventory.GetCountableItemCount (itemId));
	}


	protected override void OnResultDialogClosed ()
	{
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T5_FINISH);
	}
}
}
