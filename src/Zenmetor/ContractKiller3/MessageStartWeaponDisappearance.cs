/*
 * Broadcasts, with no data, that the weapon disappearance starts, via OnStartWeaponDisappearance.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStartWeaponDisappearance : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnStartWeaponDisappearance();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnStartWeaponDisappearance();
			});
		}
	}
}
