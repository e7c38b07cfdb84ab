/*
 * Shows a bar for bomb-planting progress. It subscribes to the planting-started and
 * planting-progress messages in Start and unsubscribes in OnDestroy. On start it activates its
 * object and zeroes the bar, then copies each progress value into the slider.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlantingBombIndicator : MonoBehaviour, Message.ISubscriber, MessageBombPlantingProgress.ISubscriber, MessageBombPlantingStarted.ISubscriber
	{
		public UISlider _bar;

		private void Start()
		{
			GameMessenger.Get <MessageBombPlantingStarted>().Subscribe(this);
			GameMessenger.Get <MessageBombPlantingProgress>().Subscribe(this);
		}
		
		private void OnDestroy()
		{
			GameMessenger.Get <MessageBombPlantingStarted>().Unsubscribe(this);
			GameMessenger.Get <MessageBombPlantingProgress>().Unsubscribe(this);
		}

		void SetVisible (bool visible)
		{
			gameObject.SetActive (visible);
		}

		void SetValue (float t)
		{
			SetBarValue (t);
		}
		void SetBarValue (float t)
		{
			_bar.value = t;
		}



		public void OnBombPlantingStarted ()
		{
			SetVisible (true);
			// Zeroing here clears any value left from an earlier planting before the first
			// progress message arrives.
			SetValue(0f);
		}

		public void OnBombPlantingProgress (float t)
		{
			SetValue (t);
		}
	}
}
