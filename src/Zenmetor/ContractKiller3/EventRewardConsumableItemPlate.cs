/*
 * Base plate for one reward item inside an event reward layout. Init picks a fill path by item
 * kind: league entries show the league title, and everything else goes through InitConsumable.
 * InitConsumable sets the icon, the localized name and an amount text chosen by item type.
 * InitSpecific then shows one of four frame variants by the single and grand flags, and
 * InitDecorationsColor tints the listed widgets. InitIcon also stores the store item for the
 * details button when a weapon info collider is assigned. Subclasses override Init and reuse these
 * protected steps.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EventRewardConsumableItemPlate : UIElement
    {
        public StoreItemIcon Icon;
        public LabelLocalization Name;
        public LabelLocalization Amount;
        public GameObject LargeGrand;
        public GameObject LargeRegular;
        public GameObject SmallGrand;
        public GameObject SmallRegular;
        public List<UIWidget> ColoredObject;
        public Collider weaponInfoCollider;

        /// <summary>
        /// Uniform scale applied to the icon transform after the icon is set up.
        /// </summary>
        public float ItemScale = 1;

        public virtual void Init(StoreItemRef storeItem, bool single, bool grand, Color? color)
        {
            EntityRef entity = storeItem.item;

            PVPEventLeagueRef league = entity as PVPEventLeagueRef;
            if (league != null)
            {
                InitPVPEventLeagueItem(storeItem, league);
            }
            else
            {
                InitConsumable(storeItem, entity);
            }

            InitSpecific(single, grand);

            InitDecorationsColor(color);
        }

        protected void InitDecorationsColor(Color? color)
        {
            // Nothing is tinted when no color is given or the list is unset.
            if(color.HasValue && ColoredObject != null)
            {
                Color c = color.Value;
                foreach (var o in ColoredObject)
                {
                    // Each widget keeps its own alpha. A widget at alpha 0.5 takes the new RGB and
                    // stays at 0.5, even though c is reused across the loop.
                    c.a = o.color.a;
                    o.color = c;
                }
            }
        }

        /// <summary>
        /// Every path that shows an icon also goes through InitButton, which updates _storeItem.
        /// </summary>
        protected void InitIcon(StoreItemRef storeItem)
        {
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem, null);
            Icon.transform.localScale = Vector3.one*ItemScale;
            InitButton(storeItem);
        }

        protected void InitConsumable(StoreItemRef storeItem, EntityRef item)
        {
            InitIcon(storeItem);

            if (Name != null)
            {
                string name = Strings.GetString(storeItem.Get_lid());
                Name.nonLocalizedText = name;
            }

            if (Amount != null)
            {
                // Armor shows damage reduction times 100, so 0.25 is passed as 25. Currency shows
                // a short-form amount, and vault percents show either a percent or a money amount.
                ArmorRef armor = item as ArmorRef;
                if (armor != null)
                {
                    Amount.nonLocalizedText = Strings.GetParticularStringFormat("Cyan",
                        "LID_ARMOR_DAMAGE", armor.damage_reduction * 100);
                }
                else if(item is CurrencyRef)
                {
                    Amount.nonLocalizedText =  "X " + UIUtil.ToShortString(storeItem.amount);
                }
                else if (item is VaultCurrencyPercentRef)
                {
					VaultCurrencyPercentRef vaultCurrency = item as VaultCurrencyPercentRef;
					if(Env.play.UsePercentStringForVault() == true) {
						// Display like percentage
					    int vaultPercent = (int)(vaultCurrency.percent * 100.0f);
                        Amount.nonLocalizedText = Strings.GetStringFormat("LID_PERCENT_OF_VAULT", vaultPercent);
					} else {
					    // Display like money amount
						long vaultCurrencyAmount = Env.play.rules.GetVaultCurrencyPercentAmount(vaultCurrency);
                        Amount.nonLocalizedText = "X " + UIUtil.ToShortString(vaultCurrencyAmount);
					}
                }
                else
                {
                    // The "n0" format has no decimals and uses the culture's group separators; for
                    // example 12345 becomes "12,345" in an English culture.
                    Amount.nonLocalizedText = "X " + storeItem.amount.ToString("n0");
                }
            }
        }

        protected void InitPVPEventLeagueItem(StoreItemRef storeItem, PVPEventLeagueRef item)
        {
            InitIcon(storeItem);

            if (Name != null)
            {
                // League items leave the name empty and put the league title in the amount label.
                Name.nonLocalizedText = string.Empty;
            }

            if (Amount != null)
            {
                Amount.nonLocalizedText = Strings.GetString(item.lid);
            }
        }

        protected void InitSpecific(bool single, bool grand)
        {
            // Each variant is active for exactly one of the four flag combinations; for example,
            // single and not grand shows only LargeRegular.
            if (LargeGrand != null)
            {
                LargeGrand.SetActive(single && grand);
            }
            if (LargeRegular != null)
            {
                LargeRegular.SetActive(single && !grand);
            }
            if (SmallGrand != null)
            {
                SmallGrand.SetActive(!single && grand);
            }
            if (SmallRegular != null)
            {
                SmallRegular.SetActive(!single && !grand);
            }
        }

        public void OnDetailsTapped()
        {
            // Nothing is stored unless InitButton found a weapon info collider, so taps do nothing
            // then.
            if (_storeItem == null)
            {
                return;
            }
            // The second argument tells the dialog whether the item itself is a player weapon.
            VIPEventWeaponDetailsDialog.Create(_storeItem, _storeItem.item is PlayerWeaponRef);
        }

        private void InitButton(StoreItemRef storeItem)
        {
            _storeItem = null;
            // The item is stored whenever a collider exists, but the collider is enabled only when
            // a related weapon is found for the item.
            if (weaponInfoCollider != null)
            {
                PlayerWeaponRef weapon = Env.play.GetRelatedWeapon(storeItem);
                weaponInfoCollider.enabled = weapon != null;
                _storeItem = storeItem;
            }
        }

        private StoreItemRef _storeItem;
    }
}
