/*
 * A placeholder store plate that runs the base item-plate setup and then draws only the item's
 * icon, passing null as the helper's third argument.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ComingSoonItemPlate : BaseItemPlate
	{
		public StoreItemIcon Icon;
	
		public static ComingSoonItemPlate Create()
		{
			return UIElement.Create<ComingSoonItemPlate>("GUI/Menu/Prefabs/Store/ComingSoonItemPlate");
		}

		public override void Init(StoreItemRef itemRef, int level)
		{
			base.Init(itemRef, level);
			UIUtil.InitItemIconWithStoreItem(Icon, itemRef, null);
		}
	}
}
