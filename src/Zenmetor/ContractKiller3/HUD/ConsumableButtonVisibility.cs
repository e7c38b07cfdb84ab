/*
 * Shows or hides this consumable button in response to messenger icon events. Show events activate
 * it only when both slot and item type match, and hide events deactivate it on a slot match alone.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD {
[RequireComponent(typeof(ButtonHandler))]
public class ConsumableButtonVisibility : MonoBehaviour,
	MessageConsumableIconShow.ISubscriber, MessageConsumableIconHide.ISubscriber
{
	public int Slot;
	public CountableItemType Type;

	void Start()
	{
		GameMessenger.Get<MessageConsumableIconShow>().Subscribe(this);
		GameMessenger.Get<MessageConsumableIconHide>().Subscribe(this);
	}

	void OnDestroy()
	{
		GameMessenger.Get<MessageConsumableIconShow>().Unsubscribe(this);
		GameMessenger.Get<MessageConsumableIconHide>().Unsubscribe(this);
	}

	public void OnConsumableIconShow(int slot, CountableItemType type)
	{
		if (TutorialProps.InProgress) {
			var tutorialElement = this.gameObject.GetComponent<TutorialElement> ();
			// During a tutorial, a TutorialElement marked not visible keeps the button hidden even
			// on a matching show event.
			if (tutorialElement!=null && !tutorialElement.Visible) return;				
		}
		if (this.Slot == slot && this.Type == type) {
			gameObject.SetActive (true);
		}
	}

	public void OnConsumableIconHide(int slot)
	{
		// Hiding ignores the item type, so any consumable in this slot is hidden.
		if (this.Slot == slot && gameObject.activeInHierarchy) {
			gameObject.SetActive (false);
		}
	}
}
}
