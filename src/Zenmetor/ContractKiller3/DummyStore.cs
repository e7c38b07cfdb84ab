/*
 * Builds a scrollable list of named entries for a store screen. Awake instantiates the content
 * prefab named by storeScreenContentPrefab under this object and takes its
 * DummyStoreInfoProviderAbstract component. Start then asks that provider for the item count and
 * names, creating one plate per item in the grid, and each plate's click calls SelectItem with its
 * index.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class DummyStore : MonoBehaviour
    {
        private const string PLATE_PREFAB = @"GUI/Menu/Prefabs/Screens/StoreScreenContents/DummyStoreItemPlate";
        
        public UIScrollView scrollView;
        public UIGrid grid;

        public string storeScreenContentPrefab;

        private DummyStoreInfoProviderAbstract _infoProvider;
        
        void Awake()
        {
            GameObject storeScreenInst = Utils.LoadAndInstantiate(storeScreenContentPrefab);
            Utils.PlaceUnderAndApplyLayer(storeScreenInst, transform);

            DummyStoreInfoProviderAbstract infoProvider = storeScreenInst.GetComponent<DummyStoreInfoProviderAbstract>();
            _infoProvider = infoProvider;
        }

        void Start()
        {
            Init();
        }

        void Init()
        {
            for (int i = 0; i < _infoProvider.GetItemsCount(); i++)
            {
                DummyStoreItemPlate plate = Utils.LoadAndInstantiate(PLATE_PREFAB).GetComponent<DummyStoreItemPlate>();
                Utils.PlaceUnderAndApplyLayer(plate.gameObject, grid.transform);
                
                plate.name.nonLocalizedText = _infoProvider.GetItemName(i);
                
                // The lambda must capture a per-iteration copy: a for loop shares one variable i,
                // so capturing i directly would make every plate select index GetItemsCount().
                int ii = i;
                plate.eventTrigger.onClick.Add(new EventDelegate(() => { _infoProvider.SelectItem(ii); }));
            }
            
            // Layout runs once, after all plates exist; the scroll view is updated afterwards so
            // it measures the repositioned content.
            grid.Reposition();
            scrollView.UpdateScrollbars(true);
            scrollView.UpdatePosition();
        }
    }
}

public class DummyStoreItemPlate : MonoBehaviour
{
    public LabelLocalization name;
    public UIEventTrigger eventTrigger;
}
