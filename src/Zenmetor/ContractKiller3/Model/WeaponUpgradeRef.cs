/*
 * Weapon upgrade node. Caching registers it with the item named by upgradable_item_id: as an
 * upgrade of a weapon upgrade entity, as a custom upgrade of a player weapon, or both. The
 * requirements lookup prefers an entry for this item and tier, and falls back to a tier entry with
 * no item id. UpdateLevelLinks gives nodes without explicit parents a parent from the same item
 * and parameter, so it needs the full upgrade list after caching.
 */
namespace Zenmetor.ContractKiller3.Model
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class WeaponUpgradeRef : UpgradeRef
    {
        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // Each cast yields null for a non-matching type, so an id matching neither type
            // registers nothing.
            EntityRef weaponRef = reference.Find<EntityRef>(upgradable_item_id);
            WeaponUpgradeEntityRef weaponUpgrade = weaponRef as WeaponUpgradeEntityRef;
            PlayerWeaponRef playerWeapon = weaponRef as PlayerWeaponRef;
            if (weaponUpgrade != null)
            {
                weaponUpgrade.AddUpgrade(this);
            }
            if (playerWeapon != null)
            {
                playerWeapon.AddCustomUpgrade(this);
            }
        }

        public override UpgradeRequirementsRef GetUpgradeRequirements()
        {
            if (_requirements == null)
            {
                List<WeaponUpgradeRequirementsRef> weaponUpgradeRequirementsRefs =
                    reference.GetAll<WeaponUpgradeRequirementsRef>();
                _requirements = weaponUpgradeRequirementsRefs
                    .Find(r => (r.upgradable_item_id == upgradable_item_id) && (r.upgrade_tier == tier));
                // Fallback shared by all weapons: an entry with an empty item id and the same
                // tier.
                if (_requirements == null)
                    _requirements = weaponUpgradeRequirementsRefs
                        .Find(r => string.IsNullOrEmpty(r.upgradable_item_id) && (r.upgrade_tier == tier));
            }

            return _requirements;
        }

        public void UpdateLevelLinks(List<WeaponUpgradeRef> upgrades)
        {
            // Level 0 of tier 1 is the root and gets no parent.
            if (level == 0 && tier == 1)//first level, first tier
            {
                return;
            }

            // Nodes already linked through parent ids keep those links.
            if (_parents.Count != 0)
            {
                return;
            }

            WeaponUpgradeRef parentWeaponUpgrade = GetParentWeaponUpgrade(upgrades);

            if (parentWeaponUpgrade != null)
            {
                parentWeaponUpgrade._children.Add(this);
                _parents.Add(parentWeaponUpgrade);
            }
        }

        private WeaponUpgradeRef GetParentWeaponUpgrade(List<WeaponUpgradeRef> upgrades)
        {
            if (level == 0)
            {
                // Level 0 takes the highest level of the previous tier. If tier 1 has levels 0 to
                // 4, level 0 of tier 2 gets level 4. On equal levels the first in list order wins.
                List<WeaponUpgradeRef> parentLevels = upgrades.FindAll(r =>
                    r.tier == tier - 1 &&
                    r.parameter_id == parameter_id &&
                    r.upgradable_item_id.Equals(upgradable_item_id));
                WeaponUpgradeRef parentLevel = null;
                for (int i = 0; i < parentLevels.Count; i++)
                {
                    if (parentLevel == null || parentLevel.level < parentLevels[i].level)
                        parentLevel = parentLevels[i];
                }

                return parentLevel;
            }

            // Otherwise the parent is level minus 1 in the same tier, first match in list order.
            // No match returns null, and no link is made.
            return upgrades.Find(r =>
                (r.level == level - 1) &&
                (r.tier == tier) &&
                (r.parameter_id == parameter_id) &&
                (r.upgradable_item_id.Equals(upgradable_item_id)));
        }
    }
}
