/*
 * Declares what the store screen needs from a content panel: initialise it with an item and
 * callbacks, activate, refresh and deactivate it, set overrides, and test whether it handles an
 * item.
 */
using Zenmetor.ContractKiller3.Model;
using DLC;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class StoreScreenContentAbstract : MonoBehaviour
    {
        public abstract bool IsActive();
        public abstract void Init(StoreItemRef item, AssetBundlePack.Status status, System.Action onRefreshInvoked, System.Action<StoreItemRef> onReopenInvoked);
        public abstract void SetSCBuyOverride(System.Action scBuyOverride);
        public abstract void SetCraftOverride(System.Action<StoreScreenContent> craftOverride);
        public abstract void SetEquipOverride(System.Action<StoreScreenContent> equipOverride);
        public abstract void Refresh();
        public abstract void Activate();
        public abstract void Deactivate();
        /// <summary>
        /// StoreScreenContent leaves this abstract, so each concrete panel decides which items it
        /// shows.
        /// </summary>
        public abstract bool IsForStoreItem(StoreItemRef storeItem);
    }
}
