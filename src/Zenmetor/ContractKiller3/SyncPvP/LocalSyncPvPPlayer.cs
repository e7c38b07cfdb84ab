/*
 * Exposes the local player to the sync PvP code through its PlayerController. It provides an aim
 * point 100 units along the camera's forward axis, protagonist health that can be read and set,
 * and a fired event. Awake subscribes to shot messages and OnDestroy unsubscribes. Only shots from
 * a PlayerWeapon raise fired, carrying the camera position from the last camera update.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    [RequireComponent(typeof(PlayerController))]
    public class LocalSyncPvPPlayer : MonoBehaviour, Message.ISubscriber, MessageShotOccured.ISubscriber, ILocalSyncPvPPlayer
    {
        public event Action<Vector3> fired = delegate { };
        public Vector3 aimPoint { get { var camera_t = _playerController.PlayerCameraController.Camera.transform; return camera_t.position + 100f * camera_t.forward; } }
        public float health
        {
            get { return _playerController.Protagonist.destructible.hp; }
        }

        public void SetHealth(float health)
        {
            _playerController.Protagonist.destructible.hp = health;
            // MessageUnitHealthChanged is sent after every write, even one that leaves hp
            // unchanged.
            GameMessenger.Get<MessageUnitHealthChanged>().Send(_playerController.Protagonist);
        }

        private PlayerController _playerController;

        private void Awake()
        {
            _playerController = GetComponent<PlayerController>();
            
            GameMessenger.Get<MessageShotOccured>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageShotOccured>().Unsubscribe(this);
        }

        public void OnShotOccured(Weapon weapon)
        {
            // AI weapon also send message, but we handle non-AI bullets only
            if (weapon is PlayerWeapon)
            {
                fired.Invoke(_playerController.PlayerCameraController.lastUpdatedCameraPosition);
            }
        }
    }
}
