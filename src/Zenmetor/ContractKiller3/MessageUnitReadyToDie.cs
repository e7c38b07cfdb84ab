/*
 * Broadcasts that a Unit is ready to die, using the same four arguments as the damage message:
 * Unit, IWeapon, DamageDescription and Hitable, forwarded through SendAll.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitReadyToDie : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable);
        }

        public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitReadyToDie(unit, weapon, damage, hitable);
            });
        }
    }
}
