/*
 * Shows the endless-mode result in a modal dialog, either at a cleared checkpoint or when a run
 * ends. SetResult reads the score and floor since the last checkpoint and the per-type kill stats
 * from the endless mode controller, then fills the value and bonus labels. It also computes the
 * points left to the next reward milestone and, for a run that did not clear the storey, picks a
 * reason text from the objective result. OnNextTapped accepts one tap: it hides the dialog and
 * shows a modal wait while queued network operations are flushed. Only after the flush does it
 * destroy the dialog and run the caller's callback.
 */
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.EndlessMode;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    public class ResultCheckpointDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultCheckpointDialog";

        public LabelLocalization scoreValue;
        public LabelLocalization floorValue;
        public LabelLocalization headshotsValue;
        public LabelLocalization knivesKillsValue;
        public LabelLocalization grenadesKillsValue;
        public LabelLocalization averageComboValue;

        public LabelLocalization headshotsBonus;
        public LabelLocalization knivesKillsBonus;
        public LabelLocalization grenadesKillsBonus;
        public LabelLocalization averageComboBonus;
        
        public GameObject comboParentObject;

        public LabelLocalization milestoneHint;
        public LabelLocalization loseLabel;
        public LabelLocalization resultLabel;
        public LabelLocalization buttonLabel;

        public GameObject newHighScoreBlock;

        System.Action _onNextTapped;
        bool _wasClosed;

        public static ResultCheckpointDialog Create(System.Action onNextTapped, bool isCheckpoint, bool hasNewHighScore)
        {
            var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultCheckpointDialog;
            // The labels are filled before the callback is stored and before Init.
            instance.SetResult(isCheckpoint, hasNewHighScore);
            instance._onNextTapped = onNextTapped;
            instance.Init();
            return instance;
        }

        void SetResult(bool isCheckpoint, bool hasNewHighScore)
        {
            var score = Env.play.rules.gameState.endlessModeScoreFromLastCheckpoint;
            var floor = Env.play.rules.gameState.endlessModeFloorFromLastCheckpoint;

            // The "n0" format adds group separators and drops decimals, following the current
            // culture.
            scoreValue.nonLocalizedText = score.ToString("n0");
            floorValue.nonLocalizedText = floor.ToString();

            var stats = GameplayController.EndlessModeController.Stats;

            var headshotStats = stats.GetStats(EndlessModeStats.StatType.Headshot);
            var knifeStats = stats.GetStats(EndlessModeStats.StatType.Knife);
            var grenadeStats = stats.GetStats(EndlessModeStats.StatType.Grenade);
            var comboStats = stats.GetStats(EndlessModeStats.StatType.Combo);

            headshotsValue.nonLocalizedText = headshotStats.count.ToString("n0");
            knivesKillsValue.nonLocalizedText = knifeStats.count.ToString("n0");
            grenadesKillsValue.nonLocalizedText = grenadeStats.count.ToString("n0");

            // The combo row shows only when combos happened. When it does show, its average value
            // label is turned off, and the bonus label is controlled separately below.
            comboParentObject.SetActive(comboStats.count > 0);
            if (comboStats.count > 0)
            {
                averageComboValue.gameObject.SetActive(false);
            }

            // A bonus label appears only when its stat earned points.
            headshotsBonus.gameObject.SetActive(headshotStats.points > 0);
            knivesKillsBonus.gameObject.SetActive(knifeStats.points > 0);
            grenadesKillsBonus.gameObject.SetActive(grenadeStats.points > 0);
            averageComboBonus.gameObject.SetActive(comboStats.points > 0);

            // Bonus text is set even on hidden labels, so turning them on later needs no refill.
            headshotsBonus.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_EM_SCORE_BONUS_FORMAT", UIUtil.ToShortString(headshotStats.points));
            knivesKillsBonus.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_EM_SCORE_BONUS_FORMAT", UIUtil.ToShortString(knifeStats.points));
            grenadesKillsBonus.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_EM_SCORE_BONUS_FORMAT", UIUtil.ToShortString(grenadeStats.points));
            averageComboBonus.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_EM_SCORE_BONUS_FORMAT", UIUtil.ToShortString(comboStats.points));

            // A return of -1 means no milestone is left, and the > 0 check hides the hint.
            var pointsToMilestone = GetPointsToNextMileStone(score);
            milestoneHint.gameObject.SetActive(pointsToMilestone > 0);
            milestoneHint.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_ENDLESS_RESULT_MILESTONE_HINT", pointsToMilestone.ToString("n0"));

            resultLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(isCheckpoint ? "LID_STOREY_CLEARED" : "LID_STOREY_ALMOST_CLEARED");
            buttonLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(isCheckpoint ? "LID_CONTINUE" : "LID_LEAVE");

            var result = GameplayController.ObjectiveController.Objective.Result;
            // A reason shows only for a non-checkpoint result that is one of the three failure
            // kinds, so the switch below always assigns a key.
            var showEndlessFailReason = !isCheckpoint && (result == ObjectiveResult.Forfeit || result == ObjectiveResult.TimerExpired || result == ObjectiveResult.PlayerDied);
            loseLabel.gameObject.SetActive(showEndlessFailReason);
            if (showEndlessFailReason)
            {
                string label = string.Empty;
                switch (result)
                {
                    case ObjectiveResult.Forfeit:
                        label = "LID_ENDLESS_FORFEIT";
                        break;
                    case ObjectiveResult.TimerExpired:
                        label = "LID_ENDLESS_TIMER_EXPIRED";
                        break;
                    case ObjectiveResult.PlayerDied:
                        label = "LID_ENDLESS_PLAYER_DIED";
                        break;
                }
                loseLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(label);
            }

            newHighScoreBlock.SetActive(hasNewHighScore);
        }

        /// <summary>
        /// Keeps rewards strictly above the score, sorts them ascending and returns the gap to the
        /// lowest. For example, score 1200 with rewards at 1000, 2500 and 5000 returns 1300.
        /// FindAll returns a new list, so sorting leaves the reference rewards untouched.
        /// </summary>
        long GetPointsToNextMileStone(long currentScore)
        {
            var endlessModeRef = Env.play.rules.GetEndlessModeRules().GetModeRef();
            var filteredRewards = endlessModeRef.rewards.FindAll((reward) => reward.score > currentScore);
            if (filteredRewards.Count > 0)
            {
                filteredRewards.Sort((o1, o2) => o1.score.CompareTo(o2.score));
                return filteredRewards[0].score - currentScore;
            }

            return -1;
        }

        public void OnNextTapped()
        {
            // Ignores further taps while a flush is pending, so the callback runs only once.
            if (_wasClosed)
            {
                return;
            }
            _wasClosed = true;

            // The dialog is hidden at once, but destroyed only after the flush completes.
            Hide();
            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
            {
                Destroy();
                // The callback runs after Destroy, and the wait indicator is removed last.
                _onNextTapped.InvokeEvent();
                DialogWait.HideModal();
            });
        }
    }
}
