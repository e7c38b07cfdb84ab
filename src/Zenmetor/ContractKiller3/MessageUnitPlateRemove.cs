/*
 * Notifies subscribers to remove the HUD plate of a DestructibleActor, passing only that actor
 * through SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitPlateRemove : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitPlateRemove(DestructibleActor actor);
        }

        public void Send(DestructibleActor actor)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitPlateRemove(actor);
            });
        }
    }
}
