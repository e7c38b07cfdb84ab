/*
 * Fires projectiles prepared by the ThrowableWeapon registered for the descriptor's consumable
 * type, with ammo handled by an AmmoConsumableProvider. SetDescriptor must run first, since it
 * stores the throw settings, builds the provider and looks up that weapon. Each shot places the
 * object at a camera-relative point and throws it along dir.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class PlayerConsumableAmmoWeapon : PlayerWeapon
    {
        private ThrowableWeapon _consumableWeapon;

        /// <summary>
        /// Spawn offsets along the camera's forward, right and up axes. The defaults put the point
        /// 1 unit ahead of the camera, 0.2 to the right and 0.1 below.
        /// </summary>
        public float forwardFireDummyOffset = 1.0f;

        public float rightFireDummyOffset = 0.2f;

        public float upFireDummyOffset = -0.1f;
            
        public float throwing_object_lifetime { get; private set; }

        public float throw_strength { get; private set; }
                
        public override void SetDescriptor(PlayerWeaponDescriptor descriptor)
        {
            base.SetDescriptor(descriptor);
            this.throwing_object_lifetime = descriptor.throwing_object_lifetime;
            this.throw_strength = descriptor.throw_strength;
            bool infinite = false;
            // Ammo is never infinite here; the third argument is true only when clip_size is 0.
            this._ammoProvider = new AmmoConsumableProvider(descriptor.clip_size, infinite, descriptor.clip_size == 0, descriptor.consumableType);
            this._consumableWeapon = GameplayController.PlayerController.ConsumableWeaponController.GetPlayerWeapon(descriptor.consumableType);
        }
        
        public override void MakeShot(Vector3 dir, float damageMultiplier)
        {
            ThrowableObject throwableObject = this._consumableWeapon.PrepareThrowableObject();
            Transform cameraTransform = GameplayController.PlayerController.PlayerCameraController.Camera.transform;
            // Placed with no parent at a world point built from the camera offsets, facing dir;
            // the firing dummy is not used.
            throwableObject.AttachTo(null, cameraTransform.position + cameraTransform.forward * forwardFireDummyOffset + cameraTransform.right * rightFireDummyOffset + cameraTransform.up * upFireDummyOffset, Quaternion.LookRotation(dir));
            throwableObject.Throw(dir, null, this.throw_strength, this.throwing_object_lifetime);
            this.OccureShot();
            if (this.CanPlayMuzzleEffect() && this.muzzleEffect != null)
            {
                this.muzzleEffect.Play(this.visualPosition, dir, 1f);
            }
        }
    }
}
