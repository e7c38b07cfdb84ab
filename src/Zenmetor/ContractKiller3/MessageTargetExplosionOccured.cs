/*
 * Broadcasts an explosion event for an ExplosiveActor; Send's callback casts each subscriber
 * SendAll supplies to the nested ISubscriber and passes it the actor.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MessageTargetExplosionOccured : Message
    {



        public interface ISubscriber : Message.ISubscriber
        {
            void OnTargetExplosionOccured(ExplosiveActor actor);
        }

        public void Send(ExplosiveActor actor)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnTargetExplosionOccured(actor);
            });
        }
    }
}
