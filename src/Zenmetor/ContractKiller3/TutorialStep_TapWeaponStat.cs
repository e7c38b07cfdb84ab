/*
 * Upgrade-screen tutorial step that shows a story dialog and focuses the plate for the weapon
 * upgrade found through PlayRulesTutorial. It builds on TapOnUpgradeTutorialStep's start and
 * finish behavior and adds an analytics step on finish.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;
    using Model;
    using Game.Server;

    public class TutorialStep_TapWeaponStat : TapOnUpgradeTutorialStep
    {

        protected override void OnStart()
        {
            // The base start runs first, and the story dialog is created after it.
            base.OnStart();
            StoryDialog.Create("LID_STORY_WEAPON_UPGRADE_TITLE", "LID_STORY_WEAPON_UPGRADE_TEXT");
        }

        protected override TreeNodePlate GetPlateToFocus()
        {
            // Uses the base class's _screen, so the plate lookup depends on the screen the base
            // step has set.
            return _screen.GetPlateForUpgradeId(PlayRulesTutorial.GetWeaponUpgrade(Env.play.reference));
        }

        protected override void OnFinish()
        {
            base.OnFinish();
            Env.gameAnalytics.tutorial.Process(TutorialAnalytics.Step.TUI3_AMMO_CHOSEN);
        }
    }
}
