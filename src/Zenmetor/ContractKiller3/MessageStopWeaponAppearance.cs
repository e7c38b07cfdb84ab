/*
 * Broadcasts, with no data, that the weapon appearance stops, via OnStopWeaponAppearance.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStopWeaponAppearance : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnStopWeaponAppearance();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnStopWeaponAppearance();
			});
		}
	}
}
