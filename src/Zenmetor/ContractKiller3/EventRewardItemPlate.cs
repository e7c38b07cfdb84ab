/*
 * Reward plate that also handles weapons and early-unlock items. Init tries weapon, then early
 * unlock, then league, and falls back to the consumable path. It then applies the frame and tint
 * like the base class and shows the weapon group only for weapons, the item group otherwise. Last,
 * an overflow helper fits the first object created under the icon.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EventRewardItemPlate : EventRewardConsumableItemPlate
    {
        public GameObject WeaponGroup;
        public LabelLocalization WeaponPower;
        public LabelLocalization WeaponInfo;
        public ItemStarsPlate StarsPlate;
        public GameObject ItemGroup;
        public UIWidgetOverflow IconWidjetOverflow;

        public override void Init(StoreItemRef storeItem, bool single, bool grand, Color? color)
        {
            EntityRef entity = storeItem.item;
			
			PlayerWeaponRef weapon = entity as PlayerWeaponRef;
            // This flag picks the fill path and also chooses which of the two groups is shown
            // after the common steps.
            bool isWeapon = weapon != null;
            if (isWeapon)
            {
                InitWeapon(storeItem, weapon);
            }
            else
            {
                EarlyUnlockItemRef earlyUnlockItem = entity as EarlyUnlockItemRef;
                if(earlyUnlockItem != null)
                {
                    InitEarlyUnlockItem(storeItem, earlyUnlockItem);
                }
                else
                {
                    PVPEventLeagueRef league = entity as PVPEventLeagueRef;
                    if (league != null)
                    {
                        InitPVPEventLeagueItem(storeItem, league);
                    }
                    else
                    {
                        InitConsumable(storeItem, entity);
                    }
                }
            }

            InitSpecific(single, grand);

            InitDecorationsColor(color);

            WeaponGroup.SetActive(isWeapon);
            ItemGroup.SetActive(!isWeapon);

            // Runs only when the icon setup created a child. That first child is registered with
            // the helper before Overflow is called.
            if (Icon.transform.childCount > 0 && IconWidjetOverflow != null)
            {
                // Apply overflow to item icon
                IconWidjetOverflow.FindWidget(Icon.transform.GetChild(0).gameObject);
                IconWidjetOverflow.Overflow();
            }
        }

        private void InitWeapon(StoreItemRef storeItem, PlayerWeaponRef weapon)
        {
            InitIcon(storeItem);

            if (WeaponInfo != null)
            {
                string name = Strings.GetString(weapon.lid);
                string type = Strings.GetString(Env.play.GetWeaponTypeLid(weapon.Get_type()));

                // The weapon name and the localized weapon type go into one formatted label.
                WeaponInfo.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_INFO", name, type);
            }

            if (WeaponPower != null)
            {
                // Power is shown in short form.
                WeaponPower.nonLocalizedText = Strings.GetStringFormat("LID_WEAPON_POWER_DIGIT", UIUtil.ToShortString(weapon.power));
            }

            if(StarsPlate != null)
            {
                // The star count is read from the weapon itself.
                StarsPlate.SetCount(weapon);
            }
        }

        private void InitEarlyUnlockItem(StoreItemRef storeItem, EarlyUnlockItemRef item)
        {
            InitIcon(storeItem);

            if (Name != null)
            {
                string name = Strings.GetString(storeItem.Get_lid());
                Name.nonLocalizedText = name;
            }

            if (Amount != null)
            {
                // The amount label shows the episode title of the chapter the item unlocks, looked
                // up by chapter_id in the reference data.
                ChapterRef unlockedChapter = Env.play.reference.Find<ChapterRef>(item.chapter_id);
                string chapterLid = Strings.GetString(unlockedChapter.lid_episode);
                Amount.nonLocalizedText = chapterLid;
            }
        }
    }
}
