/*
 * Broadcasts a gameplay sound kind and its world position to every subscriber, calling each one's
 * OnGameplaySound.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplaySoundMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplaySound(GameplaySoundManager.Sound sound, Vector3 position);
		}

		public void Send(GameplaySoundManager.Sound sound, Vector3 position)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnGameplaySound(sound, position);
			});
		}
	}
}
