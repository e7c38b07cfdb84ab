/*
 * Abstract campaign-screen step that completes after a set number of missions have been finished
 * and a screen has then opened. Finished missions are counted in PlayerPrefs under the step's
 * name, so the count persists outside the step. Subclasses supply the required count.
 * LevelFinished messages increase the counter, and each screen opening checks it.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using Model;
    
    public abstract class TutorialStep_WaitForCompletedMissions : TutorialStep_BaseScreen<PVECampaignScreen>, Message.ISubscriber, 
        MessageGame.ISubscriber
    {
        public TutorialStep_WaitForCompletedMissions(Game.Server.TutorialData.Step step) 
            : base(step) 
        {
            // The PlayerPrefs key is the step's enum name, so each step value keeps its own
            // counter.
            _keyName = step.ToString();
            // This is a virtual call made from the base constructor, so an override must not rely
            // on fields that a derived constructor sets.
            _missionsToCompleteCount = GetMissionsToCompleteCount();
        }

        protected abstract int GetMissionsToCompleteCount();

        protected override void OnStart()
        {
            base.OnStart();
            
            _requiredMissionsCountCompleted = false;
            _requiredMissionsCountCompletedAndGameOnCampaignScreen = false;
            
            BaseScreen.OnScreenOpened += OnCampaignScreenStarted;
            GameMessenger.Get<MessageGame>().Subscribe(this);

            // Satisfying the count at start is not enough; completion also waits for a screen to
            // open afterwards.
            CheckForCompletedMissions();
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }

        protected override void OnCleanup()
        {
            base.OnCleanup();

            BaseScreen.OnScreenOpened -= OnCampaignScreenStarted;
            GameMessenger.Get<MessageGame>().Unsubscribe(this);
        }

        protected override Boolean IsComplete()
        {
            return _requiredMissionsCountCompletedAndGameOnCampaignScreen;
        }

        #region Private methods

        /// <summary>
        /// For example, with 3 required and 2 recorded, finishing a mission raises the count to 3,
        /// and the next screen opening then completes the step.
        /// </summary>
        private void OnCampaignScreenStarted(BaseScreen screen)
        {
            CheckForCompletedMissions();
            if (_requiredMissionsCountCompleted)
            {
                _requiredMissionsCountCompletedAndGameOnCampaignScreen = true;
            }
        }
        #endregion

        #region MessageGame.ISubscriber Methods
        public void OnGame(MessageGame.Type messageType)
        {
            if (messageType == MessageGame.Type.LevelFinished)
            {
                OnLevelFinished();
            }
        }

        private void OnLevelFinished()
        {
            // Endless missions count as completed even when LastMissionCompleted is false.
            if (Env.staticData.LastMissionCompleted || Env.staticData.LastMissionIsEndless)
            {
                OnMissionCompleted();
            }
        }

        private void OnMissionCompleted()
        {
            // Read-modify-write through PlayerPrefs: reads the stored value (0 if missing), adds
            // one and writes it back.
            CompletedMissionsCount += 1;
        }

        private Int32 CompletedMissionsCount
        {
            get { return PlayerPrefs.GetInt(_keyName, 0); }
            set { PlayerPrefs.SetInt(_keyName, value); }
        }

        private void CheckForCompletedMissions()
        {
            _requiredMissionsCountCompleted = (CompletedMissionsCount >= _missionsToCompleteCount);
        }
        #endregion

        private readonly String _keyName;
        private readonly Int32 _missionsToCompleteCount;
        private Boolean _requiredMissionsCountCompleted;
        private Boolean _requiredMissionsCountCompletedAndGameOnCampaignScreen;

    }
}
