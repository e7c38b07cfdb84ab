/*
 * Asks every subscriber to add an info plate showing the text in the given colour at a world
 * position.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageInfoPlateAdd : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnInfoPlateAdd(Vector3 worldPos, string info, Color color);
		}

		public void Send(Vector3 worldPos, string info, Color color)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnInfoPlateAdd(worldPos, info, color);
			});
		}
	}
}
