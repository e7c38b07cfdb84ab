/*
 * Tutorial step that guides the player from the landing screen through the campaign map and
 * briefing panel to the store. It reacts to screen openings and to briefing side panel show and
 * hide messages, changing prompts, arrow and blinking. It completes as soon as a StoreScreen
 * opens. The story dialog appears only the first time the panel is shown in each run of the step.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using static UnityEngine.Object;
    using Zenmetor.UIAnimation;

    public class TutorialStep_WaitForAssaultStore : TutorialStep, Message.ISubscriber, MessageBriefingSidePanelHided.ISubscriber, 
        MessageBriefingSidePanelShowed.ISubscriber
    {
        /// <summary>
        /// Child object names searched inside the briefing side panel to find the store button and
        /// its background widget.
        /// </summary>
        private const String STORE_ON_BRIEFING_BUTTON_OBJECT_NAME = "Button";
        private const String STORE_ON_BRIEFING_BUTTON_BACKGROUND_NAME = "Background";
        
        protected override void OnStart()
        {
            _storeScreenOpened = false;

            BaseScreen.OnScreenOpened += OnScreenOpened;
            GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);

            // Back navigation is disabled for as long as the player is being led toward the store.
            ScreensManager.Instance.TopBoard.SetBackButtonEnabled(false);

            // FindObjectOfType can return null. UpdateScreen then does nothing, because every type
            // test on a null screen fails.
            PVECampaignScreen screen = (PVECampaignScreen)FindObjectOfType(typeof(PVECampaignScreen));
            UpdateScreen(screen);

            _storyDialogShowed = false;
        }

        protected override void OnFinish()
        {
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_STORE);
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _storeScreenOpened;
        }

        #region Message.ISubscriber methods

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }
        #endregion

        #region MessageBriefingSidePanelHided.ISubscriber methods
        
        public void OnBriefingSidePanelHided()
        {
            // No shift is applied to the message in the map state; OnBriefingSidePanelShowed
            // passes null, which hides the message.
            ShowMessage("LID_TM_SELECT_CONTRACT", false);
            
            hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.Fight));
        }
        #endregion

        #region MessageBriefingSidePanelShowed.ISubscriber methods
        
        public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
        {
            ShowMessage(null, false);
            // Logged every time the panel is shown, not once per step.
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI1_SELECT);
            
            FocusOnBriefingStoreButton(panel);
            
            if(!_storyDialogShowed)
            {
                StoryDialog.Create("LID_STORY_BUY_ASSAULT_TITLE", "LID_STORY_BUY_ASSAULT_TEXT");
                _storyDialogShowed = true;
            }
        }
        #endregion

        #region Message.ISubscriber private methods

        /// <summary>
        /// Deferred by one frame. A null message hides the message only if its object is active; a
        /// non-null one sets the shift and shows the text.
        /// </summary>
        private void ShowMessage(String message, bool shift)
        {
            DelayedCall.ExecuteOnNextFrame(delegate
            {
                if (message != null)
                {
                    hud.Message.SetShift(shift);
                    hud.Message.ShowLocalized(message);
                }
                else if (hud.Message.gameObject.activeSelf)
                {
                    hud.Message.Hide();
                }
            });
        }

        private void UpdateScreen(BaseScreen screen)
        {
            // On the landing screen the Campaign bottom-board button is highlighted to lead the
            // player into the campaign.
            if(screen is LandingScreen)
            {
                TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.Campaign, true);
            }
            
            PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
            // Unity's bool conversion on the cast result: false for non-campaign screens and
            // destroyed objects.
            if (campaignScreen)
            {
                LockNotRecommendedMissions(campaignScreen);
                
                // A campaign screen with no side panel is handled as if the panel had just been
                // hidden, so the map prompt and Fight arrow appear.
                if (!campaignScreen.HasSidePanel)
                {
                    OnBriefingSidePanelHided();
                }
            }

            StoreScreen storeScreen = screen as StoreScreen;
            // Opening the store is the only way this step completes.
            if (storeScreen)
            {
                _storeScreenOpened = true;
            }
        }
        
        private void LockNotRecommendedMissions(PVECampaignScreen screen)
        {
        }

        /// <summary>
        /// Expects a MissionNodePlate. Plates whose RecommendedLabel is inactive are set to LOCKED;
        /// the rest keep their state.
        /// </summary>
        private void LockIfNotRecommended(TreeNodePlate treeNodePlate)
        {
            MissionNodePlate plate = treeNodePlate as MissionNodePlate;
            if (!plate.RecommendedLabel.activeSelf)
            {
                plate.SetState(TreeNodePlateState.LOCKED);
            }
        }
        
        #endregion
        
        #region CampaignScreenSidePanel-related private methods
        
        /// <summary>
        /// Walks panel → child "Button" → its child "Background", takes that UIWidget, starts the
        /// tutorial blink on it and points the arrow at it.
        /// </summary>
        private void FocusOnBriefingStoreButton(CampaignScreenSidePanel panel)
        {
            Transform buttonTransform = Utils.FindChildTransform(panel.transform, STORE_ON_BRIEFING_BUTTON_OBJECT_NAME);
            Transform backgroundTransform = Utils.FindChildTransform(buttonTransform, STORE_ON_BRIEFING_BUTTON_BACKGROUND_NAME);
            UIWidget backgroundWidget = backgroundTransform.GetComponent<UIWidget>();

            UIAnimationPresets.StartTutorialBlinking(backgroundWidget);
            hud.Arrow.PointAt(backgroundWidget, UIWidget.Pivot.TopLeft);
        }

        #endregion

        private Boolean _storeScreenOpened;
        private Boolean _storyDialogShowed;
    }
}
