/*
 * Runs a car that breaks apart piece by piece. Awake makes every rigidbody kinematic, and Activate
 * later wakes the physics, stops the car's parts from colliding with each other, and starts the
 * emergency lights and alarm. Each hit then goes through ReceiveDamage, which lets the base class
 * update hp and then wears down wheels, windows, door locks and headlights: every part on an
 * explosive hit, only the struck part on any other hit. When the base reports Destructed, Explode
 * drains the remaining part hit points, swaps in the destroyed model and schedules
 * OnAfterExplosion. _isExploded is shared with Update so that the lights stay off after the
 * explosion.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Part arrays are walked by index in every damage path, so none of their entries may be null,
    /// except headlights, which are null-checked.
    /// </summary>
    public class DestructibleCar : Destructible.Destructible
    {
        #region Public members

        public GameObject chassis;
        public Door[] doors;
        public Window[] windows;
        public Wheel[] wheels;
        public GameObject[] headlights;
        public GameObject emergencyLights;
        public GameObject baseModel;
        public GameObject destroyedModel;
        public GameObject lampsModel;

        public GameObject fxEngineSmokePrefab;

        /// <summary>
        /// Read-only view of the hp value kept by the base class.
        /// </summary>
        public float hitPoints
        {
            get
            {
                return hp;
            }
        }

        #endregion

        #region Private members

        private const float StartupDrag = 25f;
        private const float StartupDragDuration = 2f;

        [Serializable]
        public class Window
        {
            // Amount of damage required to break the window.
            public int hitPoints;
            public GameObject unbroken;
            public GameObject broken;
        }

        [Serializable]
        public class Wheel
        {
            // Amount of damage required to destroy the wheel.
            public int hitPoints;
            public GameObject gameObject;
        }

        [Serializable]
        public class Door
        {
            // Amount of damage required to destroy the door's lock.
            public int lockHitPoints;
            /// <summary>
            /// Added to the hinge's min limit once the lock breaks. When both deltas are zero, the
            /// hinge limits are left unchanged.
            /// </summary>
            public float jointMinLimitDelta;
            public float jointMaxLimitDelta;
            public GameObject gameObject;
        }

        /// <summary>
        /// Set once by Explode. Later Explode calls return early, and Update keeps the emergency
        /// lights off.
        /// </summary>
        private bool _isExploded = false;
        /// <summary>
        /// Angular frequency of the emergency light blink, in radians per second. Activate sets it
        /// from the integer Range overload, whose upper bound is exclusive, so it is 10 or 11.
        /// </summary>
        private float _emergencyOmega;
        /// <summary>
        /// Spawned in Activate. Explode or OnDestroy stops and disposes it, and Explode nulls it so
        /// it is not released twice.
        /// </summary>
        private ISoundEffectInstance _iAlarmSound;
        private ISoundEffect _explosionSound;
        /// <summary>
        /// Fetched on the first window break and reused for later breaks. Released in OnDestroy.
        /// </summary>
        private ISoundEffect _windowCrashSound;

        #endregion

        /// <summary>
        /// Makes every pair of enabled colliders under the car ignore each other, so attached parts
        /// don't push each other apart. Each pair is visited in both orders, so n colliders give
        /// n*(n-1) calls.
        /// </summary>
        private void DisableLocalCollisions()
        {
            var colliders = GetComponentsInChildren<Collider>();

            foreach (var collider1 in colliders)
            {
                if (collider1.enabled)
                {
                    foreach (var collider2 in colliders)
                    {
                        if (collider2.enabled && collider1 != collider2)
                        {
                            Physics.IgnoreCollision(collider1, collider2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Disables every collider under the wheel except the wheel's own. Returns true if at least
        /// one such segment collider was found.
        /// </summary>
        private bool DisableConvexColliders(Wheel wheel)
        {
            bool segmentsModified = false;
            var collider1 = wheel.gameObject.collider;

            foreach (var collider2 in wheel.gameObject.GetComponentsInChildren<Collider>())
            {
                if (collider2 != collider1)
                {
                    collider2.enabled = false;
                    segmentsModified = true;
                }
            }

            return segmentsModified;
        }

        /// <summary>
        /// Counterpart of DisableConvexColliders. Explode uses a true result to decide that the
        /// wheel's own collider can be destroyed.
        /// </summary>
        private bool EnableConvexColliders(Wheel wheel)
        {
            bool segmentsModified = false;
            var collider1 = wheel.gameObject.collider;

            foreach (var collider2 in wheel.gameObject.GetComponentsInChildren<Collider>())
            {
                if (collider2 != collider1)
                {
                    collider2.enabled = true;
                    segmentsModified = true;
                }
            }

            return segmentsModified;
        }

        private void DisableAllRigidbodies()
        {
            // The true argument includes inactive children, so bodies under hidden models are
            // frozen too.
            var bodies = transform.GetComponentsInChildren<Rigidbody>(true);

            foreach (var body in bodies)
            {
                body.isKinematic = true;
            }
        }

        /// <summary>
        /// Shows the destroyed model from Awake. Activate hides it again, and Explode shows it for
        /// good.
        /// </summary>
        private void EnableDestroyedModelForBatching()
        {
            if (destroyedModel != null)
            {
                destroyedModel.SetActive(true);
            }
        }

        private void EnableAllRigidbodies()
        {
            var bodies = transform.GetComponentsInChildren<Rigidbody>(true);

            foreach (var body in bodies)
            {
                body.isKinematic = false;
            }
        }

        /// <summary>
        /// Unity Messages.
        /// </summary>

        protected void OnDestroy()
        {
            if (null != _windowCrashSound)
            {
                _windowCrashSound.Dispose();
            }

            if (null != _explosionSound)
            {
                _explosionSound.Dispose();
            }

            if (null != _iAlarmSound)
            {
                // The alarm is stopped before it is disposed.
                _iAlarmSound.Stop();
                _iAlarmSound.Dispose();
            }
        }

        protected override void Awake()
        {
            // Runs after the base setup. The rigidbodies then stay kinematic until Activate is
            // called.
            base.Awake();

            DisableAllRigidbodies();
            EnableDestroyedModelForBatching();
        }

        /// <summary>
        /// Public members.
        /// </summary>

        public void Activate()
        {
            // The order matters: segment colliders are enabled first so DisableLocalCollisions
            // includes them in the ignore pairs, and only then are they disabled again.
            EnableAllRigidbodies();

            foreach (var wheel in wheels)
            {
                EnableConvexColliders(wheel);
            }

            DisableLocalCollisions();

            foreach (var wheel in wheels)
            {
                DisableConvexColliders(wheel);
            }

            _emergencyOmega = UnityEngine.Random.Range(10, 12);

            foreach (var window in windows)
            {
                // Only the broken models are hidden here; the unbroken window models are left as
                // they are.
                window.broken.SetActive(false);
            }

            if (destroyedModel)
            {
                destroyedModel.SetActive(false);
            }

            if (lampsModel)
            {
                lampsModel.SetActive(true);
            }

            if (emergencyLights)
            {
                var projector = emergencyLights.GetComponent<Projector>();
                // Falls back to a Projector on a child when emergencyLights has none itself.
                projector = projector ? projector : emergencyLights.GetComponentInChildren<Projector>();

                if (projector)
                {
                    // Works on a copy of the material, so the light vectors set below change only
                    // this car's projector and not the shared material asset.
                    projector.material = Instantiate(projector.material) as Material;
                    projector.material.SetVector("_LightDir", projector.transform.forward);
                    projector.material.SetVector("_LightPos", projector.transform.position);
                }

                // The alarm starts only when emergencyLights is assigned. The using block disposes
                // the effect handle, while the spawned instance is kept in _iAlarmSound.
                using (var alarmSound = SoundManager.SoundManager.Instance.GetEffect("car_alarm"))
                {
                    _iAlarmSound = alarmSound.SpawnInstance();

                    if (_iAlarmSound != null)
                    {
                        _iAlarmSound.position = transform.position;
                        _iAlarmSound.Play();
                    }
                }
            }
        }

        /// <summary>
        /// Unity Messages.
        /// </summary>

        protected void Update()
        {
            if (emergencyLights)
            {
                // The lights are on while the sine is positive, which is half of each period. With
                // omega 10 the period is 2π/10 ≈ 0.63 s, so they are on for about 0.31 s and off
                // for about 0.31 s.
                bool visible = Mathf.Sin(_emergencyOmega * Time.time) > 0.0f && !_isExploded;

                if (visible)
                {
                    // activeSelf is checked so SetActive is only called when the state actually
                    // flips, not every frame.
                    if (!emergencyLights.activeSelf)
                    {
                        emergencyLights.SetActive(true);
                    }
                }
                else if (emergencyLights.activeSelf)
                {
                    emergencyLights.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hit points may go below zero. Every call made at zero or below shrinks the collider
        /// again, which is why callers only pass damage while hitPoints &gt; 0. For example, a
        /// radius of 0.4 becomes 0.3.
        /// </summary>
        private void DamageWheel(Wheel wheel, int damage)
        {
            wheel.hitPoints -= damage;

            if (wheel.hitPoints <= 0)
            {
                wheel.gameObject.GetComponent<SphereCollider>().radius *= 0.75f;
            }
        }

        /// <summary>
        /// On a break the unbroken model is swapped for the broken one, and the crash sound plays
        /// at the broken model's position.
        /// </summary>
        private void DamageWindow(Window window, int damage)
        {
            window.hitPoints -= damage;

            if (window.hitPoints <= 0)
            {
                window.unbroken.SetActive(false);
                window.broken.SetActive(true);

                if (_windowCrashSound == null)
                {
                    _windowCrashSound = SoundManager.SoundManager.Instance.GetEffect("car_window");
                }

                if (_windowCrashSound != null)
                {
                    _windowCrashSound.Play(window.broken.transform.position);
                }
            }
        }

        /// <summary>
        /// Under full quality, breaking the lock removes the FixedJoint so the door swings on its
        /// hinge, and the hinge limits are widened by the deltas. For example, limits -10..0 with
        /// deltas -60 and 0 become -70..0. Under simple cars the door is hidden instead.
        /// </summary>
        private void DamageDoor(Door door, int damage)
        {
            door.lockHitPoints -= damage;

            if (door.lockHitPoints <= 0)
            {
                if (!Env.qualitySettings.Quality.currentQuality.useSimpleCars)
                {
                    FixedJoint constraint = door.gameObject.GetComponent<FixedJoint>();

                    if (constraint)
                    {
                        Destroy(constraint);
                    }

                    if (door.jointMinLimitDelta != 0.0f || door.jointMaxLimitDelta != 0.0f)
                    {
                        HingeJoint hinge = door.gameObject.GetComponent<HingeJoint>();

                        if (hinge)
                        {
                            JointLimits limits = hinge.limits;
                            limits.min += door.jointMinLimitDelta;
                            limits.max += door.jointMaxLimitDelta;
                            hinge.limits = limits;
                        }
                    }
                }
                else
                {
                    door.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The damage amount is ignored: any hit turns the headlight off.
        /// </summary>
        private void DamageHeadlight(GameObject headlight, int damage)
        {
            if (headlight)
            {
                headlight.SetActive(false);
            }
        }

        private void Explode()
        {
            if (_isExploded)
            {
                return;
            }

            _isExploded = true;

            // Removing the chassis FixedJoint lets the chassis move on its own.
            FixedJoint fixedJoint = chassis.GetComponent<FixedJoint>();

            if (fixedJoint)
            {
                Destroy(fixedJoint);
            }

            // FindChildTransform's result is checked before use, with a fallback below.
            var explosionFXTransform = Utils.FindChildTransform(
                gameObject.transform, "FxExplosion");
            // The explosion sound plays at the FxExplosion child, or at the car itself when no
            // such child is found.
            GameObject explosionFX = explosionFXTransform != null ? explosionFXTransform.gameObject : null;

            if (!explosionFX)
            {
                explosionFX = gameObject;
            }

            if (!Env.qualitySettings.Quality.currentQuality.useSimpleCars)
            {
                for (int i = 0; i < wheels.Length; ++i)
                {
                    if (wheels[i].hitPoints > 0)
                    {
                        // Passing exactly the remaining hit points brings the wheel to zero, so
                        // its collider shrinks only once.
                        DamageWheel(wheels[i], wheels[i].hitPoints);
                    }

                    Joint joint = wheels[i].gameObject.GetComponent<Joint>();

                    if (joint)
                    {
                        // The break force and torque are set to twice the wheel's mass, for
                        // example 40 for a mass of 20, so the wheel can tear off after the blast.
                        joint.breakForce = wheels[i].gameObject.rigidbody.mass * 2.0f;
                        joint.breakTorque = wheels[i].gameObject.rigidbody.mass * 2.0f;
                    }
                }
            }

            for (int i = 0; i < windows.Length; ++i)
            {
                if (windows[i].hitPoints > 0)
                {
                    // Windows and doors are finished in the same way, with damage equal to their
                    // remaining hit points.
                    DamageWindow(windows[i], windows[i].hitPoints);
                }
            }

            for (int i = 0; i < doors.Length; ++i)
            {
                if (doors[i].lockHitPoints > 0)
                {
                    DamageDoor(doors[i], doors[i].lockHitPoints);
                }
            }

            if (!Env.qualitySettings.Quality.currentQuality.useSimpleCars)
            {
                for (int i = 0; i < wheels.Length; ++i)
                {
                    if (EnableConvexColliders(wheels[i]))
                    {
                        // The wheel's own collider is destroyed only when the wheel has segment
                        // colliders to take over.
                        Destroy(wheels[i].gameObject.collider);
                    }
                }
            }

            for (int i = 0; i < headlights.Length; ++i)
            {
                DamageHeadlight(headlights[i], int.MaxValue);
            }

            if (baseModel)
            {
                baseModel.SetActive(false);
            }

            if (destroyedModel)
            {
                destroyedModel.SetActive(true);
            }

            if (lampsModel)
            {
                lampsModel.SetActive(false);
            }

            // Called by name 0.125 s later, so renaming OnAfterExplosion would silently stop the
            // doors from flying off.
            Invoke("OnAfterExplosion", 0.125f);

            _explosionSound = SoundManager.SoundManager.Instance.GetEffect("exx_car");

            if (_explosionSound != null)
            {
                _explosionSound.Play(explosionFX.transform.position);
            }

            if (_iAlarmSound != null)
            {
                _iAlarmSound.Stop();
                _iAlarmSound.Dispose();
                _iAlarmSound = null;
            }

            if (emergencyLights)
            {
                // Setting emergencyLights to null makes Update skip the blink block from now on.
                Destroy(emergencyLights.gameObject);
                emergencyLights = null;
            }
        }

        /// <summary>
        /// Under full quality, removes each door's hinge and spins the door with an impulse torque
        /// in a random direction. Its magnitude is half the door's mass, for example 5 for a mass
        /// of 10.
        /// </summary>
        private void OnAfterExplosion()
        {
            if (!Env.qualitySettings.Quality.currentQuality.useSimpleCars)
            {
                for (int i = 0; i < doors.Length; ++i)
                {
                    HingeJoint hinge = doors[i].gameObject.GetComponent<HingeJoint>();

                    if (hinge)
                    {
                        Destroy(hinge);

                        Vector3 offs = new Vector3(
                            UnityEngine.Random.Range(-1.0f, 1.0f),
                            UnityEngine.Random.Range(-1.0f, 1.0f),
                            UnityEngine.Random.Range(-1.0f, 1.0f));

                        doors[i].gameObject.rigidbody.AddTorque(
                            offs.normalized * doors[i].gameObject.rigidbody.mass * 0.5f, ForceMode.Impulse);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns the smoke once, parented to the FxEngineSmoke child. Clearing the prefab field
        /// makes later calls do nothing. If no such child exists, the prefab is kept and the next
        /// hit tries again.
        /// </summary>
        private void ShowEngineSmoke()
        {
            if (fxEngineSmokePrefab)
            {
                var objFxESTransform = Utils.FindChildTransform(
                    gameObject.transform, "FxEngineSmoke");
                var objFxES = objFxESTransform != null ? objFxESTransform.gameObject : null;
                if (objFxES)
                {
                    var objEngineSmoke = Instantiate(fxEngineSmokePrefab,
                        objFxES.transform.position, objFxES.transform.rotation) as GameObject;

                    objEngineSmoke.transform.parent = objFxES.transform;
                    fxEngineSmokePrefab = null;
                }
            }
        }

        /// <summary>
        /// Destructible class implementation.
        /// </summary>
        public override DamageResult ReceiveDamage(
            Destructible.IWeapon weapon,
            Destructible.DamageDescription damage,
            Destructible.Hitable hitable)
        {
            // The base class updates hp and decides the result first. Part damage follows, and
            // Explode runs last, so the destroyed state is applied after the hit's own part
            // damage.
            DamageResult result = base.ReceiveDamage(weapon, damage, hitable);

            if (damage is Destructible.ExplosiveDamageDescription)
            {
                ExplosiveDamage(damage as Destructible.ExplosiveDamageDescription, hitable);
            }
            else
            {
                ProjectileDamage(damage, hitable);
            }

            if (result == DamageResult.Destructed)
            {
                Explode();
            }

            return result;
        }

        /// <summary>
        /// Projectile damage case.
        /// </summary>
        private void ProjectileDamage(
            Destructible.DamageDescription damage,
            Destructible.Hitable hitable)
        {
            // Matches the hit object to at most one wheel, one window and one door, but to every
            // matching headlight. The amount is explosives_damage truncated to an int.
            int i;
            for (i = 0; i < wheels.Length; ++i)
            {
                if (hitable.gameObject == wheels[i].gameObject)
                {
                    if (wheels[i].hitPoints > 0)
                    {
                        DamageWheel(wheels[i], (int)damage.explosives_damage);
                    }

                    break;
                }
            }

            int j;
            for (j = 0; j < windows.Length; ++j)
            {
                // Only the unbroken model is matched, so a window that is already broken no longer
                // takes hits.
                if (hitable.gameObject == windows[j].unbroken)
                {
                    if (windows[j].hitPoints > 0)
                    {
                        DamageWindow(windows[j], (int)damage.explosives_damage);
                    }

                    break;
                }
            }

            var objT = hitable.transform;
            for (int k = 0; k < doors.Length; ++k)
            {
                if (objT && objT.gameObject == doors[k].gameObject)
                {
                    if (doors[k].lockHitPoints > 0)
                    {
                        DamageDoor(doors[k], (int)damage.explosives_damage);
                    }

                    break;
                }
            }

            for (int l = 0; l < headlights.Length; ++l)
            {
                if (hitable.gameObject == headlights[l])
                {
                    DamageHeadlight(headlights[l], int.MaxValue);
                }
            }

            // Smoke appears once hp drops below two thirds of maxHP, for example below 200 when
            // maxHP is 300.
            if (hp < maxHP * 2.0f / 3.0f)
            {
                ShowEngineSmoke();
            }
        }

        /// <summary>
        /// Explosive damage case.
        /// </summary>
        private void ExplosiveDamage(
            Destructible.ExplosiveDamageDescription damage,
            Destructible.Hitable hitable)
        {
            // Windows and headlights are destroyed outright whatever the blast strength. Doors and
            // wheels take only the truncated explosives_damage.
            for (int i = 0; i < windows.Length; ++i)
            {
                if (windows[i].hitPoints > 0)
                {
                    DamageWindow(windows[i], windows[i].hitPoints);
                }
            }

            for (int i = 0; i < headlights.Length; ++i)
            {
                if (headlights[i])
                {
                    DamageHeadlight(headlights[i], int.MaxValue);
                }
            }

            for (int i = 0; i < doors.Length; ++i)
            {
                if (doors[i].lockHitPoints > 0)
                {
                    DamageDoor(doors[i], (int)damage.explosives_damage);
                }
            }

            for (int i = 0; i < wheels.Length; ++i)
            {
                if (wheels[i].hitPoints > 0)
                {
                    DamageWheel(wheels[i], (int)damage.explosives_damage);
                }
            }

            if (hp < maxHP * 2.0f / 3.0f)
            {
                ShowEngineSmoke();
            }
        }
    }
}
