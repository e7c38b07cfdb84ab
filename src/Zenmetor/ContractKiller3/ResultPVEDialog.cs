/*
 * Shows the end-of-mission screen for a PVE mission. Create loads a regular or elite prefab and
 * fills in the title, the objective panel, the reward plates, the dropped items and a stinger
 * sound, then Init hooks the follow-up sequence. When the player taps next or starts a
 * double-reward video, NextStep queues reward, drop and weapon-part dialogs into one
 * ActionSequence, and each dialog opens only after the previous one's close callback fires. When
 * the sequence finishes, OnLastDialogClosed runs once: it flushes queued network operations behind
 * a wait modal, then destroys the dialog, calls the caller's callback and stops the stinger. All
 * plate-creating methods share the rewardPlates counter by reference.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ResultPVEDialog : ModalDialogContent
    {
        /// <summary>
        /// Create picks this prefab only for non-invasion, non-elite missions; the elite prefab
        /// below covers both elite missions and invasions.
        /// </summary>
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVEDialog";
        private const string ELITE_RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVEDialogElite";

        public LabelLocalization Title;

        public GameObject ResultWin;
        public GameObject ResultLose;
        
        public GameObject RegularObjective;
        public LabelLocalization ObjectiveLabel;
        
        public GameObject KillAllObjective;
        public LabelLocalization ValueKilled;
       
        public GameObject PlantBombObjective;
        public LabelLocalization BombsPlanted;

        public GameObject DestroyObjective;
        public LabelLocalization ValueDestroyed;

        public GameObject EliminateObjective;
        public LabelLocalization Name;
        public Transform IconParent;
        public GameObject Eliminated;
        public GameObject NotEliminated;

        public GameObject ClaimButton;
        public GameObject CVADoubleRewardButtons;        

        public LabelLocalization LeaveLabel;

        /// <summary>
        /// Slots that RewardPlateAnimated.CreatePlate places plates into, used together with the
        /// rewardPlates counter passed by reference.
        /// </summary>
        [SerializeField] public List<Transform> RewardPlatePositions = new List<Transform>();
        public Colorizer colorizer;

        /// <summary>
        /// Caller's continuation, invoked only inside the network-flush callback of
        /// OnLastDialogClosed, after this dialog is destroyed.
        /// </summary>
        private System.Action _onNextTapped;
        private RewardRef _pveReward;
        private List<StoreItemRef> _droppedItems;
        private List<StoreItemRef> _droppedWeaponParts;
        /// <summary>
        /// Stays non-null only when the double-reward video buttons are shown; SetPVEResult clears
        /// it otherwise.
        /// </summary>
        private CVAOfferRef _offer;

        /// <summary>
        /// Holds the chain of follow-up dialogs; its OnFinish, subscribed in Init, leads to
        /// OnLastDialogClosed.
        /// </summary>
        private ActionSequence dialogsSeq = new ActionSequence();

        /// <summary>
        /// Once set, OnNextTapped and further video taps are ignored, and the analytics clear in
        /// OnLastDialogClosed is skipped.
        /// </summary>
        private bool _isCVAWatchStarted = false;

        /// <summary>
        /// Guards OnLastDialogClosed so the flush, Destroy and callback run at most once even if
        /// OnFinish fires again.
        /// </summary>
        private bool _lastDialogWasClosed = false;
        private bool _invasion = false;
        private MissionRef _mission;

        //Variable used to hold count of rewardPlates
        private int rewardPlates = 0;

        private ISoundEffectInstance _sound;

        /// <summary>
        /// The call order matters: _invasion must be set before SetPVEResult because it decides the
        /// offer, colors and boss panel, and SetPVEResult stores _mission, which SetPVERewards
        /// reads. On a loss the intel is passed as 0, so no intel plate is made. Init comes last so
        /// the sequence hook is in place before any tap.
        /// </summary>
        public static ResultPVEDialog Create(bool win, RewardRef reward, List<string> droppedItems, Action onNextTapped,
            string missionId = null, bool invasion = false)
        {
            // Without an explicit id, the result is shown for the mission the game state last
            // recorded as played.
            if (string.IsNullOrEmpty(missionId))
                missionId = Env.play.rules.gameState.LastPlayedMissionID;
            MissionRef mission = Env.play.reference.Get<MissionRef>(missionId);
            ResultPVEDialog dialog =
                ModalDialog.CreateFrom(!invasion && !mission.IsElite ? RESOURCE_PATH : ELITE_RESOURCE_PATH) as
                ResultPVEDialog;
            dialog._invasion = invasion;
            dialog.SetPVEResult(win, mission);
            dialog.PlaySoundStinger(win);
            dialog.SetPVERewards(reward, !win ? 0 : mission.intel);
            dialog.SetDropRewards(droppedItems);
            dialog.SetupButtons(win);
            dialog._onNextTapped = onNextTapped;
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// Adds an invasion AP plate through the same counter, so it takes the next free slot after
        /// the plates Create already placed.
        /// </summary>
        public void SetAPReward(int points)
        {
            RewardPlateAnimated.CreatePlate(ref rewardPlates, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/APPVPResultRewardPlateInvasion",
                                            points);
        }

        #region Colors

        [ContextMenu("Apply win color")]
        void ApplyWinColor() { ApplyResultColor(true); }

        [ContextMenu("Apply lose color")]
        void ApplyLoseColor() { ApplyResultColor(false); }

        /// <summary>
        /// Builds the colorizer key from the outcome, e.g. a win gives "Win" and an invasion loss
        /// gives "InvasionLose".
        /// </summary>
        void ApplyResultColor(bool win)
        {
            if (colorizer != null)
            {
                string result = win ? "Win" : "Lose";
                if (_invasion)
                    result = "Invasion" + result;
                colorizer.ApplyColors(result, false);
            }
        }

        #endregion

        private void SetPVEResult(bool win, MissionRef mission)
        {
            _mission = mission;
            // Invasions never get a double-reward offer; otherwise the offer is looked up by the
            // last played mission id.
            _offer = _invasion ? null : Env.play.rules.GetDoubleMissionRewardCVAOffer(Env.play.rules.gameState.LastPlayedMissionID);
            // The video buttons need all four conditions: a win, no tutorial running, an offer,
            // and a preloaded ad for the first zone id containing the lowercased environment name.
            bool isResultAndOffer = win && !TutorialProps.InProgress && _offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(_offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());
            if (!isResultAndOffer)
                
                _offer = null;
                        
            // Exactly one of the plain claim button and the double-reward buttons is visible.
            ClaimButton.SetActive(!isResultAndOffer);
            CVADoubleRewardButtons.SetActive(isResultAndOffer);

            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");

            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            ApplyResultColor(win);

            // Invasions always use the eliminate panel, whatever the mission objective; the boss
            // cases below set the same flag.
            bool isBoss = _invasion;
            switch (mission.objective)
            {
                case ObjectiveType.KillAll:
                    // Assumes the live objective matches the mission's objective type; otherwise
                    // the as-cast yields null.
                    ObjectiveKillAll objectiveKillAll = GameplayController.ObjectiveController.Objective as ObjectiveKillAll;
                    int killed = objectiveKillAll.EnemiesKilled;

                    // Animates the displayed number up to the kill count, with 1.8f as the
                    // duration argument.
                    UIAnimationPresets.SetCountAndAnimate(ValueKilled, killed, 1.8f);
                    ObjectiveLabel.nonLocalizedText = win
                        ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective)
                        : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective);
                    break;
                case ObjectiveType.PlantBomb:
                    ObjectivePlantBomb objectivePlantBomb = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
                    int bombsPlanted = objectivePlantBomb.BombsPlanted;

                    UIAnimationPresets.SetCountAndAnimate(BombsPlanted, bombsPlanted, 1.8f);
                    // The localized message is used as a format string, with the bomb count
                    // filling its first placeholder.
                    ObjectiveLabel.nonLocalizedText = string.Format(win
                                                                        ? LocalizationHelper.
                                                                              ToLocalizedStringResultMessage(mission.objective)
                                                                        : LocalizationHelper.
                                                                              ToLocalizedStringResultFailedMessage(mission.objective), bombsPlanted);
                    break;
                case ObjectiveType.DestroyObject:
                    ObjectiveDestroyObject objectiveDestroyObject =
                        GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
                    // The destroyed value is floored and shown with group separators, e.g. 12345.9
                    // becomes 12345 and displays as "12,345" in an English culture.
                    int price = Mathf.FloorToInt(objectiveDestroyObject.ObjectsDestroyedPrice);

                    UIAnimationPresets.SetCountAndAnimate(ValueDestroyed, price, 1.8f, f=>f.ToString("n0"));
                    ObjectiveLabel.nonLocalizedText =
                        string.Format(
                            win
                                ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective)
                                : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), price.ToString("n0"));
                    break;

                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    // Boss objectives switch to the eliminate panel, and the boss's localized name
                    // fills the message placeholder.
                    isBoss = true;
                    ObjectiveLabel.nonLocalizedText = string.Format(win
                                                                        ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective)
                                                                        : LocalizationHelper.
                                                                              ToLocalizedStringResultFailedMessage(mission.objective),
                                                                    Strings.GetString(mission.lid_boss_name));
                    break;

                default:
                    ObjectiveLabel.nonLocalizedText = win
                        ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective)
                        : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective);
                    break;
            }

            if (isBoss)
                InitBoss(mission, win);

            // The regular and eliminate panels are mutually exclusive; each counter sub-panel
            // appears only for its own objective type.
            RegularObjective.SetActive(!isBoss);
            EliminateObjective.SetActive(isBoss);

            KillAllObjective.SetActive(mission.objective == ObjectiveType.KillAll);
            PlantBombObjective.SetActive(mission.objective == ObjectiveType.PlantBomb);
            DestroyObjective.SetActive(mission.objective == ObjectiveType.DestroyObject);
        }

        private void InitBoss(MissionRef mission, bool win)
        {
            // Shows the boss name, an eliminated or not-eliminated mark depending on the outcome,
            // and the mission's result icon.
            Name.nonLocalizedText = Strings.GetString(mission.lid_boss_name);

            Eliminated.SetActive(win);
            NotEliminated.SetActive(!win);

            // The icon prefab is loaded from the mission's path and parented under IconParent,
            // which Init later activates.
            GameObject _icon = Utils.LoadAndInstantiate(mission.icon_prefab_path_result);
            Utils.PlaceUnder(_icon, IconParent);

            UIWidget[] iconWidgets = _icon.GetComponentsInChildren<UIWidget>(true);
            for (int i = 0; i < iconWidgets.Length; i++)
            {
                iconWidgets[i].width = Mathf.RoundToInt(iconWidgets[i].width);
                iconWidgets[i].height = Mathf.RoundToInt(iconWidgets[i].height);
            }
        }

        private void SetPVERewards(RewardRef reward, int missionIntel)
        {
            _pveReward = reward;

            // Intel is positive only on a win; elite missions use their own plate prefab.
            if (missionIntel > 0)
            {
                string platePath = !_mission.IsElite
                    ? "GUI/Menu/Prefabs/IntelResultRewardPlate"
                    : "GUI/Menu/Prefabs/IntelEliteResultRewardPlate";
                RewardPlateAnimated.CreatePlate(ref rewardPlates, RewardPlatePositions, platePath, missionIntel);
            }

            if (_pveReward != null && _pveReward.currencies != null)
            {
                for (int i = 0; i < _pveReward.currencies.Count; ++i)
                {
                    CurrencyAmount currency = _pveReward.currencies[i];
                    // Zero and negative amounts get no plate; each plate's icon is initialized
                    // with that currency's id.
                    if (currency.amount > 0)
                    {
                        CurrencyRewardPlateAnimated plate = RewardPlateAnimated.CreatePlate(ref rewardPlates, RewardPlatePositions,
                                                       !_mission.IsElite && !_invasion
                                                           ? "GUI/Menu/Prefabs/CurrencyResultRewardPlate"
                                                           : "GUI/Menu/Prefabs/CurrencyResultRewardPlateElite", currency.amount).
                                                                           gameObject.GetComponent<CurrencyRewardPlateAnimated>();
                        plate.currencyIcon.Init(currency.currencyId, null);
                    }
                }
            }

            // Regular non-invasion missions always show an XP plate, showing 0 when there is no
            // reward; elite and invasion results show it only when XP is positive.
            if ((!_invasion && !_mission.IsElite) || (_pveReward != null && _pveReward.xp > 0))
            {
                RewardPlateAnimated.CreatePlate(ref rewardPlates, RewardPlatePositions, "GUI/Menu/Prefabs/XPResultRewardPlate",
                                                _pveReward == null ? 0 : _pveReward.xp);
            }
        }

        private void SetDropRewards(List<string> droppedItems)
        {
            if (droppedItems != null)
            {
                // Ids are resolved to store items, and weapon parts are also copied into a
                // separate list, so they are queued in the drop dialog and again as individual
                // part dialogs.
                _droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>(i)).ToList();
                _droppedWeaponParts = _droppedItems.Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart()).ToList();
            }
            else
            {
                _droppedItems = null;
                _droppedWeaponParts = null;
            }
        }

        private void SetupButtons(bool win)
        {
            // The same button reads "claim" after a win and "leave" after a loss.
            LeaveLabel.nonLocalizedText = win ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_LEAVE");
        }

        private void PlaySoundStinger(bool win)
        {
            // The instance is kept so OnLastDialogClosed can stop and dispose it when the dialog
            // goes away.
            _sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(Env.play.reference.GetString(win ? "sting_mission_success" : "sting_mission_failure"));
            _sound.Play();

            // Pauses the UI audio type, passing .5f, right after the stinger starts.
            Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(.5f, Zenmetor.SoundManager.AudioType.UI);
        }

        public override void Init()
        {
            base.Init();
            // Subscribing here, once per dialog, is what turns the end of the follow-up sequence
            // into the final close.
            dialogsSeq.OnFinish += action => OnLastDialogClosed();

            IconParent.gameObject.SetActive(true);
            Name.gameObject.SetActive(true);
        }

        /// <summary>
        /// Uses the first zone id containing the lowercased environment name. If one is found, it
        /// sets the started flag, saves the mission for the double reward, shows the ad and calls
        /// NextStep directly, since OnNextTapped would now reject the call. With no matching zone
        /// it falls back to the normal next flow.
        /// </summary>
        public void OnWatchCVAVideoTapped()
        {            
            if (_offer != null && !_isCVAWatchStarted)
            {
                string zoneId = string.Empty;
                foreach (var str in _offer.adColonyZoneIds)
                {
                    if (str.Contains(Env.ids.envName.ToString().ToLower()))
                    {
                        zoneId = str;
                        break;
                    }
                }
                ADebug.Log("DDD: ResultDialog.OnWatchCVAVideoTapped -> zone_id = " + zoneId);
                if (!string.IsNullOrEmpty(zoneId))
                {
                    _isCVAWatchStarted = true;

                    AAds_Wrapper.buttonCVAPressed = true;
                    Env.play.SaveDoubleRewardCVAMission(_mission.id);
                    AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, zoneId);

                    NextStep();
                }
                else
                {
                    ADebug.LogError("DDD: ResultDialog.OnWatchCVAVideoTapped -> Failed to show video with id = " + _offer.id);
                    OnNextTapped();
                }
            }
        }

        public void OnNextTapped()
        {
            // Ignores taps while a follow-up dialog chain is running, and after a video has been
            // started.
            if (dialogsSeq.actionState == ActionState.Started || _isCVAWatchStarted)
                return;

            NextStep();
        }

        /// <summary>
        /// Appends whichever dialogs apply, then starts the sequence. With nothing queued, the
        /// finish handler is what leads to the dialog closing.
        /// </summary>
        public void NextStep()
        {
            ShowRewardsIfNeeded();
            ShowDropsIfNeeded();
            ShowWeaponPartsDropIfNeeded();

            dialogsSeq.Start();
        }

        private void ShowRewardsIfNeeded()
        {
            // The reward dialog is queued only when the reward includes store items; currencies
            // and XP are already shown as plates.
            if (_pveReward != null && _pveReward.store_items.Count > 0)
            {
                // Pattern used by all three helpers: the call opens the dialog, and the sequence
                // then waits on the signal until the dialog's close callback fires it.
                var dialogClosedSignal = new ActionSignal();
                var actionCall = new ActionCall(() =>
                                                    {
                                                        MissionRewardDialog.Create(_pveReward, dialogClosedSignal.FireSignal);
                                                    });

                dialogsSeq.Add(actionCall);
                dialogsSeq.Add(dialogClosedSignal);
            }
        }

        private void ShowDropsIfNeeded()
        {
            if (_droppedItems != null && _droppedItems.Count > 0)
            {
                var dialogClosedSignal = new ActionSignal();
                var actionCall = new ActionCall(() =>
                                                    {
                                                        DropDialog.Create(_droppedItems, true,
                                                                          Strings.GetString("LID_DROP_TITLE"),
                                                                          dialogClosedSignal.FireSignal);
                                                    });

                dialogsSeq.Add(actionCall);
                dialogsSeq.Add(dialogClosedSignal);
            }
        }

        private void ShowWeaponPartsDropIfNeeded()
        {
            if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0)
            {
                // The count is captured first because the loop drains the list, which also stops
                // the parts from being queued again on a later NextStep.
                var count = _droppedWeaponParts.Count;
                for (int i = 0; i < count; i++)
                {
                    // Always takes the head of the list and removes it, so the dialogs are queued
                    // in drop order.
                    StoreItemRef droppedWeaponPart = _droppedWeaponParts[0];
                    _droppedWeaponParts.Remove(droppedWeaponPart);

                    // Copies the index so each closure sees its own iteration; only the last part
                    // gets true, e.g. three parts give false, false, true.
                    var i1 = i;
                    var dialogClosedSignal = new ActionSignal();
                    var actionCall = new ActionCall(() =>
                                                        {
                                                            CraftPartRewardDialog.Create(droppedWeaponPart, i1 == count - 1,
                                                                                         dialogClosedSignal.FireSignal);
                                                        });

                    dialogsSeq.Add(actionCall);
                    dialogsSeq.Add(dialogClosedSignal);
                }
            }
        }

        private void OnLastDialogClosed()
        {
            if (_lastDialogWasClosed)
                return;

            _lastDialogWasClosed = true;

            // The wait modal blocks input until the queued network operations are flushed.
            DialogWait.ShowModal();

            Env.netflow.FlushOperationsQueue(() =>
            {
                // An offer that was shown but never watched has its video-ad analytics state
                // cleared.
                if (_offer != null && !_isCVAWatchStarted)
                    Env.gameAnalytics.Clear_CVA_AD();

                DialogWait.HideModal();
                // The dialog is destroyed before the caller's callback runs, and the stinger is
                // stopped and released last.
                Destroy();
                _onNextTapped.InvokeEvent();

                if (_sound != null)
                {
                    _sound.Stop();
                    _sound.Dispose();
                    _sound = null;
                }
            });
        }
    }
}
