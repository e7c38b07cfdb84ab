/*
 * Broadcasts a low-ammo warning, with no data, to every subscriber through OnLowAmmo.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLowAmmo : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLowAmmo();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnLowAmmo();
			});
		}
	}
}
