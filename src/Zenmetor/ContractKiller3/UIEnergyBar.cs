/*
 * Shows energy as a row of slot objects, activating the first N slots for N energy. It subscribes
 * to energy-change messages in Start, draws the current energy at once, and unsubscribes all on
 * destroy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UIEnergyBar : MonoBehaviour, Message.ISubscriber, MessageEnergyChanged.ISubscriber
	{
		public GameObject[] Slots;
		
		void Start()
		{
			GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
			
			OnEnergyChanged(Env.play.rules.GetEnergy());
		}
		
		public void OnEnergyChanged(int amount)
		{
			for (var i = 0; i < Slots.Length; i++)
			{
				// e.g. five slots and amount 3 activate slots 0 to 2; amounts past the slot count
				// simply fill all slots.
				Slots[i].SetActive(i < amount);
			}
		}
		
		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
