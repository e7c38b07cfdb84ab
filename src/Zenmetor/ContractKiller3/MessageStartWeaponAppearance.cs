/*
 * Broadcasts, with no data, that the weapon appearance starts, via OnStartWeaponAppearance.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageStartWeaponAppearance : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnStartWeaponAppearance();
		}

		public void Send()
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnStartWeaponAppearance();
			});
		}
	}
}
