/*
 * Announces that a support drone weapon is shooting, passing the IWeapon through the callback
 * given to SendAll, which casts each subscriber to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class MessageSupportDroneWeaponShooting : Message
    {



        public interface ISubscriber : Message.ISubscriber
        {
            void OnSupportDroneWeaponShooting(IWeapon weapon);
        }

        public void Send(IWeapon weapon)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnSupportDroneWeaponShooting(weapon);
            });
        }
    }
}
