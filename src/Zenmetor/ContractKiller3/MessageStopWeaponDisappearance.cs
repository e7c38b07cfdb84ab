/*
 * Broadcasts, with no data, that the weapon disappearance stops, via OnStopWeaponDisappearance.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStopWeaponDisappearance : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnStopWeaponDisappearance();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnStopWeaponDisappearance();
			});
		}
	}
}
