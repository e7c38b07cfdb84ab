/*
 * Waits for the next WaveSpawned script message with the HUD shown apart from consumables. Any
 * other script message type is ignored, and OnCleanup unsubscribes.
 */
namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission_005_WaitForSecondWave: TutorialStep,
														 MessageScript.ISubscriber
{
	bool _secondWaveSpawned;


	public TutorialStep_Mission_005_WaitForSecondWave (): base () { }


	protected override void OnStart ()
	{
		ShowAll ();
		HideConsumables ();

		// The flag is reset before subscribing, so whichever wave spawns first after this step
		// starts will end it.
		_secondWaveSpawned = false;
		GameMessenger.Get <MessageScript> ().Subscribe (this);
	}


	protected override void OnFinish () { }


	protected override void OnCleanup (){ GameMessenger.Get <MessageScript> ().Unsubscribe (this); }


	protected override bool IsComplete (){ return _secondWaveSpawned; }


	public void OnScriptMessage (MessageScript.Type messageType)
	{
		switch (messageType) {
			case MessageScript.Type.WaveSpawned:
				_secondWaveSpawned = true;
				break;
		}
	}
}
}
