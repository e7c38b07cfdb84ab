/*
 * Shows a win panel with two reward amounts and hides it through an animation callback. ShowOrHide
 * flips the here flag, and hiding plays fadeOut. That animation's onFinish handler, set in Start
 * and cleared in OnDestroy, then deactivates the object and rewinds fadeOut.
 */
using Zenmetor.UIAnimation;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
    public class CktvWinScreen : MonoBehaviour
    {
        public Zenmetor.UIAnimation.UIAnimation fadeOut;

        public LabelLocalization winHeaderText;
        public LabelLocalization clanRewardCount;
        public LabelLocalization currencyReward;



        void Awake()
        {
            // Starts inactive; only ShowOrHide(true) activates it.
            gameObject.SetActive(false);
        }
        /// <summary>
        /// Requested visibility, so repeated calls with the same value do nothing.
        /// </summary>
        bool here;

        public void ShowOrHide(bool show, long fouth = 0, long clan = 0)
        {
            if (show && !here)
            {
                here = true;
                gameObject.SetActive(true);
                // fouth fills currencyReward and clan fills clanRewardCount; both default to 0.
                currencyReward.nonLocalizedText = UIUtil.SanitizePlus(UIUtil.ToShortStringEx(fouth));
                clanRewardCount.nonLocalizedText = UIUtil.SanitizePlus(UIUtil.ToShortStringEx(clan));
            }
            else if (!show && here)
            {
                here = false;
                fadeOut.Play();
            }
        }


        void Start()
        {
            fadeOut.onFinish = OnHideFinish;
        }

        void OnDestroy()
        {
            fadeOut.onFinish = null;
        }

        void OnHideFinish()
        {
            // Stays active if ShowOrHide(true) ran again before the animation finished.
            if (!here)
                gameObject.SetActive(false);
            fadeOut.SetFirstFrame();
        }




    }
}
