/*
 * Asks the player to tap the bomb target and waits for MessageBombPlanted, with the HUD shown
 * apart from consumables. The prompt hides when planting starts and reappears if planting is
 * interrupted, so it shows only while no attempt is under way. OnCleanup drops all of this step's
 * subscriptions with one UnsubscribeFromAll call.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_TapBombTarget: TutorialStep,
										 MessageBombPlanted.ISubscriber,
										 MessageBombPlantingStarted.ISubscriber,
										 MessageBombPlantingInterrupted.ISubscriber
{
	bool _bombPlanted;


	public TutorialStep_TapBombTarget (): base () { }


	protected override void OnStart ()
	{
		ShowAll ();
		HideConsumables ();

		hud.Message.ShowLocalized ("LID_TM_TAP_BOMB_TARGET");
		// Reset before subscribing, so only a plant made during this step completes it.
		_bombPlanted = false;
		GameMessenger.Get <MessageBombPlanted> ().Subscribe (this);
		GameMessenger.Get <MessageBombPlantingStarted> ().Subscribe (this);
		GameMessenger.Get <MessageBombPlantingInterrupted> ().Subscribe (this);
	}


	protected override void OnFinish () { }


	protected override void OnCleanup (){ GameMessenger.UnsubscribeFromAll (this); }


	protected override bool IsComplete (){ return _bombPlanted; }


	public void OnBombPlanted (){ _bombPlanted = true; }


	public void OnBombPlantingStarted (){ hud.Message.Hide (); }


	public void OnBombPlantingInterrupted (){ hud.Message.ShowLocalized ("LID_TM_TAP_BOMB_TARGET"); }
}
}
