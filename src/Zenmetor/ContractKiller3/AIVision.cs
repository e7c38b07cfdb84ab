/*
 * Feeds what one AI sees into detection. Each UpdateVision call tests the protagonist and then
 * every corpse in the room against the vision cone. Any object inside the cone is reported to the
 * DetectionController, with the owning object as the observer.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    class AIVision
    {
        private VisionCone _visionCone;
        private UnityEngine.Object _mainObject;
        private RoomUnitController _roomUnitController;

        public AIVision(VisionCone visionCone, RoomUnitController roomUnitController, UnityEngine.Object mainObject)
        {
            _visionCone = visionCone;
            _roomUnitController = roomUnitController;
            _mainObject = mainObject;
        }

        public void UpdateVision()
        {
            // The protagonist is skipped while covering or while running to the start node. A
            // protagonist with no covering behaviour is never tested.
            if (GameplayController.PlayerController.Protagonist.coveringBehaviour != null && !GameplayController.PlayerController.Protagonist.coveringBehaviour.IsCovering() && !GameplayController.PlayerController.isPlayerRunToStartNode)
            {
                ProcessObject(GameplayController.PlayerController.Protagonist.gameObject);
            }

            foreach (GameObject obj in _roomUnitController.Corpses)
            {
                ProcessObject(obj);
            }
        }

        private void ProcessObject(GameObject obj)
        {
            if (obj == null)
            {
                // A null corpse entry throws here and stops the remaining checks in the loop.
                throw new ArgumentNullException("obj");
            }

            // Corpses are tested at their ragdoll's position rather than at their own transform.
            Vector3 pos = (obj.GetComponent<CorpseActor>() != null) ? obj.GetComponent<CorpseActor>().Ragdoll.transform.position : obj.transform.position;

            if (_visionCone.IsPointInCone(pos) && GameplayController.DetectionController != null)
            {
                GameplayController.DetectionController.DetectObject(_mainObject, obj);
            }
        }
    }
}
