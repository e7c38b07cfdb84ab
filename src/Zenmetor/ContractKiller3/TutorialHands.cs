using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The hands the tutorial shows to teach the gestures: shown and hidden as a whole.
	/// </summary>
	public class TutorialHands : MonoBehaviour, ITutorialEntity
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void Activate()
		{
			Hide();
		}

		public void Deactivate()
		{
			Hide();
		}
	}
}
