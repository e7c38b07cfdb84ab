using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The skinned hands of the player's body skin, put on a first-person weapon model.
	/// </summary>
	public class PlayerHands : MonoBehaviour
	{
		public GameObject HandsGameObject;

		/// <summary>
		/// Silences the hands' own audio sources; the weapon model plays the sounds.
		/// </summary>
		public void Mute()
		{
			foreach (var source in GetComponentsInChildren<AudioSource>(true))
				source.volume = 0f;
		}
	}
}
