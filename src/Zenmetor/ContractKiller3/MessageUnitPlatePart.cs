/*
 * Updates one part of a unit's HUD plate: Send forwards the UnitPlate.PlateType, a visibility flag
 * and the DestructibleActor through SendAll to each subscriber cast to the nested ISubscriber.
 */
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
    public class MessageUnitPlatePart : Message
    {

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitPlatePartUpdated(UnitPlate.PlateType plateType, bool visible, DestructibleActor actor);
        }

        public void Send(UnitPlate.PlateType plateType, bool visible, DestructibleActor actor)
        {
            SendAll((m) =>
            {
                (m as ISubscriber).OnUnitPlatePartUpdated(plateType, visible, actor);
            });
        }
    }
}
