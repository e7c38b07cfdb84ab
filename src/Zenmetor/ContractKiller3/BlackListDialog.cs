/*
 * Modal dialog that lists the players the chat filter has hidden or muted, one plate each, in
 * sorted key order. While it exists it listens for chat filter messages; a blacklist message
 * updates the filter and removes a plate whose player is no longer hidden or muted.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Component = UnityEngine.Component;

namespace Zenmetor.ContractKiller3
{
    public class BlackListDialog : ModalDialogContent
        , ChatFilterMessage.ISubscriber
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/BlackListDialog";

        public UIScrollView UIScrollView;
        public UIGrid UIGrid;

        /// <summary>
        /// Create loads the prefab and then calls Init, which builds the list and subscribes to
        /// filter messages.
        /// </summary>
        public static BlackListDialog Create()
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as BlackListDialog;
            dialog.Init();
            return dialog;
        }
	
        public override void Init()
        {
            base.Init();
            GameMessenger.Get<ChatFilterMessage>().Subscribe(this);

            var filter = ChatPlayerFilter.Instance;
            List<string> sortedId = filter.GetSortedKeyList();
            foreach (var id in sortedId)
            {
                var viewType = filter.GetViewType(id);
                // Players with any other view type, such as OTHER, are left out.
                if (viewType == ChatPlayerFilter.ViewType.HIDDEN ||
                    viewType == ChatPlayerFilter.ViewType.MUTED)
                {
                    BlackListPlate.Create(UIGrid.transform, id, filter.GetPlayerName(id), UIScrollView);
                }
            }

            UIGrid.Reposition();
            UIScrollView.ResetPosition();
        }
        void OnDestroy(){
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnFilterSet(string playerId, string playerName, ChatPlayerFilter.ViewType type
            , ChatFilterMessage.KindOfLog log)
        {
            if (log == ChatFilterMessage.KindOfLog.BlackList)
            {
                ChatPlayerFilter.Instance.SetViewType(playerId, playerName, type);
                RepositionPlates();
            }
        }

        /// <summary>
        /// Removes at most one plate per call, the first one whose player is now OTHER, and stops
        /// right after.
        /// </summary>
        private void RepositionPlates()
        {
            //remove dirty plates
            ChatPlayerFilter filter = ChatPlayerFilter.Instance;
            foreach (UnityEngine.Transform grid in UIGrid.transform)
            {
                var id = grid.GetComponent<BlackListPlate>().GetPlayerId();
                var type = filter.GetViewType(id);

                if (type == ChatPlayerFilter.ViewType.OTHER)
                {
                    // Unparenting takes the plate out of the grid at once, because Unity's Destroy
                    // only takes effect later in the frame; Reposition then skips it.
                    grid.transform.parent = null;
                    UnityEngine.Object.Destroy(grid.gameObject);

                    //reposition
                    UIGrid.Reposition();
                    break;
                }
            }
        }

    }
}
