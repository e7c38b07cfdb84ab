/*
 * Upgrade ref that adds a bot index; a static helper returns the upgrades with a positive
 * bot_index, ordered by that index.
 */
namespace Zenmetor.ContractKiller3.Model
{
    using System;
    using System.Collections.Generic;

    public class BaseUpgradeRef : UpgradeRef
    {
        public int bot_index;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
        }

        public static List<BaseUpgradeRef> GetAllUpgradesForBots(IReference reference)
        {
            // List.FindAll returns a new list, so the sort below does not reorder the list held by
            // the reference. Entries with bot_index 0 or below are left out.
            List<BaseUpgradeRef> upgradesForBots = reference.GetAll<BaseUpgradeRef>().FindAll(u => u.bot_index > 0);
            // Ascending by bot_index. List.Sort is not stable, so entries with equal indexes can
            // come out in any order.
            upgradesForBots.Sort((up1, up2) => up1.bot_index.CompareTo(up2.bot_index));

            return upgradesForBots;
        }
    }
}
