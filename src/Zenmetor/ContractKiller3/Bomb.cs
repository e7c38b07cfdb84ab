/*
 * Turns a click on this object's own collider into a bomb-planting start message. It listens for
 * touch input from Awake until destruction, hides its object on Awake, and reacts only while
 * CanBeActivated is true and Activated is false.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {
	public class Bomb : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber {
		public bool Activated;
		public bool CanBeActivated;
		private static int BOMB_MARK_MASK = 1 << UnityEngine.LayerMask.NameToLayer("Bomb");
		private RaycastHit _hitInfo;
		
		private void Awake(){
			GameMessenger.Get<MessageTouch>().Subscribe(this);
			gameObject.SetActive(false);
		}

		private void OnDestroy () {
			GameMessenger.Get<MessageTouch>().Unsubscribe(this);
		}

		public void OnTouch (MessageTouch.Type inputType, Vector2 screenPos) {
			if (inputType != MessageTouch.Type.Clicked) return;
			if (!CanBeActivated || Activated) return;
			Ray ray = Camera.main.ScreenPointToRay(new UnityEngine.Vector3(screenPos.x, screenPos.y, 0));
			if (Physics.Raycast( ray, out _hitInfo, Mathf.Infinity, BOMB_MARK_MASK) ) {
				// The raycast only hits the Bomb layer, so the hit collider is compared with this
				// object's collider to ignore other bombs.
				if (_hitInfo.collider == collider) {
				    GameMessenger.Get<MessageBombPlantingStarted>().Send();			
				}
			}
		}
	}
}
