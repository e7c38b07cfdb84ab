/*
 * Broadcasts the Weapon that fired a shot to every subscriber through OnShotOccured.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShotOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShotOccured(Weapon weapon);
		}

		public void Send(Weapon weapon)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnShotOccured(weapon);
			});
		}
	}
}
