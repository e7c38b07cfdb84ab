/*
 * Announces a Unit's death together with the IWeapon and Hitable involved; unlike the damage
 * message it carries no DamageDescription. Send forwards all three through SendAll.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitDied : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable);
        }

        public void Send(Unit unit, IWeapon weapon, Hitable hitable)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitDied(unit, weapon, hitable);
            });
        }
    }
}
