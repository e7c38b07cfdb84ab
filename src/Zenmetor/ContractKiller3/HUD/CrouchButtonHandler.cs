/*
 * Switches the crouch button between crouch and stand-up sprites whenever the camera view finishes
 * changing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
public class CrouchButtonHandler : MonoBehaviour, MessageViewChangeFinished.ISubscriber {
	
	public UISprite CrouchSprite;
	public UISprite StandUpSprite;
		
	public void OnViewChangeFinished(ViewType viewType) {
		// Third person is treated as crouched, so the stand-up sprite shows; both first-person
		// views show the crouch sprite; any other view leaves the sprites as they are.
		switch(viewType) {
		case ViewType.ThirdPerson:
			SetCrouchState(true);
			break;
		case ViewType.FirstPerson:
		case ViewType.FirstPersonZooming:
			SetCrouchState(false);
			break;
		}
	}
	
	void Awake() {
		GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
	}
	
	void OnDestroy() {
		GameMessenger.UnsubscribeFromAll(this);
	}

	private void SetCrouchState(bool crouched) {
		CrouchSprite.gameObject.SetActive(!crouched);
		StandUpSprite.gameObject.SetActive(crouched);
	}
}
}
