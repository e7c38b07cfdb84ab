/*
 * Once a level has loaded, restricts the UICamera to the HUD layer and then removes itself.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class HUDEnabler : MonoBehaviour,
		LevelLoadedMessage.ISubscriber
	{
		void Start()
		{
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
		}
		
		public void OnLevelLoaded()
		{
			// Only the HUD layer bit is set, so every other layer stops receiving events from this
			// camera.
			GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("HUD");
			Destroy(this);
		}
	}
}
