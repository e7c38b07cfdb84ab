/*
 * Tutorial step that sends the player to the PVE campaign menu and completes once a given mission
 * is recorded as completed. The mission id is resolved from the play reference data when the step
 * is built. Completion is checked again each time a screen opens, until the rules report that
 * mission completed.
 */
namespace Zenmetor.ContractKiller3
{
    using System;
    using UnityEngine;
    using Model;
    using Game.Server;

    public class TutorialStep_Until_After_Mission : TutorialStep
    {
        public TutorialStep_Until_After_Mission(TutorialData.Step step, String missionId) 
            : base(step)
        {
            // The caller's id is passed through RefUtils against Env.play.reference, and the step
            // compares against the resolved string.
            _missionId = RefUtils.GetString(Env.play.reference, missionId);
        }

        protected override void OnStart()
        {
            // Subscribe before navigating, so the screen opened by the menu load is seen.
            BaseScreen.OnScreenOpened += OnCampaignScreenStarted;
            GoToCampaignScreen();
        }

        protected override void OnFinish()
        {
        }

        protected override void OnCleanup()
        {
            BaseScreen.OnScreenOpened -= OnCampaignScreenStarted;
        }

        protected override Boolean IsComplete()
        {
            return _complete;
        }

        private void OnCampaignScreenStarted(BaseScreen screen)
        {
            // The event handler runs for every opened screen, not only the campaign screen, and
            // assigns the result rather than latching it.
            _complete = Env.play.rules.IsMissionCompleted(_missionId);
        }

        private void GoToCampaignScreen()
        {
            // start new screen history from the campaign screen
            ScreensManager.StartFrom<PVECampaignScreen>();
            // Screen history is reset to the campaign screen before the menu loads, so the menu
            // opens there.
            LevelLoader.LoadMenu();
        }

        private readonly String _missionId;
        private Boolean _complete;
    }

    /// <summary>
    /// Binds the generic step to its own tutorial step value and the mission reference
    /// "tutorial_mission_006".
    /// </summary>
    public class TutorialStep_Until_After_Mission_006 : TutorialStep_Until_After_Mission
    {
        public TutorialStep_Until_After_Mission_006() 
            : base(TutorialData.Step.Until_After_Mission_006, "tutorial_mission_006") 
        {}
    }
}
