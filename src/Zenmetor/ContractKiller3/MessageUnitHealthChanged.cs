/*
 * Signals a health change on a DestructibleActor; no health value is sent, only the actor, through
 * SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitHealthChanged : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitHealthChanged(DestructibleActor actor);
        }

        public void Send(DestructibleActor actor)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitHealthChanged(actor);
            });
        }
    }
}
