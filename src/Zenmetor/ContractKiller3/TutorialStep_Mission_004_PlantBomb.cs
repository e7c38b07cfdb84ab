/*
 * Prompts the player to plant the bomb and waits for MessageBombPlanted. OnStart shows the prompt
 * and subscribes, and the handler sets the completion flag and logs T4_BOMB_PLANTED. OnFinish
 * hides the prompt, and OnCleanup unsubscribes.
 */
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_004_PlantBomb: TutorialStep,
												 MessageBombPlanted.ISubscriber
{
	bool _bombPlanted;


	public TutorialStep_Mission_004_PlantBomb ()
		: base () { }


	protected override string Text (){ return "LID_TAP_TO_PLANT_BOMB"; }


	protected override void OnStart ()
	{
		hud.Message.Show (LocalizedText);
		// Cleared on each start, so only a plant made after this step begins can complete it.
		_bombPlanted = false;
		GameMessenger.Get <MessageBombPlanted> ().Subscribe (this);
	}


	protected override void OnFinish ()
	{
		hud.Message.Hide ();
	}


	protected override void OnCleanup ()
	{
		GameMessenger.Get <MessageBombPlanted> ().Unsubscribe (this);
	}


	protected override bool IsComplete ()
	{
		return _bombPlanted;
	}


	public void OnBombPlanted ()
	{
		_bombPlanted = true;
		Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T4_BOMB_PLANTED);
	}
}
}
