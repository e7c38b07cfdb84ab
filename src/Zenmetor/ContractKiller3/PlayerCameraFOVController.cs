/*
 * Sets the camera's field of view when a weapon appears or disappears, using a first-person value
 * for first-person views and CameraFOV.Value otherwise. The first-person value is fixed in
 * synchronous PvP missions and otherwise copied once from the player camera controller's
 * first-person camera at Start. View change messages only record the view type, so the field of
 * view changes at the next weapon event.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(Camera))]
    public class PlayerCameraFOVController : MonoBehaviour, Message.ISubscriber, MessageStartWeaponAppearance.ISubscriber, MessageStopWeaponDisappearance.ISubscriber, MessageViewChangeImmediately.ISubscriber, MessageViewChangeStarted.ISubscriber
    {
	    private float _firstPersonViewCameraFOV;
        public float FixedFovInSyncPvp = 60;

        private ViewType _currentViewType;

        private void Start()
        {
            if (PrototypeGame.Mission.IsSyncPVP)
            {
                _firstPersonViewCameraFOV = FixedFovInSyncPvp;
            }
            else
            {
                // Read once here, so later changes to the first-person camera's field of view do
                // not reach this controller.
                _firstPersonViewCameraFOV = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView;
            }

            GameMessenger.Get<MessageStartWeaponAppearance>().Subscribe(this);
            GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);

            camera.fieldOfView = CameraFOV.Value;
        }

        private void OnDestroy()
        {
            // Removes every subscription made in Start in one call.
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnStartWeaponAppearance()
        {

            // FirstPersonZooming counts as not first person here, so it gets CameraFOV.Value,
            // unlike in OnStopWeaponDisappearance.
            if (_currentViewType == Zenmetor.ContractKiller3.ViewType.FirstPerson)
            {
                camera.fieldOfView = _firstPersonViewCameraFOV;
            }
            else
            {
                camera.fieldOfView = CameraFOV.Value;
            }
        }

        public void OnStopWeaponDisappearance()
        {
            switch (_currentViewType)
            {
                case ViewType.FirstPerson:
                    camera.fieldOfView = _firstPersonViewCameraFOV;
                    break;
                case ViewType.FirstPersonZooming:
                    camera.fieldOfView = _firstPersonViewCameraFOV;
                    break;
                default:
                    camera.fieldOfView = CameraFOV.Value;
                    break;
            }
        }

        public void OnViewChangeStarted(ViewType viewType)
        {
            // Both started and immediate view changes store the view type without touching the
            // field of view.
            _currentViewType = viewType;
        }

        public void OnViewChangeImmediately(ViewType viewType)
        {
            _currentViewType = viewType;
        }

    }
}
