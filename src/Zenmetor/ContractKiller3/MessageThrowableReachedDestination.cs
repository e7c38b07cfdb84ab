/*
 * Tells subscribers a thrown weapon reached its destination, sending the Vector3 position and the
 * ThrowableWeapon through SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageThrowableReachedDestination : Message
    {



        public interface ISubscriber : Message.ISubscriber
        {
            void OnThrowableReachedDestination(Vector3 position, ThrowableWeapon weapon);
        }

        public void Send(Vector3 position, ThrowableWeapon weapon)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnThrowableReachedDestination(position, weapon);
            });
        }
    }
}
