/*
 * Broadcasts the PlayerWeapon involved when a weapon change starts, via
 * OnPlayerWeaponChangeStarted.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeStarted(PlayerWeapon weapon);
		}

		public void Send(PlayerWeapon weapon)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerWeaponChangeStarted(weapon);
			});
		}
	}
}
