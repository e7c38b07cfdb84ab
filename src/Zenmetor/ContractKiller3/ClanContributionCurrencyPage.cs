/*
 * Lets a clan member pay clan XP with a chosen currency. The first Init builds two maps from the
 * inspector's currencyMap: localized name to CurrencyRef and id to color. It then nulls
 * currencyMap so later calls keep the maps. The filter lists only currencies that can pay for one
 * clan XP, and a chosen entry goes through SetCurrency to recolor and Refresh. Refresh loads the
 * daily limit and today's contribution into the slider; the part above minValue times the limit is
 * the clan XP that HandleSliderChanged prices and Contribute submits.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanContributionCurrencyPage : ClanContributionPage
    {
        [Serializable]
        public struct CurrencyMapItem
        {
            /// <summary>
            /// Arrow color used when this currency is selected.
            /// </summary>
            public string currencyId;
            public Color color;
        }

        [Serializable]
        public struct ColoredWidgetsItem
        {
            /// <summary>
            /// Widgets colored together when contribution availability changes.
            /// </summary>
            public UIWidget[] widgets;
            public Color color;
        }

        public CurrencyMapItem[] currencyMap = new CurrencyMapItem[0];
        public UIPopupList currencyFilter;
        public StepMarkSlider currencySlider;
        public Color defaultCurrencyColor;
        public CurrencyIcon leftIcon;
        public CurrencyIcon rightIcon;
        public UISprite arrows;
        public LabelLocalization currencyLabel;

        public ColoredWidgetsItem[] availableItems = new ColoredWidgetsItem[0];
        public ColoredWidgetsItem[] unavailableItems = new ColoredWidgetsItem[0];

        private string _selectedCurrency;
        /// <summary>
        /// Daily limit in clan XP, loaded by Refresh and used as the slider's full range.
        /// </summary>
        private long _currentMax;
        /// <summary>
        /// Keyed by localized name, because the filter reports the chosen entry's text.
        /// </summary>
        private readonly Dictionary<string, CurrencyRef> _currencyTypesMap = new Dictionary<string, CurrencyRef>();
        private readonly Dictionary<string, CurrencyMapItem> _currencyMapItemsDict = new Dictionary<string, CurrencyMapItem>(); 

        public override void Init(Action<long, bool> cxpChangedCallback)
        {
            base.Init(cxpChangedCallback);
            
            if (_selectedCurrency == null)
            {
                // First Init defaults to the vault currency.
                _selectedCurrency = Env.play.rules.GetCurrencyRules().GetVaultCurrency();
            }

            if (currencyMap != null)
            {
                _currencyMapItemsDict.Clear();
                _currencyTypesMap.Clear();

                for (var i = 0; i < currencyMap.Length; i++) 
                {
                    var item = currencyMap[i];
                    var currencyRef = Env.play.reference.Get<CurrencyRef>(item.currencyId);
                    // Dictionary.Add throws if two entries share an id or a localized name.
                    _currencyMapItemsDict.Add(item.currencyId, item);
                    _currencyTypesMap.Add(Localization.Strings.GetString(currencyRef.lid), currencyRef);
                }

                // Nulled so later Init calls skip the rebuild and keep the maps.
                currencyMap = null;
            }

            InitFilter();
            HandleFilterChanged();
        }

        public override void Deactivate()
        {
            currencyFilter.Close();
            base.Deactivate();
        }

        public void SetCurrency(string currencyType)
        {
            _selectedCurrency = currencyType;
            leftIcon.Init(_selectedCurrency);
            rightIcon.Init(_selectedCurrency);
            CurrencyMapItem currencyMapItem;
            // Arrow color comes from the map, falling back to defaultCurrencyColor.
            arrows.color = _currencyMapItemsDict.TryGetValue(_selectedCurrency, out currencyMapItem)
                ? currencyMapItem.color
                : defaultCurrencyColor;
            Refresh();
        }

        public override string GetPageName()
        {
            return "ClanContributionCurrencyPage";
        }

        public void HandleSliderChanged()
        {
            // Example: minValue 0.3, value 0.55 and a limit of 200 give 0.25 of the limit, so 50
            // clan XP; values below minValue count as 0.
            var percent = Mathf.Clamp01(currencySlider.value - currencySlider.minValue);
            var cxp = (long)Math.Round(percent * _currentMax);
            var payableCurrencyAmount = Env.clan.rules.CalculateCurrencyFromClanXP(_selectedCurrency, cxp);
            var hasEnoughCurrency = Env.play.rules.HasEnoughCurrency(_selectedCurrency, payableCurrencyAmount);

            if (_cxpChangedCallback != null)
            {
                _cxpChangedCallback(cxp, hasEnoughCurrency);
            }

            currencyLabel.nonLocalizedText = UIUtil.ToShortString(payableCurrencyAmount);
            UpdateColoredWidgets(hasEnoughCurrency);
        }

        public void HandleFilterChanged()
        {
            CurrencyRef currencyRef;
            // A filter entry missing from the map leaves the selected currency as it was.
            if (_currencyTypesMap.Count > 0 && _currencyTypesMap.TryGetValue(currencyFilter.value, out currencyRef))
            {
                SetCurrency(currencyRef.id);
            }
        }

        public override void Contribute()
        {
            var percent = Mathf.Clamp01(currencySlider.value - currencySlider.minValue);
            var cxp = (long)Math.Round(percent * _currentMax);
            var validity = Env.clan.rules.GetCurrencyContributionAvailability(_selectedCurrency, cxp);

            // Only an Ok result is sent; the level-up screen is created from the completion
            // callback.
            if (validity == ContributionResult.ResultType.Ok)
            {
                Env.clan.ContributeCurrency(_selectedCurrency, cxp, () =>
                {
                    ClanContributionLevelUp.Create();
                });
            }
            else
            {
                ClanContributionScreen.HandleContributionError(validity);
            }
        }

        public override void ClearSelection()
        {
            currencySlider.value = 0;
        }

        public override void Refresh()
        {
            InitFilter();

            _currentMax = Env.clan.rules.GetCurrentContributionDailyLimit();
            // One slider mark per clan XP of the daily limit.
            currencySlider.markedSteps = (int)_currentMax;
            // Contributed today over the daily limit, kept within 0 to 1; a limit of zero counts
            // as fully used.
            currencySlider.minValue = _currentMax > 0
                ? Mathf.Clamp01(Mathf.Max(0, Env.clan.rules.GetContributedToday()) / (float)_currentMax)
                : 1f;
            // Reset to zero, redrawn and priced at once, so the label and colors match the new
            // limit.
            currencySlider.value = 0;
            currencySlider.ForceUpdate();
            HandleSliderChanged();
        }

        public void HandleCountableAmountChanged(string currency, long amount)
        {
            // Only a change in the selected currency's amount triggers a refresh.
            if (currency == _selectedCurrency)
            {
                Refresh();
            }
        }

        private void InitFilter()
        {
            // Stays 0 if the selected currency is not listed, so the first entry is shown.
            var pos = 0;
            currencyFilter.items.Clear();

            foreach (var currencyType in _currencyTypesMap)
            {
                var currencyId = currencyType.Value.id;
                // Price of one clan XP; a price of zero or one the player cannot pay leaves the
                // currency out.
                var calculatedCurrency = Env.clan.rules.CalculateCurrencyFromClanXP(currencyId, 1);
                var hasEnoughCurrency = calculatedCurrency > 0 && Env.play.rules.HasEnoughCurrency(currencyId, calculatedCurrency);

                if (hasEnoughCurrency)
                {
                    currencyFilter.items.Add(Localization.Strings.GetString(currencyType.Value.lid));

                    if (_selectedCurrency == currencyId)
                    {
                        pos = currencyFilter.items.Count - 1;
                    }
                }
            }

            // Falls back to the soft currency name so the list is never empty and items[pos]
            // exists.
            if (currencyFilter.items.Count == 0)
            {
                var sc = Env.play.rules.GetCurrencyRules().GetSCCurrency();
                currencyFilter.items.Add(Localization.Strings.GetString(sc.lid));
            }

            currencyFilter.value = currencyFilter.items[pos];
        }

        private void UpdateColoredWidgets(bool isContributionAvailable)
        {
            // Every widget in each group of the chosen set takes that group's color.
            var items = isContributionAvailable ? availableItems : unavailableItems;

            for (int j = 0; j < items.Length; j++)
            {
                var color = items[j].color;
                for (int i = 0; i < items[j].widgets.Length; i++)
                {
                    items[j].widgets[i].color = color;
                }
            }
        }
    }
}
