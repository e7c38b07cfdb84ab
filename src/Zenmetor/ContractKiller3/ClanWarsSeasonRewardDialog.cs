/*
 * Presents a clan-war season reward. Each weapon craft part gets its own reward dialog, followed
 * by a summary dialog listing all the reward's store items with the rank message. The claim
 * callback goes to the first weapon dialog, or to the summary when there are no weapons. Claiming
 * in the summary removes the reward from the pending list and flushes queued network operations
 * behind a wait overlay. It then closes, calls back and asks for the next reward dialog.
 */
namespace Zenmetor.ContractKiller3
{
    using System.Linq;
    using Model;
    using UnityEngine;

    public class ClanWarsSeasonRewardDialog : ModalDialogContent
    {
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanWarsSeasonRewardDialog";

        public LabelLocalization Message;
        public EventRewards Rewards;
        public LabelLocalization Title;

        private System.Action _onClaimTapped;
        /// <summary>
        /// Static, so the reward recorded by the latest CreatePopupsForReward call is the one
        /// OnClaimTapped removes.
        /// </summary>
        private static ClanWarSeasonRewardRef _placeReward;

        public static void CreatePopupsForReward(ClanWarSeasonRewardRef rewardRef, long rank, System.Action onClaimTapped)
        {
            var items = new System.Collections.Generic.List<StoreItemRef>(rewardRef.store_items);
            //Skip items except weapon part
            System.Collections.Generic.IEnumerable<StoreItemRef> weapons = items.Where(s => s.item is CraftPartRef && ((CraftPartRef)s.item).IsWeaponPart());

            bool isFirst = true;
            foreach (StoreItemRef item in weapons)
            {
                // isFirst stays true when there are no weapon parts, which is how the summary
                // popup below ends up with the callback.
                CraftPartRewardDialog.Create(item, isFirst, isFirst ? onClaimTapped : null);
                isFirst = false;
            }

            _placeReward = rewardRef;
            string message = Zenmetor.Localization.Strings.GetStringFormat("LID_CLANWARS_SEASON_REWARD_MESSAGE", rank);
            var popup = Create(items, message, isFirst ? onClaimTapped : null);
            string titleLid = "LID_CLANWARS_SEASON_REWARD_TITLE";
            popup.Title.nonLocalizedText = Zenmetor.Localization.Strings.GetString(titleLid);
        }

        private static ClanWarsSeasonRewardDialog Create(System.Collections.Generic.IList<StoreItemRef> items, string message, System.Action onClaimTapped)
        {
            ClanWarsSeasonRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanWarsSeasonRewardDialog;
            dialog.Message.nonLocalizedText = message;
            dialog._onClaimTapped = onClaimTapped;

            dialog.Rewards.Init(items, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            dialog.Init();
            _isShown = true;

            return dialog;
        }

        /// <summary>
        /// Static flag set when any summary dialog is created and cleared on its teardown;
        /// OnDestroy also runs DestroyContent, so the flag clears even when the object is destroyed
        /// another way.
        /// </summary>
        private static bool _isShown;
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
            DestroyContent();
        }

        public void OnClaimTapped()
        {
            if (_placeReward != null)
            {
                Env.play.RemoveClanWarsSeasonRewardFromList(_placeReward.id);
            }

            DialogWait.ShowModal();

            Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
                Destroy();
                LangUtils.InvokeEvent(_onClaimTapped);
                Env.play.TryToShowClanWarsRewardDialog();
            });
        }
    }
}
