/*
 * Launches a throwable object, draws its predicted ballistic path, and on impact damages units and
 * explosive actors within a radius. Awake builds the trajectory line and subscribes to
 * weapon-change, view-change and final-sequence messages. SetDescriptor must run before any shot,
 * since it fills the throw strength, lifetime, radius and explosion sound. LateUpdate recomputes
 * the trajectory every frame, and MakeShot passes those points to grenade-type objects. The shared
 * flag _canShowTrajectory, set by view changes, gates when the message handlers show the line, and
 * OnCollision runs when a thrown object reports reaching its destination.
 */
using Zenmetor.Actor;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GrenadeLauncherPlayerWeapon : PlayerWeapon, Message.ISubscriber, MessageFinalSequence.ISubscriber, MessagePlayerWeaponChangeFinished.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber, MessageViewChangeFinished.ISubscriber, MessageViewChangeStarted.ISubscriber, IWeaponWithHidableCrosshair
    {
        /// <summary>
        /// Resource name loaded when no prefab is assigned on the component.
        /// </summary>
        private const string TRAJECTORY_PREFAB_NAME = "BallisticTrajectoryOrientedLine";

        public BallisticTrajectory ballisticTrajectoryPrefab;

        private BallisticTrajectory _trajectory;

        /// <summary>
        /// Set from the last view change (true only for first-person) and cleared by the final
        /// sequence; weapon-change handlers check it before showing the line.
        /// </summary>
        private bool _canShowTrajectory;

        /// <summary>
        /// Created in SetDescriptor only when a sound id is given, and disposed in OnDestroy.
        /// </summary>
        private ISoundEffect _explosionSound;

        public string explosion_sound_id { get; private set; }

        public float explosion_radius { get; private set; }

        public string throwing_object_path { get; private set; }

        public float throwing_object_lifetime { get; private set; }

        public float throw_strength { get; private set; }
        
        /// <summary>
        /// The interface property and the public field share one value, so crosshair visibility can
        /// be set from either side.
        /// </summary>
        public bool crosshairIsVisible { get { return withCrosshair; } set { withCrosshair = value; } }
        public bool withCrosshair = false;

        protected override void Awake()
        {
            base.Awake();
            if (ballisticTrajectoryPrefab != null)
            {
                this._trajectory = Utils.Instantiate(ballisticTrajectoryPrefab.gameObject).GetComponent<BallisticTrajectory>();
            }
            else
            {
                this._trajectory = BallisticTrajectory.Load(TRAJECTORY_PREFAB_NAME);
            }

            // Only the normalized-line variant is handed the player camera and the first-person
            // camera.
            if (this._trajectory is BallisticTrajectoryLineNormalized)
            {
                (this._trajectory as BallisticTrajectoryLineNormalized).SetDrawingCameras(GameplayController.PlayerController.PlayerCameraController.Camera, GameplayController.PlayerController.FirstPersonCamera);
            }

            // Each subscription here has a matching unsubscription in OnDestroy, so a new message
            // interface needs both.
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessageViewChangeFinished>().Unsubscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
            // Stays null when the descriptor had no sound id.
            if (this._explosionSound != null)
            {
                this._explosionSound.Dispose();
            }
        }

        protected void LateUpdate()
        {
            // Runs every frame, even while the line is hidden, so _trajectory.positions is current
            // when MakeShot reads it. The start velocity is the main camera's forward scaled by
            // throw_strength: a strength of 20 gives a speed of 20 along the view direction.
            this._trajectory.UpdateTrajectory(bulletDummyTransform.position, Camera.main.transform.forward * this.throw_strength);
        }

        public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            base.SetDescriptor(descriptor);
            // A null or empty id leaves _explosionSound unset, so the explosion is silent.
            this.explosion_sound_id = (string)descriptor.explosion_sound_id;
            if (!string.IsNullOrEmpty(this.explosion_sound_id))
            {
                this._explosionSound = SoundManager.SoundManager.Instance.GetEffect(this.explosion_sound_id);
            }
            this.explosion_radius = descriptor.explosion_radius;
            this.throwing_object_path = descriptor.throwing_object_path;
            this.throwing_object_lifetime = descriptor.throwing_object_lifetime;
            this.throw_strength = descriptor.throw_strength;
        }

        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            ThrowableObject throwableObject = ThrowableObject.Create(this.throwing_object_path);
            // This is the only hook into the object's flight; all explosion handling happens in
            // OnCollision.
            throwableObject.ReachedDestinationEvent += new System.Action<ThrowableObject>(this.OnCollision);
            // Attaching with zero offset and identity rotation, then detaching, starts the object
            // from the firing dummy's position.
            throwableObject.AttachTo(this._firingDummy, Vector3.zero, Quaternion.identity);
            throwableObject.Detach();
            // Grenades also receive the precomputed trajectory points; any other throwable gets
            // only direction, strength and lifetime.
            GrenadeThrowableObject grenade = throwableObject as GrenadeThrowableObject;
            if (grenade != null)
            {
                grenade.Throw(dir, null, this.throw_strength, this.throwing_object_lifetime, this._trajectory.positions);
            }
            else
            {
                throwableObject.Throw(dir, null, this.throw_strength, this.throwing_object_lifetime);
            }
            OccureShot();
            if (CanPlayMuzzleEffect() && muzzleEffect != null)
            {
                muzzleEffect.Play(visualPosition, dir, 1f);
            }
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
            // Hiding the weapon also hides the line, but Show does not bring it back; the message
            // handlers do that.
            this._trajectory.Hide();
        }

        public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
        {
            // Hides the line when another weapon is involved or the view is not first-person. If
            // this weapon is involved in first-person view, the line stays.
            if (weapon != this || !this._canShowTrajectory)
            {
                this._trajectory.Hide();
            }
        }

        public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
        {
            if (weapon == this && this._canShowTrajectory)
            {
                this._trajectory.Show();
            }
        }

        public override void OnViewChangeStarted(ViewType viewType)
        {
            base.OnViewChangeStarted(viewType);
            // Leaving first-person hides the line as soon as the change starts. Showing it waits
            // for OnViewChangeFinished.
            if (viewType != ViewType.FirstPerson)
            {
                this._trajectory.Hide();
            }
            this._canShowTrajectory = (viewType == ViewType.FirstPerson);
        }

        public override void OnViewChangeFinished(ViewType viewType)
        {
            base.OnViewChangeFinished(viewType);
            // The line is shown only if this weapon is the one currently held.
            if (viewType == ViewType.FirstPerson && GameplayController.PlayerController.WeaponController.CurrentWeapon == this)
            {
                this._trajectory.Show();
            }
            this._canShowTrajectory = (viewType == ViewType.FirstPerson);
        }

        private void OnCollision(ThrowableObject throwable)
        {
            // Units are taken from the owner's current room, so owner must be a Unit with a room
            // behaviour.
            List<Unit> unitsInRadius = (owner as Unit).roomBehaviour.CurrentRoom.UnitController.GetUnitsInRadius(throwable.transform.position, this.explosion_radius);
            foreach (Unit unit in unitsInRadius)
            {
                this.Damage(unit.destructible, 0f, unit.transform.position);
            }
            // A radius of 0 skips the object search, although units were still queried with that
            // radius.
            if (this.explosion_radius > 0f)
            {
                GameObject[] objectsInRadius = Utils.GetObjectsInRadius(this.explosion_radius, throwable.transform.position);
                if (objectsInRadius.Length > 0)
                {
                    // Maps each object to its Hitable and keeps those with a destructible. It then
                    // looks for an ExplosiveActor on the destructible's transform, and each actor
                    // found takes the weapon's full _damage.
                    ExplosiveActor[] explosiveActors = (from actor in from obj in objectsInRadius
                                                            select obj.transform.GetComponent<Hitable>()
                                                            where actor != null && actor.destructible != null
                                                            select actor into actor
                                                            select actor.destructible.transform.GetComponent<ExplosiveActor>() into actor
                                                            where actor != null
                                                            select actor).ToArray<ExplosiveActor>();
                    for (int i = 0; i < explosiveActors.Length; i++)
                    {
                        ExplosiveActor explosiveActor = explosiveActors[i];
                        explosiveActor.destructible.ReceiveDamage(this, this._damage, explosiveActor.destructible);
                    }
                }
            }
            if (this._explosionSound != null)
            {
                this._explosionSound.Play(throwable.transform.position);
            }
            // Sent after damage and sound, whether or not anything was hit.
            GameMessenger.Get<MessageExplosionOccured>().Send();
        }

        public void OnFinalSequence(MessageFinalSequence.Type messageType)
        {
            // With the flag cleared, weapon-change handlers no longer show the line, until a later
            // view change sets it again.
            this._canShowTrajectory = false;
            this._trajectory.Hide();
        }
    }
}
