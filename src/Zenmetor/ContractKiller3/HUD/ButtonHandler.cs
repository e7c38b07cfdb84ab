/*
 * Forwards NGUI press and release events on this widget as MessageInput sends of the configured
 * InputType, using the messenger fetched in Awake.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
public class ButtonHandler : MonoBehaviour {
	private MessageInput _message;
	public MessageInput.Type InputType;

	void OnPress(bool pressed) {
		_message.Send(InputType, pressed);
	}

	void Awake() {
		_message = GameMessenger.Get<MessageInput>();
	}

	void OnDestroy() {
		_message = null;
	}
}
}
