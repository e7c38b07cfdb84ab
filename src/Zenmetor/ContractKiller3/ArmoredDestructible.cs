/*
 * Gives a destructible optional armor. ReceiveDamage drops hits that are ignored or that arrive
 * while the object is invulnerable. Otherwise the damage passes through the armor's ModifyDamage
 * before the base handling.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
    public class ArmoredDestructible : Zenmetor.Destructible.Destructible
    {
        private IArmor _armor;

        public void ApplyArmor(IArmor armor)
        {
            _armor = armor;
        }

        public IArmor GetArmor()
        {
            return _armor;
        }

        public override DamageResult ReceiveDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            // Checking first keeps ignored hits from wearing down the armor.
            if (ignoreDamage || IsInvulnerable())
                return DamageResult.Ignored;

            var newDamage = damage;
            if (_armor != null)
                newDamage = _armor.ModifyDamage(damage);

            return base.ReceiveDamage(weapon, newDamage, hitable);
        }
    }
}
