/*
 * Plate for a tier upgrade on the upgrades screen. It shows either a locked panel with requirement
 * text and the screen's icon, or an available panel whose buy buttons show the store item. Init
 * rebuilds the whole view from the screen's info provider and the game rules, and UpdateView
 * reruns Init with the stored screen and upgrade. Buy presses go through Env.play.TryToBuy and
 * report back to the screen's Buy. A one-shot override set through OverrideButtonHandler takes the
 * next press instead.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(PanelBuyButtons))]
    public class TierUpgradePlate : ITierUpgradePlate, ITutorialButton
    {
        public GameObject AvailableGroup;
        public GameObject LockedGroup;

        public LabelLocalization AvailableTitle;
        public Transform IconOffset;

        public LabelLocalization LockedTitle;
        public LabelLocalization LockedInfo;

        public Transform buyButton;
        public UIWidget focusWidget;

        private PanelBuyButtons _buyButtons;
        private UpgradesScreen _screen;
        private Model.UpgradeRef _upgradeRef;
        private UpgradesIcon _icon;
        private Action _buttonOverride;

        protected float _maxValue;

        public override void Init(UpgradesScreen screen, Model.UpgradeRef upgrade)
        {
            // The buy buttons are fetched and wired only on the first Init; later calls reuse
            // them, so their Init and press handler are set up once.
            if(_buyButtons == null)
            {
                _buyButtons = GetComponent<PanelBuyButtons>();
                _buyButtons.Init(OnBuyButtonPressed);
            }

            _upgradeRef = upgrade;
            _screen = screen;

            // A null upgrade only hides the buttons and returns, leaving the groups and icon as
            // they were.
            if(upgrade == null)
            {
                _buyButtons.HideInstant();
                return;
            }

            if (Env.play.rules.IsUpgradeLocked(screen.infoProvider.Id, upgrade.id))
            {
                AvailableGroup.gameObject.SetActive(false);
                LockedGroup.gameObject.SetActive(true);

                // The title shows the tier one-based, so tier 0 reads as tier 1, while the
                // requirement text gets the raw tier.
                LockedTitle.nonLocalizedText = Localization.Strings.GetStringFormat("LID_BASE_TIER", upgrade.tier + 1);
                LockedInfo.nonLocalizedText = Localization.Strings.GetStringFormat("LID_REQUIRES_ALL_UPGRADES", upgrade.tier);
                
                InitIcon(screen.infoProvider.GetUpgradeIconPath());

                _buyButtons.HideInstant();
            }
            else
            {
                AvailableGroup.gameObject.SetActive(true);
                LockedGroup.gameObject.SetActive(false);

                AvailableTitle.nonLocalizedText = Localization.Strings.GetStringFormat("LID_TIER_BASE_ALL_STATS_INCREASED", upgrade.tier + 1 );

				var item = screen.infoProvider.GetStoreItemForUpgrade(_upgradeRef);
				_buyButtons.UpdateItem( item, screen.infoProvider.GetWatchdogItemId( item, _upgradeRef ) );

                // Passing null destroys any icon left over from the locked state and creates no
                // new one.
                InitIcon(null);

                _buyButtons.Show();

            }
        }


        public override void UpdateView()
        {
            Init(_screen, _upgradeRef);
        }

        public UIWidget GetFocusWidget()
        {
            return focusWidget;
        }

        /// <summary>
        /// The override runs once, in place of the buy, on the next press (a tutorial's).
        /// </summary>
        public void OverrideButtonHandler(Action onButtonPressed)
        {
            _buttonOverride = onButtonPressed;
        }

        public void OnBuyButtonPressed(string currency, long price)
        {
            if (_buttonOverride != null)
            {
                // The field is cleared before the call, so the override runs once even if it leads
                // to another press.
                Action buttonOverride = _buttonOverride;
                _buttonOverride = null;
                buttonOverride();
                return;
            }

			// The store item is looked up again from the rules by upgrade id, and a successful
			// purchase is handed to the screen's Buy together with this upgrade.
			Env.play.TryToBuy( _upgradeRef, _screen.infoProvider.Ref as Model.EntityRef, Env.play.rules.GetStoreItemOf( _upgradeRef.id ), currency, price, true, ( i, c, p, w ) => _screen.Buy( _upgradeRef, i, c, p, w ) );
        }

		private bool IsWeaponUpgrade()
		{
			return _upgradeRef != null && _upgradeRef.parameter_id == Model.UpgradeType.weapon_parameter_evolution_tier;
		}

		/// <summary>
		/// Destroys the current icon, then loads and instantiates a new one only for a non-empty
		/// path, hiding its arrows and placing it under IconOffset.
		/// </summary>
		private void InitIcon(String path)
		{
			if (_icon != null)
			{
				GameObject.Destroy(_icon.gameObject);
			}
			if (!String.IsNullOrEmpty(path))
			{
				_icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
				_icon.ToggleArrows(false);
				Utils.PlaceUnder(_icon.gameObject, IconOffset);
			}
		}
    }
}
