/*
 * Static store helpers that answer whether an item can be obtained in endless mode or through PVP
 * duel drops. They also find the endless mission open in the current normal chapter and pick a
 * store weapon to recommend for a mission. All state is read through Env.play.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using Services;

namespace Zenmetor.ContractKiller3
{
    public class StoreUtils
    {
        /// <summary>
        /// These properties read Env.play again on every access instead of caching it.
        /// </summary>
        static IClientRuntimeReference reference => play.reference;
        static Play play => Env.play;
        static EndlessModeRules endlessModeRules => play.rules.GetEndlessModeRules();

        /// <summary>
        /// True if any reward lists itemId among its store items.
        /// </summary>
        static bool HasItemInRewards(IList<ScoreRewardRef> rewards, InternedString itemId)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                var reward =  rewards[i];
                for (int j = 0; j < reward.storeItems.Count; j++)
                {
                    var refId = reward.storeItems[j];
                    if (refId == itemId)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks in order: no endless mode gives false; then early-unlock skins, the mode's
        /// rewards, and finally the chase-item rewards when present.
        /// </summary>
        public static bool IsItemInEndlessMode(StoreItemRef item, System.DateTime now)
        {
            var modeRef = endlessModeRules.GetModeRef();
            if (modeRef == null)
                return false;

            if (endlessModeRules.IsEarlyUnlockActive(now) && endlessModeRules.consts.unlockSkins.Contains(item.item.id))
                return true;

            if (HasItemInRewards(modeRef.rewards, item.item.id))
                return true;

            if (modeRef.chaseItems != null)
                if (HasItemInRewards(modeRef.chaseItems.rewards, item.item.id))
                    return true;

            return false;
        }

        public static bool IsDroppedInPVP(StoreItemRef item, IEnumerable<DropRef> possibleDrops = null)
        {
            // Without a supplied list, the duel drop list is used; drops are matched by item id.
            if (possibleDrops == null)
                possibleDrops = play.GetPossibleDropForDuel();

            foreach (var drop in possibleDrops)
            {
                if (drop.storeItem.item.id == item.item.id)
                {
                    return true;
                }                
            }
            return false;
        }

        static ChapterRef GetCurrentNormalChapter()
        {
            // Picks the lowest-order visible non-elite chapter that is not completed, or the last
            // one when all are done. Last throws if no such chapter exists.
            var chapters = Env.play.reference.GetAll<ChapterRef>().Where(c => !c.hidden && !c.elite)
                .OrderBy(c => c.order);
            var currentNormalChapter = chapters.FirstOrDefault(c => !Env.play.IsChapterCompleted(c)) ?? chapters.Last();
            return currentNormalChapter;
        }

        public static MissionRef GetEndlessMissionFromChapter()
        {
            var chapter = GetCurrentNormalChapter();

            // Returns the chapter's endless mission whose parent list is non-empty and fully
            // completed, or null.
            var endlessMission = Env.play.reference.GetAll<MissionRef>().FirstOrDefault(m =>
                m.chapter_id == chapter.id
                && m.mission_type == MissionType.endless
                && m.Parents.Count > 0
                && m.Parents.TrueForAll(p => Env.play.rules.IsMissionCompleted(p.id)));
            return endlessMission;
        }

        public static void RedirectToEndless(MissionRef mission)
        {
            // A null mission is ignored, so the result of GetEndlessMissionFromChapter can be
            // passed straight in.
            if (mission == null)
                return;
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>(s => s.SelectMissionAfterReorganization(mission));
        }

        public static StoreItemRef FindRecommendedWeaponForMission(MissionRef mission, string categoryId)
        {
            var storeItems = Env.play.GetOrderedStoreItemsInStore();

            // Returns the first store item, in store order, that passes the recommendation check,
            // or null.
            var foundItem = storeItems.FirstOrDefault(i => IsRecommendedWeaponForMission(mission, categoryId, i));
            return foundItem;
        }
        /// <summary>
        /// Rejects items that appear only in crafting, belong to another category, or are not
        /// player weapons. Elite missions need the weapon's whole-star tier to equal the chapter's
        /// required tier; stars 3.5 against 3.0 both floor to 3 and pass. Normal missions need the
        /// tier allowed and either the current or the fully upgraded power to reach the
        /// requirement; with 100 required, a power of 80 and a max of 120 is valid.
        /// </summary>
        static bool IsRecommendedWeaponForMission(MissionRef mission, string categoryId, StoreItemRef item)
        {
            if (item.visibilityType == StoreItemVisibilityType.ONLY_IN_CRAFT)
                return false;

            if (item.Get_category_id() != (InternedString)categoryId)
                return false;

            var playerWeaponRef = item.item as PlayerWeaponRef;
            if (playerWeaponRef == null)
                return false;

            if (mission.IsElite)
            {
                if ((int)System.Math.Floor(playerWeaponRef.stars) !=
                    (int)System.Math.Floor(mission.chapter_ref.requiredEliteWeaponTier))
                    return false;
            }
            else
            {
                if (!play.rules.IsWeaponAvailableOnMissionByTier(mission, playerWeaponRef))
                    return false;
                var weaponPower = playerWeaponRef.power;
                var weaponUpgradePower = Env.play.GetMaxWeaponPower(playerWeaponRef);
                var weaponPowerIsValid = weaponPower >= mission.weapon_power_required
                                         || weaponUpgradePower >= mission.weapon_power_required;
                if (!weaponPowerIsValid)
                    return false;
            }

            // Items hidden in the store are rejected even when every other check passes.
            if (Env.play.IsHiddenInStore(item))
                return false;

            return true;
        }
    }
}
