/*
 * Base reward plate. SetScrollView lets dragging the plate scroll the dialog's list. Init does
 * nothing here and is overridden by subclasses.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class IAPPurchaseRewardPlate : MonoBehaviour
    {
        public UIDragScrollView DragScroll;

        public void SetScrollView(UIScrollView scrollView)
        {
            DragScroll.scrollView = scrollView;
        }

        public virtual void Init(StoreItemRef storeItemRef)
        {
        }
    }
}
