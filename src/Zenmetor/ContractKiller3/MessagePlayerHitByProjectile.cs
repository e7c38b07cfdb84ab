/*
 * Broadcasts the world position of the projectile's source when it hits the player.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerHitByProjectile : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerHittedByProjectile(Vector3 sourcePos);
		}

		public void Send(Vector3 sourcePos)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerHittedByProjectile(sourcePos);
			});
		}
	}
}
