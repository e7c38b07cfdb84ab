/*
 * Broadcasts an attention change for a DestructibleActor, carrying a HUD.AttentionType and a flag
 * telling whether that attention is active.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitAttention : Message
    {
        

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitAttentionChanged(DestructibleActor actor, HUD.AttentionType type, bool active);
        }

        /// <summary>
        /// One callback covers attention both starting and stopping; only active tells them apart.
        /// </summary>
        public void Send(DestructibleActor actor, HUD.AttentionType type, bool active)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitAttentionChanged(actor, type, active);
            });
        }
    }
}
