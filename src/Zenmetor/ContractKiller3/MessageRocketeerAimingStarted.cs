/*
 * Broadcasts that a rocketeer, passed as a plain object, started aiming at a world point. Here
 * massive must be given explicitly.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingStarted(object rocketeer, Vector3 point, bool massive);
		}

		public void Send(object rocketeer, Vector3 point, bool massive)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnRocketeerAimingStarted(rocketeer, point, massive);
			});
		}
	}
}
