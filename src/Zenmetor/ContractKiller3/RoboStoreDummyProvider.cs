/*
 * Inspector-driven provider that feeds a StoreScreenContentRobo with data from the items array, so
 * the robot store screen runs without game rules. Awake registers it with the
 * StoreScreenContentRobo on the same object, which RequireComponent guarantees exists. SelectItem
 * from the index-based list stores the index, raises itemSelected and refreshes the screen; each
 * single-item getter then reads items[_selectedItem]. Parameter values and progress are random on
 * each call, and Upgrade edits the selected entry in place and raises itemChanged.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(StoreScreenContentRobo))]
    public class RoboStoreDummyProvider : DummyStoreInfoProviderAbstract, IUserLevelProvider,
        IUpgradeParametersInfoProvider, StoreScreenContentRobo.IInfoProvider
    {
        [Serializable]
        public class Item : Model.IStoreItemPriceInfoProvider
        {
            public string name;
            public int power;
            public int maxPower;
            public float tier;
            public int requiredParts;
            public int currentParts;
            public string mainUpgradeCurrency;
            public string secondaryUpgradeCurrency;
            public int mainUpgradePrice;
            public int secondaryUpgradePrice;
            public GameObject bannerPrefab;
            public bool redirect;

            /// <summary>
            /// New entries default to locked.
            /// </summary>
            public bool locked = true;

            public string GetMainPriceCurrency()
            {
                return mainUpgradeCurrency;
            }

            public string GetSecondaryPriceCurrency()
            {
                return secondaryUpgradeCurrency;
            }

            public long GetMainPrice()
            {
                return mainUpgradePrice;
            }

            public long GetSecondaryPrice()
            {
                return secondaryUpgradePrice;
            }

            public long GetNewMainPrice()
            {
                // The new main price is 30% of the main price, truncated: 1000 gives 300 and 999
                // gives 299.
                return (long) (GetMainPrice() * 0.3f);
            }

            public long GetNewSecondaryPrice()
            {
                return 0;
            }

            public int GetLevelLock()
            {
                return 0;
            }

            public int GetSecondaryPriceClanLevelLock()
            {
                return 0;
            }

            public int GetRequiredClanLevel()
            {
                return 0;
            }

            public int GetRequiredLevel()
            {
                return 0;
            }

            public string GetIAPId()
            {
                return string.Empty;
            }
        }

        public Item[] items;

        /// <summary>
        /// Defaults to 0, so before any SelectItem the getters read the first entry; an empty array
        /// makes them throw.
        /// </summary>
        private int _selectedItem;

        private Action<int> _itemSelected;
        private Action _itemChanged;

        /// <summary>
        /// Explicit add and remove keep the handlers in _itemSelected, which SelectItem invokes.
        /// </summary>
        public event Action<int> itemSelected
        {
            add { _itemSelected += value; }
            remove { _itemSelected -= value; }
        }
        
        public event Action itemChanged
        {
            add { _itemChanged += value; }
            remove { _itemChanged -= value; }
        }

        public string GetItemName()
        {
            return items[_selectedItem].name;
        }

        public override string GetItemName(int index)
        {
            return items[index].name;
        }

        public override int GetItemsCount()
        {
            return items.Length;
        }

        public long GetItemPower()
        {
            return items[_selectedItem].power;
        }

        public long GetItemMaxPower()
        {
            return items[_selectedItem].maxPower;
        }

        public float GetItemTier()
        {
            return items[_selectedItem].tier;
        }

        public bool IsItemLocked()
        {
            return items[_selectedItem].locked;
        }

        public GameObject GetItemIconPrefab()
        {
            return items[_selectedItem].bannerPrefab;
        }

        public int GetSelectedItem()
        {
            return _selectedItem;
        }

        /// <summary>
        /// Always reports three parameters.
        /// </summary>
        public int GetParametersCount()
        {
            return 3;
        }

        public string GetParameterName(int index)
        {
            return string.Format("Parameter {0}", index);
        }

        public string GetParameterValue(int index)
        {
            // Returns a new random value from 100 up to 99999 on each call, since the int overload
            // of Range excludes its maximum.
            return UIUtil.ToShortString(UnityEngine.Random.Range(100, 100000));
        }

        public float GetParameterProgress(int index)
        {
            // The float overload of Range includes both ends, so progress runs from 0 to 1.
            return UnityEngine.Random.Range(0f, 1f);
        }

        public string GetParameterValueAfterUpgrade(int index)
        {
            // Index 0 formats 1 and index 2 formats 401, each shown with a plus sign.
            return string.Format("+{0}", UIUtil.ToShortString(index * 200 + 1));
        }

        public string GetAbilityDescription()
        {
            return string.Format("Some cool ability of {0}", GetItemName());
        }

        public long GetPartsCount()
        {
            return items[_selectedItem].currentParts;
        }

        public long GetRequiredPartsCountForEvolve()
        {
            return items[_selectedItem].requiredParts;
        }

        public Model.IStoreItemPriceInfoProvider GetItemPrice()
        {
            return items[_selectedItem];
        }

        public int GetUserLevel()
        {
            return 0;
        }

        public int GetUserClanLevel()
        {
            return 0;
        }

        public override void SelectItem(int index)
        {
            _selectedItem = index;
            
            // Listeners receive the new index before the screen refreshes.
            LangUtils.InvokeEvent(_itemSelected, index);

            _robo.Refresh();
        }

        public void Upgrade(string currency)
        {
            // Each upgrade adds 100 power and half a tier and subtracts requiredParts from
            // currentParts; tier 1 becomes 1.5.
            items[_selectedItem].power += 100;
            items[_selectedItem].tier += 0.5f;
            items[_selectedItem].currentParts -= items[_selectedItem].requiredParts;
            
            LangUtils.InvokeEvent(_itemChanged);
        }

        public void Redirect()
        {
        }

        public string GetRedirectText()
        {
            // Entries without redirect return null text.
            return items[_selectedItem].redirect ? "Redirect" : null;
        }

        private StoreScreenContentRobo _robo;
        
        void Awake()
        {
            _robo = GetComponent<StoreScreenContentRobo>();
            
            // Registers itself so the screen reads all robot data from this object.
            _robo.SetInfoProvider(this);
        }
    }
}
