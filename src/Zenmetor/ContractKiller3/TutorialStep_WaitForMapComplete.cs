/*
 * Tutorial step that waits on the campaign screen until the tutorial's play button on the briefing
 * is pressed. When enabled, it shows a map prompt while the briefing panel is hidden and a shifted
 * briefing prompt while it is shown, each time a screen opens or the panel toggles. Subclasses can
 * swap the text keys or override the screen handling.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using static UnityEngine.Object;
    using Model;
    using Game.Server;

    public class TutorialStep_WaitForMapComplete : TutorialStep, Message.ISubscriber, MessageBriefingSidePanelHided.ISubscriber, 
        MessageBriefingSidePanelShowed.ISubscriber, TutorialPlayPressedOnBriefingMessage.ISubscriber
    {
        /// <summary>
        /// With false, the panel handlers leave the HUD message untouched, but completion is
        /// unchanged.
        /// </summary>
        public TutorialStep_WaitForMapComplete(bool showMessages)
        {
            _showMessages = showMessages;
        }

        protected override void OnStart()
        {
            BaseScreen.OnScreenOpened += OnScreenOpened;
            GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelHided>().Subscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Subscribe(this);
            
            // A null result passes through UpdateScreen with no effect.
            PVECampaignScreen screen = (PVECampaignScreen)FindObjectOfType(typeof(PVECampaignScreen));
            UpdateScreen(screen);
        }

        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelHided>().Unsubscribe(this);
            GameMessenger.Get<MessageBriefingSidePanelShowed>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _playButtonClicked;
        }

        #region Message.ISubscriber methods

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        #endregion
        
        #region TutorialPlayPressedOnBriefingMessage.ISubscriber methods
        
        /// <summary>
        /// Pressing play is the only completion condition. It is latched, so later screen changes
        /// do not undo it.
        /// </summary>
        public void TutorialPlayPressedOnBriefing()
        {
            _playButtonClicked = true;
        }
        #endregion
        
        #region MessageBriefingSidePanelHided.ISubscriber methods
        public void OnBriefingSidePanelHided()
        {
            if (_showMessages)
            {
                ShowMessage(CampaignMapText, false);
            }
        }
        #endregion
        
        #region MessageBriefingSidePanelShowed.ISubscriber methods
        public void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel)
        {
            if (_showMessages)
            {
                ShowMessage(BriefingText, true);
            }
        }
        #endregion
        
        #region CampaignScreen-related methods
        
        /// <summary>
        /// Text keys used for the map and briefing states; subclasses can override them.
        /// </summary>
        protected virtual String CampaignMapText
        {
            get { return "LID_TM_SELECT_CONTRACT"; }
        }
        
        protected virtual String BriefingText
        {
            get { return "LID_TM_BEGIN_MISSION"; }
        }
        #endregion

        #region Message.ISubscriber private methods
        
        protected virtual void UpdateScreen(BaseScreen screen)
        {
            PVECampaignScreen campaignScreen = screen as PVECampaignScreen;
            if (campaignScreen)
            {
                LockNotRecommendedMissions(campaignScreen);
                
                if (!campaignScreen.HasSidePanel)
                {
                    OnBriefingSidePanelHided();
                }
                else
                {
                    // No panel object is passed. OnBriefingSidePanelShowed does not use its
                    // argument here.
                    OnBriefingSidePanelShowed(null);
                }
            }
        }
        
        /// <summary>
        /// Deferred by one frame. Unlike the store step's version it never hides, so message must
        /// be a valid key.
        /// </summary>
        private void ShowMessage(String message, bool shift)
        {
            DelayedCall.ExecuteOnNextFrame(delegate
            {
                hud.Message.SetShift(shift);
                hud.Message.ShowLocalized(message);
            });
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
        
        private readonly bool _showMessages;
        private bool _playButtonClicked;
    }
}
