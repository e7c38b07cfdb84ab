/*
 * Shakes the camera and first-person hands when the protagonist takes damage, by sampling curves
 * from a randomly chosen ShakeSettings over its length. The damage handler picks the shake and
 * plays the hit sound, Update advances shake time and resets everything when it runs past the
 * length, and LateUpdate applies the curve values. Position, roll and hand rotation are applied as
 * the change since the previous frame, so other motion of those transforms is kept, while field of
 * view is set to a tracked base plus the current offset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
    public class PlayerCameraShakeController : MonoBehaviour
    {
        [Serializable]
        public class ShakeSettings
        {
            public AnimationCurve rollCurve;
            public AnimationCurve xCurve;
            public AnimationCurve yCurve;
            public AnimationCurve zCurve;
            public AnimationCurve fovCurve;
            public AnimationCurve handsXRotationCurve;
            /// <summary>
            /// Duration in seconds of real time; every curve is sampled at elapsed time divided by
            /// this value, so curves are authored over 0 to 1.
            /// </summary>
            public float length;
        }

        public Transform shakeCenter;
        public Transform handsShakeCenter;
        public PlayerViewController viewController;
        public PlayerCameraController cameraController;

        public List<ShakeSettings> fireShake;
        public List<ShakeSettings> explosionShake;

        public string hitSound;

        private ShakeSettings _currentShake;
        private float _shakeTime;
        private bool _onFire;
        private bool _onExplosion;

        /// <summary>
        /// Curve values applied in the previous frame; LateUpdate adds only the difference, and
        /// ClearShake zeroes them after resetting the transforms.
        /// </summary>
        private float _lastRollDelta;
        private float _lastXDelta;
        private float _lastYDelta;
        private float _lastZDelta;
        private float _lastFOVDelta;
        private float _lastHandsXRotationDelta;

        /// <summary>
        /// Base field of view without shake; LateUpdate takes a new value when something else
        /// changes the camera's field of view.
        /// </summary>
        private float _normalFOV;
        private Quaternion _normalHandsRotation;

        private SoundManager.ISoundEffectInstance _hitSound;

        void Start()
        {
            // The base field of view and hand rotation are captured before ClearShake, which
            // restores them.
            _normalFOV = cameraController.Camera.fieldOfView;
            _normalHandsRotation = handsShakeCenter.localRotation;
            _onFire = false;
            ClearShake();
            GameplayController.PlayerController.Protagonist.destructible.receiveDamageEvent += UnitRecievedDamage;

            _hitSound = SoundManager.SoundManager.Instance.GetEffectInstance(hitSound);
        }

        private void UnitRecievedDamage(Destructible.Destructible destructible, Destructible.IWeapon weapon, Destructible.DamageDescription damage, Destructible.Hitable hitable)
        {
            if (damage == null)
            {
                return;
            }

            bool explosion = damage is Destructible.ExplosiveDamageDescription;
            // An explosion always restarts the shake, while other damage restarts it only when no
            // explosion shake is running, so ordinary hits never cut an explosion shake short. The
            // hit sound plays for every damage that is not null.
            if (explosion || !_onExplosion)
            {
                _onExplosion = explosion;
                _shakeTime = 0;
                _onFire = true;
                _currentShake = GetNewShake(explosion);
            }

            _hitSound.Play();
        }

        private void ClearShake()
        {
            shakeCenter.localPosition = Vector3.zero;
            shakeCenter.localRotation = Quaternion.identity;
            handsShakeCenter.localRotation = _normalHandsRotation;
            cameraController.Camera.fieldOfView = _normalFOV;
            _lastRollDelta = 0f;
            _lastXDelta = 0f;
            _lastYDelta = 0f;
            _lastZDelta = 0f;
            _lastFOVDelta = 0f;
            _lastHandsXRotationDelta = 0f;
        }

        void Update()
        {
            if (_onFire && _currentShake != null)
            {
                // Time advances by the real-time delta from Env, not by Time.deltaTime.
                _shakeTime += Env.realTime.Delta;
                if (_shakeTime > _currentShake.length)
                {
                    _onFire = false;
                    _onExplosion = false;
                    // Time is clamped to the end of the shake before ClearShake puts the
                    // transforms and field of view back to rest.
                    _shakeTime = _currentShake.length;
                    ClearShake();
                }
            }
        }

        void LateUpdate()
        {
            // Detects an outside change to the field of view. Example: base 60 and last offset 2
            // read as 62, which matches; if other code set 50, then 50 - 2 is not 60, so 50
            // becomes the new base.
            if (!_normalFOV.Equals(cameraController.Camera.fieldOfView - _lastFOVDelta))
            {
                _normalFOV = cameraController.Camera.fieldOfView;
            }

            if (_currentShake != null)
            {
                float rollDelta = GetRollDelta();
                float xDelta = GetXDelta();
                float yDelta = GetYDelta();
                float zDelta = GetZDelta();
                float fOVDelta = GetFOVDelta();
                float handsXDelta = GetHandsXRotationDelta();
                
                // Only the change since the last frame is applied, so the offset added to
                // shakeCenter always equals the current curve value.
                shakeCenter.localPosition += shakeCenter.right * (xDelta - _lastXDelta);
                shakeCenter.localPosition += shakeCenter.up * (yDelta - _lastYDelta);
                shakeCenter.localPosition += shakeCenter.forward * (zDelta - _lastZDelta);
                shakeCenter.Rotate(Vector3.forward, rollDelta - _lastRollDelta);
                handsShakeCenter.Rotate(Vector3.right, handsXDelta - _lastHandsXRotationDelta);
                // Field of view is set absolutely from the base instead of by difference, which
                // the outside-change check above relies on.
                cameraController.Camera.fieldOfView = _normalFOV + fOVDelta;

                _lastRollDelta = rollDelta;
                _lastXDelta = xDelta;
                _lastYDelta = yDelta;
                _lastZDelta = zDelta;
                _lastFOVDelta = fOVDelta;
                _lastHandsXRotationDelta = handsXDelta;
            }
        }

        private float GetRollDelta()
        {
            float rollDelta = 0;
            if (_currentShake != null)
            {
                rollDelta = _currentShake.rollCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return rollDelta;
        }

        private float GetHandsXRotationDelta()
        {
            float rotationDelta = 0f;
            // Hands are tilted only outside third-person view; in third person this returns 0,
            // which moves the hands back by the last applied value.
            if (_currentShake != null && viewController.GetView() != ViewType.ThirdPerson)
            {
                rotationDelta = _currentShake.handsXRotationCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return rotationDelta;
        }

        private float GetXDelta()
        {
            float xDelta = 0;
            if (_currentShake != null)
            {
                xDelta = _currentShake.xCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return xDelta;
        }

        private float GetYDelta()
        {
            float yDelta = 0;
            if (_currentShake != null)
            {
                yDelta = _currentShake.yCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return yDelta;
        }

        private float GetZDelta()
        {
            float zDelta = 0;
            if (_currentShake != null)
            {
                zDelta = _currentShake.zCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return zDelta;
        }

        private float GetFOVDelta()
        {
            float fOVDelta = 0;
            if (_currentShake != null)
            {
                fOVDelta = _currentShake.fovCurve.Evaluate(_shakeTime / _currentShake.length);
            }
            return fOVDelta;
        }

        private ShakeSettings GetNewShake(bool explosion)
        {
            ClearShake();
            // ClearShake runs first so the new shake starts from the rest pose. Explosion damage
            // picks a random entry from explosionShake and other damage from fireShake; if the
            // matching list is null or empty the result is null, and Update and LateUpdate then
            // apply no shake. Random.Range with integer bounds excludes the upper bound, so the
            // index is always in range.
            return fireShake != null && fireShake.Count > 0 && !explosion || explosionShake != null && explosionShake.Count > 0 && explosion != false
                ? explosion != true ? fireShake[UnityEngine.Random.Range(0, fireShake.Count)] : explosionShake[UnityEngine.Random.Range(0, explosionShake.Count)]
                : null;
        }
    }
}
