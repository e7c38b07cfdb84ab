/*
 * Places one to three reward plates into fixed slots. Each Init call first removes the plates from
 * the previous call and resets the drop button's x. It then creates a plate from the given prefab
 * for each non-null item, at the slot transforms for that count, and activates the matching
 * layout. If some items were null, it moves the drop button to the rightmost slot's x. Counts
 * other than one to three return right after the old plates are cleared.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EventRewards : MonoBehaviour
    {
        public Transform dropButtonTransform;

        public GameObject OneItem;
        public GameObject TwoItems;
        public Transform ItemOffsetLeftOfTwo;
        public Transform ItemOffsetRightOfTwo;
        public GameObject ThreeItems;
        public Transform ItemOffsetLeftOfThree;
        public Transform ItemOffsetRightOfThree;

        /// <summary>
        /// The three-argument overload sets this false and nothing here sets it back; while it is
        /// false, no color reaches the plates.
        /// </summary>
        private bool _colored = true;

        private readonly List<UIElement> _plates = new List<UIElement>();

        public void Init(IList<StoreItemRef> items, bool grand, GameObject platePrefab)
        {
            _colored = false;
            Init(items, grand, platePrefab, null);
        }

        public void Init(IList<StoreItemRef> items, bool grand, GameObject platePrefab, Color? color)
        {
            RemoveOldPlates();

            // Plates get a tint only while _colored is still set.
            Color? c = _colored ? color : null;

            switch (items.Count)
            {
                case 1:
                    // A single item sits at the one-item root and is flagged single; plates in the
                    // two- and three-item layouts are not.
                    CreateRewardPlate(items[0], OneItem.transform, platePrefab, true, grand, c);
                    break;
                case 2:
                    CreateRewardPlate(items[0], ItemOffsetLeftOfTwo, platePrefab, false, grand, c);
                    CreateRewardPlate(items[1], ItemOffsetRightOfTwo, platePrefab, false, grand, c);
                    break;
                case 3:
                    CreateRewardPlate(items[0], ItemOffsetLeftOfThree, platePrefab, false, grand, c);
                    // The middle plate of three sits at the ThreeItems root itself.
                    CreateRewardPlate(items[1], ThreeItems.transform, platePrefab, false, grand, c);
                    CreateRewardPlate(items[2], ItemOffsetRightOfThree, platePrefab, false, grand, c);
                    break;
                default:
                    // For zero or more than three items, the old plates are gone, but the layout
                    // objects keep their previous active state.
                    return;
            }

            OneItem.SetActive(items.Count == 1);
            TwoItems.SetActive(items.Count == 2);
            ThreeItems.SetActive(items.Count == 3);

            // Fewer plates than items means some entries were null; for example, two items plus a
            // null give two plates in three slots.
            if (_plates.Count < items.Count)
            {
                if (dropButtonTransform != null)
                {
                    Vector3 pos = dropButtonTransform.localPosition;

                    if (items.Count == 3)
                    {
                        // The drop button takes the x of the rightmost slot. With one item its x
                        // stays at 0, as set by RemoveOldPlates.
                        pos.x = ItemOffsetRightOfThree.localPosition.x;
                    }
                    else if (items.Count == 2)
                    {
                        pos.x = ItemOffsetRightOfTwo.localPosition.x;
                    }

                    dropButtonTransform.localPosition = pos;
                }
            }
        }

        private void CreateRewardPlate(StoreItemRef storeItem, Transform parent, GameObject prefab, bool single, bool grand, Color? color)
        {
            // A null entry creates no plate and leaves its slot empty.
            if (storeItem == null)
            {
                return;
            }
            // Init is virtual, so a subclass on the prefab, such as the item or endless-mode
            // plate, runs its own fill.
            EventRewardConsumableItemPlate plate = UIElement.CreateNGUI<EventRewardConsumableItemPlate>(prefab, parent);
            plate.Init(storeItem, single, grand, color);
            _plates.Add(plate);
        }

        private void RemoveOldPlates()
        {
            // The x is reset on every call, so a shift made for an earlier layout doesn't stay.
            if (dropButtonTransform != null)
            {
                Vector3 pos = dropButtonTransform.localPosition;
                pos.x = 0;
                dropButtonTransform.localPosition = pos;
            }

            foreach (UIElement plate in _plates)
            {
                plate.Remove();
            }
            _plates.Clear();
        }
    }
}
