/*
 * Broadcasts, with no data, the moment within a weapon change when the switch itself occurs.
 */
namespace Zenmetor.ContractKiller3
{
    public class MessagePlayerWeaponSwitchMomentOccured : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnPlayerWeaponSwitchMomentOccured();
        }

        public void Send()
        {
            SendAll(m => ((ISubscriber)m).OnPlayerWeaponSwitchMomentOccured());
        }
    }
}
