/*
 * Broadcasts the PlayerWeapon involved when a weapon change finishes, via
 * OnPlayerWeaponChangeFinished.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeFinished(PlayerWeapon weapon);
		}

		public void Send(PlayerWeapon weapon)
		{
			SendAll(m =>
			{
				(m as ISubscriber).OnPlayerWeaponChangeFinished(weapon);
			});
		}
	}
}
