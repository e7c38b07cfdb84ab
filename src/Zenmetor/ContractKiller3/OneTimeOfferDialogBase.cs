/*
 * Shared behaviour for one-time offer popups. Subclasses call SetOffer before Init; it stores the
 * offer, sets the title and reports the popup as opened. When the show animation finishes, an
 * "OTO" navigation event is logged and the origin navigation is saved. DestroyContent later logs
 * that origin and reports the popup as closed. The close button asks for confirmation before
 * destroying.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System.Text;
using UnityEngine;
using Analytics;

namespace Zenmetor.ContractKiller3
{
    public abstract class OneTimeOfferDialogBase : ModalDialogContent
    {
        public LabelLocalization Title;

        protected OneTimeOfferRef _offer;
        private string _originNav;

        public void OnClosePressed()
        {
            // Destroy is passed as the yes action, so the popup stays open if the player declines.
            StandardDialog.CreateYesNo(
                Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_TITLE"),
                Strings.GetString("LID_ONE_TIME_OFFER_CLOSING_CONFIRMATION_MESSAGE"),
                Destroy);
        }

        public override void DestroyContent()
        {
            // _originNav is still null if the dialog is destroyed before its show animation ends.
            // _offer must already have been set by SetOffer.
            Env.gameAnalytics.NAV__NAVIGATION(_originNav);
            Env.offers.OnOneTimeOfferPopupClosed(_offer.id);

            base.DestroyContent();
        }

        public override void ShowScaleAnimationFinished()
        {
            base.ShowScaleAnimationFinished();
            Env.gameAnalytics.NAV__NAVIGATION("OTO");
            _originNav = Calculator.GetOriginNavigation();
        }

        protected virtual void SetOffer(OneTimeOfferRef offer)
        {
            _offer = offer;
            Title.nonLocalizedText = Strings.GetString(offer.lid_title);

            Env.offers.OnOneTimeOfferPopupOpened(_offer.id);
        }
    }
}
