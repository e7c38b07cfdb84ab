/*
 * Init tints the plate from gradients sampled at 0 for platinum and at 1 otherwise, then stores
 * the subscription. Without an IAP the plate goes to NotAvailable. With one, every main label gets
 * the period text formatted with the store price, and the plate goes to Available or Purchased.
 * SetState shows one of four state objects. Once NotAvailable or Purchased, the plate refuses
 * further changes until Init resets it to NotInitialized. Select reports the IAP and subscription
 * before switching to Selected.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Class represent subscription item in the Bank tab.
    /// Could switch between: available, selected, not available states.
    /// </summary>
    public class SubscriptionPeriodPlate : MonoBehaviour
    {
        /// <summary>
        /// NotInitialized has no state object of its own. It only marks a plate that Init has just
        /// reset.
        /// </summary>
        public enum State
        {
            NotInitialized,
            NotAvailable,
            Available,
            Selected,
            Purchased,
        }

        public GameObject stateAvailable;
        public GameObject stateSelected;
        public GameObject stateNotAvailable;
        public GameObject statePurchasedAndActive;

        public Gradient bgGradient;
        public UIWidget bg;
        public Gradient bg2Gradient;
        public UIWidget bg2;
        public Gradient bgPurchasedGradient;
        public UIWidget bgPurchased;
        public Gradient bulletsGradient;
        public UIWidget[] bullets;

        public List<LabelLocalization> mainLabels;
        public LabelLocalization notPresentLabel;


        public State currentState { get; private set; }
        public SubscriptionRef currentSubscription { get; private set; }

        private IAPRef _iapRef;
        private System.Action<IAPRef, SubscriptionRef> _onSelect;

        /// <summary>
        /// Inits the subscription plate, if no IAP is available at server, for a given period - _not_present_ title will be applied.
        /// If an IAP was purchased and a cycle has not finsihed yet, then the plate will be disabled.
        /// </summary>
        public void Init(SubscriptionRef subscription, IAPRef iap, System.Action<IAPRef, SubscriptionRef> onSelectAction, bool purchasedActive, bool platinum)
        {
            float x = platinum ? 0 : 1;
            BankSubscriptionTab.SetColor(bg, bgGradient, x);

            BankSubscriptionTab.SetColor(bg2, bg2Gradient, x);
            Utils.SetRGBPreserveAlpha(bgPurchased, bgPurchasedGradient.Evaluate(x));

            Color bulletsColor = bulletsGradient.Evaluate(x);
            foreach (var bullet in bullets)
                Utils.SetRGBPreserveAlpha(bullet, bulletsColor);

            currentSubscription = subscription;
            // This reset is needed because SetState ignores calls from NotAvailable or Purchased;
            // without it a second Init could never leave those states.
            currentState = State.NotInitialized;

            if (iap == null)
            {
                // IAP was not available from server
                notPresentLabel.nonLocalizedText = Strings.GetString(subscription.lid_period);
                // The not-present label gets the period lid without a price. _iapRef and _onSelect
                // keep whatever values an earlier Init set.
                SetState(State.NotAvailable);
                return;
            }

            _iapRef = iap;
            _onSelect = onSelectAction;

            // The localized price comes from Env.iaps and is used as the format argument of the
            // period lid in every main label.
            string priceLocalized = Env.iaps.GetPriceOfIAP(_iapRef);
            for (int i = 0; i < mainLabels.Count; ++i)
            {
                mainLabels[i].nonLocalizedText = Strings.GetStringFormat(subscription.lid_period, priceLocalized);
            }

            SetState(!purchasedActive ? State.Available : State.Purchased);
        }

        /// <summary>
        /// Does nothing when the state is unchanged, or when the plate is already NotAvailable or
        /// Purchased.
        /// </summary>
        public void SetState(State newState)
        {
            if (currentState == newState || currentState == State.NotAvailable || currentState == State.Purchased)
                return;

            currentState = newState;
            stateAvailable.SetActive(newState == State.Available);
            stateSelected.SetActive(newState == State.Selected);
            stateNotAvailable.SetActive(newState == State.NotAvailable);
            statePurchasedAndActive.SetActive(newState == State.Purchased);
        }

        /// <summary>
        /// The callback runs even on a NotAvailable or Purchased plate, but SetState then leaves
        /// that state unchanged.
        /// </summary>
        public void Select()
        {
            _onSelect.InvokeEvent(_iapRef, currentSubscription);
            SetState(State.Selected);
        }
    }
}
