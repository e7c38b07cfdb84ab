/*
 * Modal rate-the-game prompt, loaded from a prefab resource and set up from the prized rate-me
 * value in the game constants. Rate and don't-remind report the choice to Env.play and close the
 * dialog, but while CustomAndroidUtils.onClickFlag is set they skip the report. Remind-later just
 * closes it.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class RateMeDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Menu/Prefabs/RateMeDialog";

        public GameObject prizedBlock;
        public LabelLocalization message;
        public LabelLocalization prizedValue;

        public static RateMeDialog Create() {
            var result = ModalDialog.CreateFrom(RESOURCE_PATH) as RateMeDialog;
            result.Init();
            return result;
        }

        public override void Init() {
            base.Init();
            var value = Env.play.rules.consts.prizedRateMeValue;
            // A positive prize shows the prize block and the incentive message; zero or less hides
            // the block and uses LID_RATE_IF_ENJOY.
            prizedBlock.SetActive(value > 0);
            message.nonLocalizedText = value <= 0 ? Strings.GetString("LID_RATE_IF_ENJOY") : Strings.GetString("LID_RATE_IF_ENJOY_INCENTIVIZE");
            prizedValue.nonLocalizedText = value.ToString();
        }
        
        public void OnRateTapped() {
            OnRatedOrDenied(false);
            // With onClickFlag set, the tap opens leaderboards instead of the rate flow.
            if(!CustomAndroidUtils.onClickFlag)
                AIAP_Wrapper.Instance.LaunchRateGame();
            else
                ASocial_Wrapper.Instance.AndroidGameServices.ShowLeaderboards();
            
        }

        public void OnRemindTapped() {
            Destroy();
        }

        public void OnDontRemindTapped() {
            OnRatedOrDenied(true);
			// Clears the flag after the deny path, so the next rate or deny is reported again.
			CustomAndroidUtils.onClickFlag = false;
        }

        private void OnRatedOrDenied(bool denied) {
            if(!CustomAndroidUtils.onClickFlag)
                Env.play.OnRatedOrDeniedButtonPressed(denied);
            Destroy();
        }
    }
}
