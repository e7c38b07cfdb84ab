/*
 * Broadcasts damage to a Unit, forwarding the Unit, the IWeapon, its DamageDescription and the
 * Hitable involved through SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitDamaged : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitDamaged(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable);
        }

        public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitDamaged(unit, weapon, damage, hitable);
            });
        }
    }
}
