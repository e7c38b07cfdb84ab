/*
 * Broadcasts a missile's start of flight with its ray. The missile is passed as a plain object,
 * and massive defaults to false when omitted.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageMissileStartedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileStartedFlight(object missile, Ray ray, bool massive);
		}

		public void Send(object missile, Ray ray, bool massive = false)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnMissileStartedFlight(missile, ray, massive);
			});
		}
	}
}
