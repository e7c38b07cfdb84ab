/*
 * Reports a shield change on a DestructibleActor together with a float delta, both passed through
 * SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitShieldChanged : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitShieldChanged(DestructibleActor actor, float delta);
        }

        public void Send(DestructibleActor actor, float delta)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitShieldChanged(actor, delta);
            });
        }
    }
}
