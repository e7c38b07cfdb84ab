using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Puts the player's camera on an animated dummy for a cutscene, with the field of view read
    /// from a second dummy as CameraFOVByDummy does, and gives the camera back afterwards.
    /// </summary>
    public class CutsceneCameraController : MonoBehaviour
    {
        private Transform _cameraDummy;
        private Transform _fovDummy;
        private bool _useDummy;
        private Camera _camera;
        private Vector3 _savedPosition;
        private Quaternion _savedRotation;
        private float _savedFov;

        public void SetCameraDummy(Transform cameraDummy, Transform fovDummy)
        {
            _cameraDummy = cameraDummy;
            _fovDummy = fovDummy;
        }

        /// <summary>From now on the camera follows the dummy; its own pose is kept for SetStandardCamera.</summary>
        public void SetDummyCamera()
        {
            _camera = GameplayController.PlayerController.PlayerCameraController.Camera;
            if (_camera != null && !_useDummy)
            {
                _savedPosition = _camera.transform.position;
                _savedRotation = _camera.transform.rotation;
                _savedFov = _camera.fieldOfView;
            }
            _useDummy = true;
            LateUpdate();
        }

        /// <summary>Stops following the dummy; restorePose puts the camera back as it was before.</summary>
        public void SetStandardCamera(bool restorePose)
        {
            if (_useDummy && restorePose && _camera != null)
            {
                _camera.transform.position = _savedPosition;
                _camera.transform.rotation = _savedRotation;
                _camera.fieldOfView = _savedFov;
            }
            _useDummy = false;
        }

        private void LateUpdate()
        {
            if (!_useDummy || _camera == null || _cameraDummy == null)
                return;

            _camera.transform.position = _cameraDummy.position;
            _camera.transform.rotation = _cameraDummy.rotation;
            if (_fovDummy != null)
                _camera.fieldOfView = -(80.0f * _fovDummy.localPosition.x) * Mathf.Rad2Deg;
        }
    }
}
