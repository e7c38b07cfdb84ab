/*
 * Shows a modal offer with two item packs and a countdown. Create loads the prefab, fills it and
 * records whether this is the first showing. Each pack's completion callback sends analytics on
 * the first showing and closes the dialog. Update refreshes the remaining time through a DoRarely
 * gate and closes the dialog once server time reaches the offer's end.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class LimitedTimeOfferDialog : ModalDialogContent {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/LimitedTimeOfferDialog";
        public LabelLocalization Title;
        public LabelLocalization TimeLeft;

        public Transform Pack1Container;
        public Transform Pack2Container;

        private DateTime _offerEndTime;
        private bool _firstTime;
        private DoRarely _timerDoRarely = new DoRarely();

        public static LimitedTimeOfferDialog Create(LimitedTimeOfferRef offer, bool firstTime) {
            LimitedTimeOfferDialog res = ModalDialog.CreateFrom(RESOURCE_PATH) as LimitedTimeOfferDialog;
            res.Init(offer);
            // This is set after Init, which is fine because the pack callbacks read _firstTime
            // only when a purchase completes.
            res._firstTime = firstTime;
            return res;
        }

        private void Init(LimitedTimeOfferRef offer) {
            Title.nonLocalizedText = Strings.GetString("LID_LIMITED_TIME_OFFER_TITLE");

            ItemPackRef itemPack1 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_1);
            var bar1 = ItemPackContentPlate.Create();
            Utils.PlaceUnder(bar1.gameObject, Pack1Container);
            // The first pack gets a 900-wide highlighted plate. The second gets a 600-wide plate
            // with its highlight turned off.
            bar1.Init(itemPack1, 900, () => {
                if (_firstTime) {
                    Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, itemPack1);
                }
                Destroy(); // Close current dialog if user selects one of the packs
            });

            ItemPackRef itemPack2 = Env.play.reference.Get<ItemPackRef>(offer.item_pack_2);
            var bar2 = ItemPackContentPlate.Create();
            Utils.PlaceUnder(bar2.gameObject, Pack2Container);
            bar2.Init(itemPack2, 600, () => {
                if (_firstTime) {
                    Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(offer.id, itemPack2);
                }
                Destroy(); // Close current dialog if user selects one of the packs
            });
            bar2.TurnOffHighlight();

            // Stored for RefreshTime, which compares it with server time rather than device time.
            _offerEndTime = Env.offers.GetLimitedTimeOfferEndTime(offer);
            
            Init();
        }

        private void RefreshTime() {
            DateTime timeNow = Env.serverTime.UtcNow;
            // While time remains, the label shows the difference formatted by ToStringStyle1. At
            // or past the end time, the dialog destroys itself.
            if (timeNow < _offerEndTime) {
                TimeLeft.nonLocalizedText = Strings.GetStringFormat("LID_TIME_LEFT", UIUtil.ToStringStyle1(_offerEndTime - timeNow));
            } else {
                Destroy();
            }
        }

        void Start() {
        }

        void Update() {
            // RefreshTime runs only on frames where DoEvery(1.0f) returns true, not on every
            // frame.
            if (_timerDoRarely.DoEvery(1.0f)) {
                RefreshTime();
            }
        }
    }
}
