using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    /// <summary>
    /// Holds the camera and own transforms; the offsets stay only as serialized fields.
    /// </summary>
    public class WorldCameraAnimationSync : MonoBehaviour
    {
        private Transform _source;
        private Transform _target;
        // [DEPRECATED] kept to avoid serialized property issues in current prefab
        public Vector3 position_offset = Vector3.zero;
        // [DEPRECATED] kept to avoid serialized property issues in current prefab
        public Vector3 rotation_offset = Vector3.zero;

        private void Awake()
        {
            _source = transform;
            // Requires the gameplay player controller and camera to exist before this Awake runs.
            _target = GameplayController.PlayerController.PlayerCameraController.Camera.transform;
        }

        public void LateUpdate()
        {
        }
    }
}
