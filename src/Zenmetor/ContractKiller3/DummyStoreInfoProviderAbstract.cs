/*
 * Abstract source of item names, item count and selection for the index-based store list.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class DummyStoreInfoProviderAbstract : MonoBehaviour
    {
        public abstract string GetItemName(int index);
        public abstract int GetItemsCount();
        public abstract void SelectItem(int index);
    }
}
