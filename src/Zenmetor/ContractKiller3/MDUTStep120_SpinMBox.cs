/*
 * Lets the player spin a mystery box for free inside the tutorial and then ends the tutorial with
 * a dialog. When the StoreScreen is current, OnScreenOpened highlights the buy button of the
 * mystery box content, enables only its colliders and the fade sprite, hooks onSpin and onClaim,
 * and turns on SkipBuyRoutine. The spin forces the configured item and consumes a robotoken. The
 * claim grants the reward, saves MysteryBoxSpun and opens the final dialog. The step completes
 * once a dialog button is pressed and the screen is still a StoreScreen.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
using Strings = Zenmetor.Localization.Strings;
using Zenmetor.UIAnimation;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    // Step 12: Spin the mystery box in the store with a robotoken and claim the reward.
    public class MDUTStep120_SpinMBox : MDUTutorialStep_WaitForScreen<StoreScreen>
    {
        public MDUTStep120_SpinMBox(Model.MDUTutorialState requiredState) : base(requiredState) {}

        UIWidget _blinkingWidget;
        StoreScreenContentMysteryBox _content;
        StandardDialog _dialog;
        /// <summary>
        /// Set by either dialog button; IsComplete also requires the base screen check.
        /// </summary>
        bool _dialogClosed = false;
        
        protected override void OnStart()
        {
            base.OnStart();   
        }

        protected override void OnCleanup()
        {
            // Unsubscribing from a handler that was already removed is harmless, so this covers
            // steps that end before spin or claim.
            base.OnCleanup();
            if (_content != null)
            {
                _content.onClaim -= OnClaimButtonPressed;
                _content.onSpin -= OnSpinButtonPressed;
            }
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            // Restores the colliders saved by DisableAll in OnScreenOpened.
            EnableAll();
        }
        
        protected override bool IsComplete()
        {
            return base.IsComplete() && _dialogClosed;
        }
        
        protected override void OnScreenOpened()
        {
            base.OnScreenOpened();
            
            // The as-cast gives null if the current content is not the mystery box content.
            _content = _screen.GetCurrentStoreScreenContent() as StoreScreenContentMysteryBox;
            
            // Arrow pointer
            hud.Arrow.PointAt(_content.StoreBuyButtonNormal.Background, UIWidget.Pivot.TopLeft);
            
            // Ui blinking
            _blinkingWidget = _content.StoreBuyButtonNormal.GetComponent<UIWidget>();
            // Stopped in OnSpinButtonPressed.
            UIAnimationPresets.StartTutorialBlinking(_blinkingWidget);
            
            // Enable only the buy button colliders
            DisableAll();
            // Passing false skips inactive children.
            foreach (var collider in _content.StoreBuyButtonNormal.GetComponentsInChildren<Collider>(false))
            {
                collider.enabled = true;
            }
            
            // Enable the fade sprite collider as well
            _content.FadeSprite.GetComponent<Collider>().enabled = true;

            // Each handler unsubscribes itself after its first call, so a repeated spin or claim
            // is not handled twice.
            _content.onClaim += OnClaimButtonPressed;
            _content.onSpin += OnSpinButtonPressed;
            
            // Skip any purchasing routine
            _content.SkipBuyRoutine = true;
        }

        void OnSpinButtonPressed()
        {            
            // Restore state
            _content.SkipBuyRoutine = false;
            // Removed here so only the first spin goes through the tutorial path.
            _content.onSpin -= OnSpinButtonPressed;
            UIAnimationPresets.StopTutorialBlinking(_blinkingWidget);
            
            hud.Arrow.Hide();
            // Item id comes from the mdutMysteryBoxItem reference value, with item_nanocrystals_1x
            // as the default.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_MB );
            
            // Hook value spun from box
            _content.SimulateSingleSpin(Env.play.reference.GetStringOrDefault("mdutMysteryBoxItem", "item_nanocrystals_1x"));
            
            // Consume robotoken giving the reward
            Env.play.rules.ConsumeRobotokenForMDUTMysteryBox();
        }
        
        void OnClaimButtonPressed()
        {
            // Reward is given before MysteryBoxSpun is saved, so the state never reports a spin
            // whose reward was not granted.
            Env.play.rules.GiveMDUTMysteryBoxReward();
            
            // Set tutorial to mystery box spun state, to ensure we show the dialog even if we quit the game
            Env.play.SetMDUTutorialState(Model.MDUTutorialState.MysteryBoxSpun, string.Empty, string.Empty, false);
            _content.onClaim -= OnClaimButtonPressed;
            // Both analytics events are sent after the dialog exists.
            ShowDialog();
            
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_MB_STOP );
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_TAP_CLAIM );
        }
        
        void ShowDialog()
        {
            string okTitle = Strings.GetString("LID_OK");
            string nextTitle = Strings.GetString("LID_GO_TO_CAMPAIGN");
            string dialogTitle = Strings.GetString("LID_MDUT_FINAL_DIALOG_TITLE");
            string message = Strings.GetString("LID_MDUT_FINAL_DIALOG_BODY");

            // OnGoToCampaign is paired with the LID_GO_TO_CAMPAIGN text and OnDialogClose with
            // LID_OK. Both set _dialogClosed.
            _dialog = StandardDialog.CreateWithButtons(dialogTitle, message, OnGoToCampaign, nextTitle, OnDialogClose, okTitle);
            
            // Sent when the dialog opens, not when it closes.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TCONT9_COMPLETED );            
        }

        void OnDialogClose()
        {
            _dialogClosed = true;
        }

        void OnGoToCampaign()
        {
            _dialogClosed = true;

            // Get last elite and non hidden chapter
            var orderedChapters = from ch in Env.play.reference.GetAll<ChapterRef>() where ch.elite && !ch.Get_hidden() orderby ch.order descending select ch;
            // First unlocked one, so the highest-order unlocked elite chapter. For example, orders
            // 5 (locked), 4 and 2 pick 4. The result is null when every chapter is locked.
            var lastChapter = orderedChapters.FirstOrDefault((ch) => { return !Env.play.IsChapterLocked(ch); });
            
            // Order the campaign screen to go into elite and a specific chapter
            ScreensManager.Instance.SwitchTo<PVECampaignScreen>();

            // SwitchTo may not make the campaign screen current at once, so the selection waits
            // until that screen reports chapter selection is available.
            ActionSequence routine = new ActionSequence(
                new ActionTrigger(() => 
                {
                    var current = ScreensManager.Instance.GetCurrentScreen();
                    return current != null && current is PVECampaignScreen && (current as PVECampaignScreen).IsChapterSelectionAvailable;
                }),
                new ActionCall(() =>
                {                    
                    (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).SelectChapter(lastChapter);
                })
            );
            
            routine.Start();
        }
    }
}
