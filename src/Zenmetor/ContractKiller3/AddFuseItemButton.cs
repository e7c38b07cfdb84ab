/*
 * A store button that shows either an empty slot or a fuse item with its icon and stack count, and
 * passes taps on to a caller-supplied action. Create loads the prefab and places it under the
 * given parent. Init then stores the item and the action that OnClick later invokes.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AddFuseItemButton : MonoBehaviour
    {
        public GameObject EmptyBlock;
        public GameObject FilledBlock;
        public UIWidgetOverflow IconOffset;
        public StoreItemIcon Icon;
        public LabelLocalization CountLabel;
        Action _onClick;

        public FuseItemData FuseItem { get; private set; }

        public static AddFuseItemButton Create(Transform parent)
        {
            var go = Utils.LoadAndInstantiate("GUI/Common/Prefabs/AddFuseItemButton");
            Utils.PlaceUnderAndApplyLayer(go, parent);
            return go.GetComponent<AddFuseItemButton>();
        }

        public void Init(FuseItemData fuseItem, Action onClick)
        {
            FuseItem = fuseItem;
            _onClick = onClick;
            // Exactly one of the two blocks is active. A null item shows the empty block and
            // leaves the icon and the count label untouched.
            FilledBlock.SetActive(fuseItem != null);
            EmptyBlock.SetActive(fuseItem == null);
            if(fuseItem != null)
            {
                var item = Env.play.reference.Get<EntityRef>(fuseItem.id);
                var path = Env.play.GetFuseIconPath(item);
                var pack = Env.play.GetFuseIconPack(item);
                Icon.Init(path, pack, item, null);
                // The overflow widget is retargeted only when the icon has created a child. With
                // no child, the offset keeps whatever widget it had before.
                if(Icon.transform.childCount > 0)
                {
                    IconOffset.FindWidget(Icon.transform.GetChild(0).gameObject);
                    IconOffset.Overflow();
                }
                // Counts of one or less show no number, so a single item appears as an icon with
                // no label. A count of 5 shows "5".
                CountLabel.nonLocalizedText = (fuseItem.count <= 1) ? string.Empty : fuseItem.count.ToString();
                // Making the count label a child of the offset transform makes the label move with
                // the icon's overflow position.
                CountLabel.transform.parent = IconOffset.transform;
            }
        }

        public void OnClick()
        {
            _onClick.InvokeEvent();
        }
    }
}
