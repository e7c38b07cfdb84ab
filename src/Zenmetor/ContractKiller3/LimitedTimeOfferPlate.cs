/*
 * A countdown plate for the current limited-time offer. It shows itself while an offer runs and
 * tells a registered handler when it appears or disappears.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LimitedTimeOfferPlate : MonoBehaviour
    {
        public LabelLocalization Label;
        private Action _stateUpdateHandler = null;

        private DoRarely _timerDoRarely = new DoRarely();
        
        private void Update()
        {
            if (_timerDoRarely.DoEvery (1.0f))
                Refresh();
        }

        public bool IsActive()
        {
            return gameObject.activeSelf;
        }

        public void Refresh()
        {
            TimeSpan timeSpan;
            // The earlier state is kept so the handler fires only on a change, not on every
            // refresh.
            bool act = gameObject.activeSelf;
            if (Env.offers.HasActualLimitedTimeOffer(out timeSpan))
            {
                Label.nonLocalizedText = UIUtil.ToStringStyle1(timeSpan);
                gameObject.SetActive(true);
                if (!act && _stateUpdateHandler != null)
                {
                    _stateUpdateHandler();
                }
            }
            else
            {
                // Unity stops calling Update on an inactive object, so once the plate hides, only
                // an outside Refresh call can show it again.
                gameObject.SetActive(false);
                if (act && _stateUpdateHandler != null)
                {
                    _stateUpdateHandler();
                }
            }
        }
        
        /// <summary>
        /// Does nothing when no offer is active.
        /// </summary>
        public void ShowDialog ()
        {
            var offer = Env.offers.GetActiveLimitedTimeOffer();
            if (offer != null)
                LimitedTimeOfferDialog.Create(offer, false);                
        }

        public void SetStateUpdateHandler(Action stateUpdateHandler)
        {
            _stateUpdateHandler = stateUpdateHandler;
        }

    }
}
