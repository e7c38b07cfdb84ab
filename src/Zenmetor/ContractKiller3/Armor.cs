/*
 * Tracks the wear of one armor piece. The constructor reads maximum durability and damage
 * reduction from reference data, using the ArmorData id. While durability remains, ModifyDamage
 * counts a hit on the shared ArmorData and on a local counter, reports it to analytics, and
 * returns a copy of the damage with plain and cover damage reduced. Durability comes from
 * ArmorData.SufferedDamage, so it follows that data object.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Armor : IArmor
    {
        private ArmorData _data;
        private float _sufferedDamage;
        private float _maxDurability;
        private float _damageReduce;

        public Armor(ArmorData data)
        {
            // With null data or no reference entry, the maximum durability stays 0, so hits are
            // usually passed through unchanged.
            if (data == null)
                return;

            _data = data;
            var refData = Env.play.reference.Get<ArmorRef>(_data.Id);

            if (refData == null)
                return;

            _maxDurability = refData.durability;
            _damageReduce = refData.damage_reduction;
            _sufferedDamage = 0;
        }

        public virtual DamageDescription ModifyDamage(DamageDescription damage)
        {
            //we havent lost our armor yet, it will prevent us from receiving damage
            if (GetDurability() > 0)
            {
                // Each hit costs one point whatever its size, so durability 3 absorbs three hits.
                _data.SufferedDamage++;
                _sufferedDamage++;

                if (GetDurability() >= 0)
                {
                    Env.gameAnalytics.OnArmorDamaged();
                }

                //and it will reduce damage received
                damage = new DamageDescription(Mathf.Clamp(damage.damage * (1 - _damageReduce), 0, damage.damage)
                                             , damage.human_multiplier
                                             , damage.turrets_multiplier
                                             , damage.explosives_multiplier
                                             , Mathf.Clamp(damage.cover_damage * (1 - _damageReduce), 0, damage.cover_damage)
                                             , damage.stun
                                             , damage.critical
                                             , null);
            }
            
            return damage;
        }

        public float GetMaxDurability()
        {
            return _maxDurability;
        }

        public float GetDurability()
        {
            // This reads the count stored in the data, so hits recorded before this Armor was
            // created also count.
            return this._data == null ? 0 : _maxDurability - this._data.SufferedDamage;
        }

        public float GetSufferedDamage()
        {
            return _sufferedDamage;
        }

        public ArmorData GetArmor()
        {
            return _data;
        }
    }
}
