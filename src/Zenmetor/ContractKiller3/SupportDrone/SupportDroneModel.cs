/*
 * Moves and turns the drone's root in Update each frame, using state set by the start, lock and
 * stop methods. The root is the nearest SupportDrone among the parents, or this object itself. A
 * move glides the root to a position at a fixed speed and calls back on arrival, and a locked
 * target keeps the root turned toward its aim point. Once StartDeath has run, Update does nothing
 * more.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SupportDrone
{
    /// <summary>
    /// The drone's visible model: the weapon slots (WeaponSlots and WeaponTypes matched by index),
    /// the move to the owner's side, and turning the drone toward a locked target.
    /// </summary>
    public class SupportDroneModel : MonoBehaviour
    {
        public List<Transform> WeaponSlots = new List<Transform>();
        public List<DroneWeaponType> WeaponTypes = new List<DroneWeaponType>();
        /// <summary>
        /// Degrees per second, used both for the turn during a move and for tracking a target.
        /// </summary>
        public float TurnSpeed = 360f;

        private Zenmetor.Actor.DestructibleActor _target;
        private bool _moving;
        private Vector3 _movePosition;
        private Quaternion _moveRotation;
        private float _moveSpeed;
        private Action _onMoveFinished;
        private bool _firing;
        private bool _dead;

        /// <summary>
        /// Looked up on every access, so the root follows any reparenting.
        /// </summary>
        private Transform Root
        {
            get
            {
                var drone = GetComponentInParent<SupportDrone>();
                return drone != null ? drone.transform : transform;
            }
        }

        public void StartIdle()
        {
            _moving = false;
            _firing = false;
        }

        public void StartDeath()
        {
            _dead = true;
            _moving = false;
            _firing = false;
            _target = null;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Flies to position at speed units a second, turning to rotation; onFinished on arrival.
        /// </summary>
        public void StartMoveToPosition(Vector3 position, Quaternion rotation, float speed, Action onFinished)
        {
            _movePosition = position;
            _moveRotation = rotation;
            _moveSpeed = speed;
            _onMoveFinished = onFinished;
            _moving = true;
        }

        public void LockTarget(Zenmetor.Actor.DestructibleActor target)
        {
            _target = target;
        }

        public bool IsTrackingTarget()
        {
            return _target != null;
        }

        /// <summary>
        /// Plays one shot; onFinished when it is over (at once: there is no shot animation here).
        /// </summary>
        public void StartFiring(Action onFinished, bool isWeak = false)
        {
            _firing = true;
            if (onFinished != null) onFinished();
        }

        public void StopFiring()
        {
            _firing = false;
        }

        private void Update()
        {
            if (_dead)
                return;

            var root = Root;
            if (_moving)
            {
                root.position = Vector3.MoveTowards(root.position, _movePosition, _moveSpeed * Time.deltaTime);
                // While a target is locked, the tracking below decides the rotation, so the move's
                // rotation is skipped and may never be reached.
                if (_target == null)
                    root.rotation = Quaternion.RotateTowards(root.rotation, _moveRotation, TurnSpeed * Time.deltaTime);
                // MoveTowards lands exactly on the goal once the remaining distance fits within
                // one step, so this comparison becomes true. Example: with 3 units left, speed 10
                // and 0.02 s frames, the root moves 0.2 a frame and arrives after 15 frames.
                if (root.position == _movePosition)
                {
                    _moving = false;
                    // The callback is cleared before it runs, so it can start a new move without
                    // that move's callback being wiped.
                    var onFinished = _onMoveFinished;
                    _onMoveFinished = null;
                    if (onFinished != null) onFinished();
                }
            }

            if (_target != null)
            {
                var direction = _target.aimPoint - root.position;
                // A zero direction has no look rotation, so the rotation is kept while the root
                // sits on the aim point.
                if (direction != Vector3.zero)
                    root.rotation = Quaternion.RotateTowards(root.rotation, Quaternion.LookRotation(direction), TurnSpeed * Time.deltaTime);
            }
        }
    }
}
