/*
 * Opens reward popups for a finished PVP, bracket or clan event. CreatePopupsForReward opens a
 * craft-part dialog for each weapon craft part, then one reward dialog listing all store items.
 * That dialog shows a rank or score message and a title chosen by event kind. The claim callback
 * goes to the first dialog created. OnClaimTapped removes the remembered rank reward, waits for
 * the operation queue to flush, then closes, invokes the callback and asks for further reward
 * dialogs. The static _isShown flag is set on creation and cleared on DestroyContent.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventRewardDialog : ModalDialogContent
    {
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRewardDialog";

        public LabelLocalization Message;
        public EventRewards Rewards;
        public LabelLocalization Title;
        private System.Action _onClaimTapped;
        private static PVPEventRewardRef _placeReward;

        private static bool _isShown;

        public static void CreatePopupsForReward(PVPEventRewardRef rewardRef, long? rank = null, System.Action onClaimTapped = null, EventType eventType = EventType.PVPEvent, bool isClanEvent = false)
        {
            List<StoreItemRef> list = rewardRef.store_items.ToList();

            // The full list is still passed to the main dialog below, so weapon parts appear both
            // in their own dialogs and among its rewards.
            var weaponParts = list.Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart());
            // Stays true when there are no weapon parts, so the main dialog receives the callback.
            // With two parts, the first part dialog gets it, and the second and the main dialog
            // get null.
            bool firstIteration = true;
            foreach (StoreItemRef itemRef in weaponParts)
            {
                CraftPartRewardDialog.Create(itemRef, firstIteration, firstIteration ? onClaimTapped : null);
                firstIteration = false;
            }

            PVPEventRewardDialog dialog = null;
            if (rank != null)
            {
                // Only the rank path records the reward for removal on claim.
                _placeReward = rewardRef;
                dialog = CreateForRank(list, rank.Value, firstIteration ? onClaimTapped : null);
            }
            else
            {
                dialog = CreateForScore(list, rewardRef.score, firstIteration ? onClaimTapped : null);
            }

            string title = "LID_GLOBAL_EVENT_REWARD";

            // The clan title takes precedence over the bracket title.
            if (isClanEvent)
            {
                title = "LID_CLAN_EVENT_REWARD";
            }
            else if (eventType == EventType.PVPBracketEvent)
            {
                title = "LID_BRACKET_EVENT_REVARD";
            }

            dialog.Title.nonLocalizedText = Strings.GetString(title);

        }

        private static PVPEventRewardDialog CreateForRank(IList<StoreItemRef> itemIds, long rank, System.Action onClaimTapped)
        {
            string message = Strings.GetStringFormat("LID_EARNED_RANK_DIGIT", rank);
            return Create(itemIds, message, onClaimTapped);
        }

        private static PVPEventRewardDialog CreateForScore(IList<StoreItemRef> itemIds, long score, System.Action onClaimTapped)
        {
            string message = Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", score);
            return Create(itemIds, message, onClaimTapped);
        }

        private static PVPEventRewardDialog Create(IList<StoreItemRef> itemIds, string message, System.Action onClaimTapped)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRewardDialog;
            dialog.Message.nonLocalizedText = message;
            dialog._onClaimTapped = onClaimTapped;
            dialog.Rewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            dialog.Init();
            // A single static flag shared by all instances, reflecting the latest create or
            // destroy.
            _isShown = true;
            return dialog;
        }

        public static bool IsPopupShown()
        {
            return _isShown;
        }

        public override void DestroyContent()
        {
            base.DestroyContent();
            _isShown = false;
        }

        void OnDestroy()
        {
            // Also clears the flag when the object is destroyed without going through Destroy.
            DestroyContent();
        }

        public void OnClaimTapped()
        {
            if (_placeReward != null)
            {
                Env.play.RemovePVPEventRewardFromList(_placeReward.id);
            }
            DialogWait.ShowModal();
            // Closing, the callback and the next reward check all wait until the queued operations
            // have flushed.
            Env.netflow.FlushOperationsQueue(delegate
            {
                DialogWait.HideModal();
                Destroy();
                LangUtils.InvokeEvent(_onClaimTapped);
                Env.play.TryToShowPVPEventRewardDialogs();
            });
        }
    }
}
