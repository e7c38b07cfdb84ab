/*
 * Shows whether a shield is active. It asks the watchdog for a ShieldRef item at start and
 * whenever any item is added, and switches to OFF when the tracked item expires. The timer plate
 * is initialised only when an item exists.
 */
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

	public class ShieldPlate : MonoBehaviour, Message.ISubscriber, MessageWatchdogItemAdded.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization Status;

		public WatchdogTimerPlate Timer;

		private WatchdogItem _item;

		private void Start()
		{
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);

			UpdateFromWatchdog();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			// Expiry of other items is ignored by comparing ids.
			if( _item != null && _item.Id.Equals(itemId)) 
				SetItemPresence(false);
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			UpdateFromWatchdog();
		}

		private void UpdateFromWatchdog()
		{
			_item = Env.watchdog.GetItemOfType(typeof (Model.ShieldRef));
			var exist = (_item != null);
			if( exist)
				Timer.Init(_item);

			SetItemPresence(exist);
		}

		private void SetItemPresence(bool enabled) 
		{
			Status.nonLocalizedText = !enabled ? "Shield is OFF" : "Shield is ON";
		}
	}
}
