/*
 * Abstract base for support-drone weapons, built on AmmoWeapon. SupportDrone calls Init with the
 * weapon's reference and its XP-derived level, sets the owner, and later calls SetInitialColdown
 * each time the drone activates. The remaining members let the drone's AI see whether the weapon
 * is ready, aim it, fire it at a point or a unit, and apply bonus effects.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class ISupportDroneWeapon : AmmoWeapon
    {
        // Поля :

        /* prop_start */

        public abstract bool Available
        {
            get;
        }
        
        /* prop_end */

        //--------------------------------------------------------------
        // Методы :

        /* methods_start */
 
        public abstract void SetInitialColdown();

        /// <summary>
        /// Called once by SupportDrone right after the weapon prefab is instantiated and placed in
        /// its slot.
        /// </summary>
        public abstract void Init(SupportDroneWeaponRef weapon, SupportDroneWeaponLevelRef lvl);
        public abstract void MakeShotToTarget(Vector3 target, float damageMultiplier = 1f);
        public abstract void MakeShotToUnit(Unit target, float damageMultiplier = 1f);
        /// <summary>
        /// Returns a cosine, so a larger value means a narrower aiming cone.
        /// </summary>
        public abstract float GetMinTargetingAngleCos();
        public abstract DroneWeaponType GetWeaponType();
        
        public abstract void ApplyBonusEffect(float effect);
        
        /* methods_end */

    }
}
