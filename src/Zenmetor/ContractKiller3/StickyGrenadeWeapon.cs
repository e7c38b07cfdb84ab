/*
 * Grenade weapon whose throwables stick: Init reads the sticky sound id from a
 * StickyGrenadeWeaponRef, and each prepared throwable has its StickEvent routed to OnStick, which
 * plays that sound where the grenade stuck.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class StickyGrenadeWeapon : GrenadeWeapon
    {
        private string _stickySoundId;

        public override void Init(GrenadeWeaponRef weaponRef, Unit unit, ThrowableWeaponSounds sounds)
        {
            base.Init(weaponRef, unit, sounds);
            // The as-cast requires weaponRef to be a StickyGrenadeWeaponRef; any other type yields
            // null and the field read throws.
            _stickySoundId = (weaponRef as StickyGrenadeWeaponRef).sticky_sound_id;
        }


        public override ThrowableObject PrepareThrowableObject()
        {
            ThrowableObject throwableObject = base.PrepareThrowableObject();
            (throwableObject as StickyGrenadeThrowableObject).StickEvent += this.OnStick;
            return throwableObject;
        }

        public void OnStick(StickyGrenadeThrowableObject grenade)
        {
            _throwableSounds.Play(_stickySoundId, grenade.transform.position);
        }
    }
}
