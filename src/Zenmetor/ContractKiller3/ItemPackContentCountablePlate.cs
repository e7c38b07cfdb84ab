/*
 * Row in an item pack's contents showing one store item's icon and its amount as a label such as
 * "X5" for an amount of 5. Create loads it from its prefab, and IsCached reports it as not cached.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ItemPackContentCountablePlate : UIElement
	{
        public LabelLocalization CountLabel;
        public StoreItemIcon Icon;

	    private UIWidget _widget;
        
        public static ItemPackContentCountablePlate Create()
        {
            return Create<ItemPackContentCountablePlate>("GUI/Menu/Prefabs/Store/ItemPackContentCountablePlate");
        }
        
        public override bool IsCached()
        {
            return false;
        }
        
        public void Init(StoreItemRef storeItem)
        {
            UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
            CountLabel.nonLocalizedText = "X" + storeItem.Get_amount();
        }

	    public void SetWidth(int width)
	    {
            // Relies on Awake having stored the widget.
            _widget.width = width;
	    }        
        
	    private void Awake()
	    {
	        _widget = GetComponent<UIWidget>();
	    }
	}
}
