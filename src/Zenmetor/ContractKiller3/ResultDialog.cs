/*
 * Builds and runs the end-of-match result dialog for missions, duels and clan war fights. Each
 * static factory loads the prefab, fills in the result visuals, plays a stinger, lays out reward
 * plates, records dropped items, sets up brag and share, then calls Init. When the player taps
 * next, or starts the double-reward video, NextStep queues the follow-up dialogs into one
 * ActionSequence in a fixed order and starts it. When that sequence finishes, OnLastDialogClosed
 * flushes pending operations, destroys the dialog, invokes the caller's callback and releases the
 * sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ZenmetorAnalytic;
using Zenmetor.StringInterning;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Hosts the end-of-match panel. The public fields point at objects inside the prefab loaded
    /// from RESOURCE_PATH, and the Set* methods below switch them on or off for each mode.
    /// </summary>
    public class ResultDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultDialog";

        // Shared
        public LabelLocalization Title;
        public GameObject ResultWin;
        public GameObject ResultLose;
        public GameObject RegularObjective;
        public LabelLocalization ObjectiveLabel;

        // PVE
        public GameObject KillAllObjective;
        public LabelLocalization ValueKilled;
        public GameObject PlantBombObjective;
        public LabelLocalization BombsPlanted;
        public GameObject DestroyObjective;
        public LabelLocalization ValueDestroyed;

        // Eliminate boss
        public GameObject EliminateObjective;
        public LabelLocalization Name;
        public Transform IconParent;
        /// <summary>
        /// Callback supplied by the factory. It is invoked only after the final follow-up dialog
        /// has closed and pending operations have been flushed.
        /// </summary>
        private Action _onNextTapped;

        // PVP
        public Transform PVPIconParent;
        public GameObject Eliminated;
        public GameObject NotEliminated;
        public GameObject ClaimButton;
        public GameObject CVADoubleRewardButtons;
        public LabelLocalization LeaveLabel;
        /// <summary>
        /// Slots that RewardPlateAnimated.CreatePlate fills. Each Set*Rewards method starts its own
        /// index at 0 and passes it by ref, so consecutive calls can move through these slots.
        /// </summary>
        public List<Transform> RewardPlatePositions = new List<Transform>();
        public BragInput BragInput;
        public GameObject shareToFacebook;
        public GameObject ClanWarBundle;
        public GameObject Fight;
        public GameObject EmptyCell;
        
        
        /// <summary>
        /// Only the mission path sets this. It stays null for duels and clan wars, which keeps
        /// ShowRewardsIfNeeded from queuing a reward dialog there.
        /// </summary>
        private RewardRef _pveReward;
        private List<StoreItemRef> _droppedItems;
        private List<StoreItemRef> _droppedWeaponParts;
        /// <summary>
        /// Double-reward video offer. SetPVEResult resets it to null when the video cannot be
        /// offered, so null here means the video buttons are hidden and the later video code paths
        /// do nothing.
        /// </summary>
        private CVAOfferRef _offer;
        /// <summary>
        /// Set once the video ad is launched. After that, taps on next and on the video button are
        /// ignored.
        /// </summary>
        private bool _isCVAWatchStarted;
        /// <summary>
        /// Guards OnLastDialogClosed so it runs only once.
        /// </summary>
        private bool _lastDialogWasClosed;
        private MissionRef _mission;
        /// <summary>
        /// Queue of follow-up dialogs built in NextStep. Init subscribes OnLastDialogClosed to its
        /// finish event.
        /// </summary>
        private ActionSequence _dialogsSeq = new ActionSequence();
        private Zenmetor.SoundManager.ISoundEffectInstance _sound;
        /// <summary>
        /// Brag category passed to BragInputDialog. The mission factory never sets it, so it keeps
        /// the enum default there.
        /// </summary>
        private Cmd_sendDefenseBragMail.Type _pvpBragType;

        /// <summary>
        /// Reads the mission from the last played mission id in game state, not from a parameter.
        /// Intel is awarded only on a win: a loss passes 0, so no intel plate appears. Brag input
        /// and sharing are always off for missions.
        /// </summary>
        public static ResultDialog CreateFromMission(bool win, RewardRef reward, List<string> droppedItems, Action onNextTapped)
        {
            ResultDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            MissionRef mission = Env.play.reference.Get<MissionRef>((InternedString)Env.play.rules.gameState.LastPlayedMissionID);
            dialog.SetPVEResult(win, mission);
            dialog.PlaySoundStinger(win);
            dialog.SetPVERewards(reward, win ? mission.intel : 0);
            dialog.SetDropRewards(droppedItems);
            dialog.SetupButtons(win);
            dialog.SetupBragInput(false, Cmd_sendDefenseBragMail.Type.DEFAULT);
            dialog.SetupShare(false, false);
            dialog._onNextTapped = onNextTapped;
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// Fills the dialog from the opponent data in data. Brag input is enabled on every win, and
        /// sharing only for a real PvP win.
        /// </summary>
        public static ResultDialog CreateFromDuel(ResultDialogData data, Action onNextTapped)
        {
            ResultDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            dialog.SetPVPResult(data);
            dialog.PlaySoundStinger(data.reward.Win);
            dialog.SetPVPRewards(data.reward);
            dialog.SetDropRewards(data.droppedItems);
            dialog.SetupButtons(data.reward.Win);
            dialog.SetupBragInput(data.reward.Win, Cmd_sendDefenseBragMail.Type.DEFAULT);
            dialog.SetupShare(data.isRealPvp, data.reward.Win);
            dialog._onNextTapped = onNextTapped;
            dialog._pvpBragType = Cmd_sendDefenseBragMail.Type.DEFAULT;
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// Works like the duel factory, but with clan war rewards. Brag input needs both a win and
        /// needBrag. !attackedEmptyCell is passed as the real-PvP flag, so a win on an empty cell
        /// never offers sharing.
        /// </summary>
        public static ResultDialog CreateFromClanWar(ResultDialogData data, Action onNextTapped)
        {
            ResultDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultDialog;
            dialog.SetPVPResult(data);
            dialog.PlaySoundStinger(data.reward.Win);
            dialog.SetClanWarRewards(data.reward);
            dialog.SetDropRewards(data.droppedItems);
            dialog.SetupButtons(data.reward.Win);
            dialog.SetupBragInput(data.reward.Win && data.needBrag, Cmd_sendDefenseBragMail.Type.CLANWAR);
            dialog.SetupShare(!data.attackedEmptyCell, data.reward.Win);
            dialog._onNextTapped = onNextTapped;
            dialog._pvpBragType = Cmd_sendDefenseBragMail.Type.CLANWAR;
            dialog.Init();
            // These overrides must come after Init. Init hides ClanWarBundle and turns IconParent
            // and Name back on, so anything set before it would be undone.
            dialog.ClanWarBundle.SetActive(true);
            if (data.attackedEmptyCell)
            {
                dialog.IconParent.gameObject.SetActive(false);
            }
            dialog.Fight.SetActive(!data.attackedEmptyCell);
            dialog.EmptyCell.SetActive(data.attackedEmptyCell);
            dialog.Name.gameObject.SetActive(false);

            // Produces "<localized title> : <enemy clan id>". With no clan state, only the title
            // and the separator remain.
            string attackedClanName = Strings.GetString("LID_CLAN_SCREEN_TITLE") + " : ";
            if (Env.clan.rules.state != null)
            {
                attackedClanName += Env.clan.rules.state.war.enemyClanId;
            }
            // Labels in the bundle are matched by GameObject name. A prefab label not named
            // exactly "ClanTitle" or "Name" keeps its previous text.
            var texts = dialog.ClanWarBundle.transform.GetComponentsInChildren<LabelLocalization>();
            foreach (var text in texts)
            {
                if (text.name == "ClanTitle")
                {
                    text.nonLocalizedText = attackedClanName;
                }
                if (text.name == "Name")
                {
                    text.nonLocalizedText = Env.staticData.OpponentName;
                }
            }
            return dialog;
        }

        /// <summary>
        /// Decides whether the double-reward video is offered, sets the victory or defeat visuals,
        /// and shows the panel for the mission's objective type.
        /// </summary>
        private void SetPVEResult(bool win, MissionRef mission)
        {
            _mission = mission;
            
            _offer = Env.play.rules.GetDoubleMissionRewardCVAOffer(Env.play.rules.gameState.LastPlayedMissionID);
            // The video is offered only when all of these hold: the player won, no tutorial is
            // running, an offer exists for this mission, and the ad zone whose id contains the
            // lowercase environment name is preloaded. OnWatchCVAVideoTapped repeats the same zone
            // lookup.
            bool isCVALoaded = win &&
                               !TutorialProps.InProgress &&
                               _offer != null &&
                               AAds_Wrapper.Instance.IsVideoAdPreloaded(
                                   _offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault()
                               );
            

            // Clearing the offer here lets OnWatchCVAVideoTapped and OnLastDialogClosed treat a
            // null _offer as "video not offered".
            if (isCVALoaded == false)
            {
                _offer = null;
            }

            // Exactly one of the plain claim button and the video buttons is active.
            ClaimButton.SetActive(!isCVALoaded);
            CVADoubleRewardButtons.SetActive(isCVALoaded);

            Title.nonLocalizedText = win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");
            ResultWin.SetActive(win);
            ResultLose.SetActive(!win);

            // Show specific objectives
            bool hasEliminateObejctive = false;
            // Each counted objective reads its live count from the current gameplay objective,
            // animates that count into its own label, and uses it in the result message. The boss
            // objectives share one branch that fills the eliminate panel instead.
            switch (mission.objective)
            {
                case ObjectiveType.KillAll:
                    // For completing kill all mission, we can display the number of enemeis killed.
                    var objective = GameplayController.ObjectiveController.Objective as ObjectiveKillAll;
                    var numKilled = objective.EnemiesKilled;
                    UIAnimationPresets.SetCountAndAnimate(ValueKilled, numKilled, 1.8f);

                    ObjectiveLabel.nonLocalizedText = win ?
                        LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) :
                        LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective);

                    break;
                case ObjectiveType.PlantBomb:
                    var objectiveBomb = GameplayController.ObjectiveController.Objective as ObjectivePlantBomb;
                    var numPlantedBombs = objectiveBomb.BombsPlanted;
                    UIAnimationPresets.SetCountAndAnimate(BombsPlanted, numPlantedBombs, 1.8f);

                    ObjectiveLabel.nonLocalizedText = string.Format(
                        win ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), numPlantedBombs);
                    break;
                case ObjectiveType.DestroyObject:
                    var objectiveDestroy = GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject;
                    // Floors the destroyed-objects price and formats it with "n0" group
                    // separators. For example, 12345.7 becomes 12345 and shows as 12,345 under an
                    // English culture.
                    var destroyValue = Mathf.FloorToInt(objectiveDestroy.ObjectsDestroyedPrice);
                    UIAnimationPresets.SetCountAndAnimate(ValueDestroyed, destroyValue, 1.8f, f => f.ToString("n0"));

                    ObjectiveLabel.nonLocalizedText = string.Format(
                        win ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), destroyValue.ToString("n0"));
                    break;
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    hasEliminateObejctive = true;

                    Name.nonLocalizedText = Strings.GetString(mission.lid_boss_name);
                    Eliminated.SetActive(win);
                    NotEliminated.SetActive(!win);
                    var icon = Utils.LoadAndInstantiate(mission.icon_prefab_path_result);
                    Utils.PlaceUnder(icon, IconParent);
                    // Passing true includes inactive children, so every widget in the instantiated
                    // boss icon has its width and height run through RoundToInt.
                    var widgets = icon.GetComponentsInChildren<UIWidget>(true);
                    for (int i = 0; i < widgets.Length; i++)
                    {
                        widgets[i].width = Mathf.RoundToInt(widgets[i].width);
                        widgets[i].height = Mathf.RoundToInt(widgets[i].height);
                    }

                    ObjectiveLabel.nonLocalizedText = string.Format(
                        win ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), Strings.GetString(mission.lid_boss_name));
                    break;
                default:
                    ObjectiveLabel.nonLocalizedText = win ?
                        LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) :
                        LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective);
                    break;
            }

            // Exactly one of the regular and eliminate panels shows. Each counter panel shows only
            // for its own objective, so boss and default objectives show none of them.
            RegularObjective.SetActive(!hasEliminateObejctive);
            EliminateObjective.SetActive(hasEliminateObejctive);

            KillAllObjective.SetActive(mission.objective == ObjectiveType.KillAll);
            PlantBombObjective.SetActive(mission.objective == ObjectiveType.PlantBomb);
            DestroyObjective.SetActive(mission.objective == ObjectiveType.DestroyObject);

            // Mission results never show the opponent skin icon.
            PVPIconParent.gameObject.SetActive(false);
        }

        /// <summary>
        /// PvP has no video offer, so the claim button always shows. The opponent is always
        /// presented through the eliminate panel, using the opponent name from static data.
        /// </summary>
        private void SetPVPResult(ResultDialogData data)
        {
            ClaimButton.SetActive(true);
            CVADoubleRewardButtons.SetActive(false);

            Title.nonLocalizedText = data.reward.Win ? Strings.GetString("LID_VICTORY") : Strings.GetString("LID_DEFEAT");
            ResultWin.SetActive(data.reward.Win);
            ResultLose.SetActive(!data.reward.Win);

            Name.nonLocalizedText = Env.staticData.OpponentName;
            Eliminated.SetActive(data.reward.Win);
            NotEliminated.SetActive(!data.reward.Win);

            PVPIconParent.gameObject.SetActive(true);
            // A null or empty skin id falls back to the reference value
            // "default_player_body_skin_id".
            string opponentSkinId = string.IsNullOrEmpty(data.opponentSkinId) == true
                ? Env.play.reference.GetString("default_player_body_skin_id")
                : data.opponentSkinId;
            PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>((InternedString)opponentSkinId);
            if (string.IsNullOrEmpty(skin.skinAsOpponentIconPrefab) == false)
            {
                // If loading the icon throws, the exception is logged as handled and the dialog
                // still opens, just without the opponent icon.
                try
                {
                    GameObject icon = Utils.LoadAndInstantiate(skin.skinAsOpponentIconPrefab);
                    Utils.PlaceUnderAndApplyLayer(icon, PVPIconParent);
                }
                catch (Exception e)
                {
                    Crittercism.Crittercism.LogHandledException(e);
                }
            }
            RegularObjective.SetActive(false);
            EliminateObjective.SetActive(true);
        }

        /// <summary>
        /// Stores the mission reward for the later reward dialog. The only plate laid out here is
        /// intel, and only when missionIntel is above 0.
        /// </summary>
        private void SetPVERewards(RewardRef reward, int missionIntel)
        {
            _pveReward = reward;

            int i = 0;

            if (missionIntel > 0)
            {
                RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/IntelResultRewardPlate", missionIntel);
            }
        }

        /// <summary>
        /// Resolves each dropped id to a store item and also collects the weapon parts into their
        /// own list. A weapon part therefore appears both in the drop dialog and in its own
        /// craft-part dialog. Null input clears both lists, which skips both steps.
        /// </summary>
        private void SetDropRewards(List<string> droppedItems)
        {
            if (droppedItems != null)
            {
                _droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>((InternedString)i)).ToList();
                _droppedWeaponParts = _droppedItems
                    .Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart())
                    .ToList();
            }
            else
            {
                _droppedItems = null;
                _droppedWeaponParts = null;
            }
        }

        /// <summary>
        /// The third-currency plate shows vault plus supply, for example 30 + 20 = 50. The
        /// third-currency and VP plates are always created, even when their value is 0.
        /// </summary>
        private void SetPVPRewards(RewardData reward)
        {
            int i = 0;

            RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/TCResultRewardPlate", reward.ThirdCurrencyVault + reward.ThirdCurrencySupply);
            RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/VPResultRewardPlate", reward.VictoryPoints);

            // AP and win-streak plates appear only during an event, meaning CurrentEventName is
            // non-empty. The streak plate needs consecutiveWins above 1: with 1 there is no plate,
            // and with 3 it shows LID_WINS_IN_A_ROW formatted with 3.
            bool isEvent = !string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName);
            if (isEvent)
            {
                RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/APResultRewardPlate", reward.AP);
                int consecutiveWins = Env.play.rules.gameState.consecutiveWins;
                if (consecutiveWins > 1)
                {
                    RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/WinStreakResultRewardPlate", Zenmetor.Localization.Strings.GetStringFormat("LID_WINS_IN_A_ROW", consecutiveWins));
                }
            }
        }

        /// <summary>
        /// Unlike the duel path, the VP plate is skipped when VictoryPoints is 0, so a clan war
        /// result may show no plates at all.
        /// </summary>
        private void SetClanWarRewards(RewardData reward)
        {
            int i = 0;

            // INFO: For now, display only VP as clan war reward.
            if (reward.VictoryPoints > 0)
            {
                RewardPlateAnimated.CreatePlate(ref i, RewardPlatePositions, "GUI/Menu/Prefabs/VPResultRewardPlate", reward.VictoryPoints);
            }
        }

        /// <summary>
        /// The share button needs platform sharing allowed, a real PvP fight and a win.
        /// ShowShareDialogIfNeeded later checks its active state.
        /// </summary>
        private void SetupShare(bool isRealPvp, bool win)
        {
            if (shareToFacebook != null)
            {
                shareToFacebook.gameObject.SetActive(Env.fb.sharingAllowed && isRealPvp && win);
            }
        }

        /// <summary>
        /// The button label reads Claim on a win and Leave on a loss.
        /// </summary>
        private void SetupButtons(bool win)
        {
            LeaveLabel.nonLocalizedText = win ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_LEAVE");
        }

        /// <summary>
        /// Keeps the stinger instance in _sound so OnLastDialogClosed can stop and dispose it when
        /// the dialog closes.
        /// </summary>
        private void PlaySoundStinger(bool win)
        {
            _sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(
              Env.play.reference.GetString(win ? "sting_mission_success" : "sting_mission_failure")
              );
            _sound.Play();
            Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.Sfx);
        }

        private void SetupBragInput(bool bragEnabled, Cmd_sendDefenseBragMail.Type pvpType)
        {
            BragInput.SetupBragInput(bragEnabled, pvpType);
        }

        /// <summary>
        /// Subscribes OnLastDialogClosed to the sequence's finish event and restores the defaults
        /// that the clan war factory then overrides.
        /// </summary>
        public override void Init()
        {
            base.Init();

            _dialogsSeq.OnFinish += (action) => { OnLastDialogClosed(); };

            ClanWarBundle.SetActive(false);
            IconParent.gameObject.SetActive(true);
            Name.gameObject.SetActive(true);
        }

        /// <summary>
        /// Ignored when there is no offer or a video was already launched. On finding a zone, it
        /// marks the watch as started, saves the mission id for the double reward, shows the ad and
        /// calls NextStep directly, because OnNextTapped would now return early. With no matching
        /// zone, it falls back to the normal next flow, which still runs because the watch flag
        /// stays false.
        /// </summary>
        public void OnWatchCVAVideoTapped()
        {
            if (_offer != null && _isCVAWatchStarted == false)
            {
                string foundZoneId = string.Empty;
                foreach (string zoneId in _offer.adColonyZoneIds)
                {
                    if (zoneId.Contains(Env.ids.envName.ToString().ToLower()) == true)
                    {
                        foundZoneId = zoneId;
                        break;
                    }
                }

                ADebug.Log("DDD: ResultDialog.OnWatchCVAVideoTapped -> zone_id = " + foundZoneId);
                if (!string.IsNullOrEmpty(foundZoneId))
                {
                    _isCVAWatchStarted = true;
                    AAds_Wrapper.buttonCVAPressed = true;
                    string missionId = _mission.id;
                    Env.play.SaveDoubleRewardCVAMission(missionId);
                    AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, foundZoneId);
                    NextStep();
                }
                else
                {
                    ADebug.LogError("DDD: ResultDialog.OnWatchCVAVideoTapped -> Failed to show video with id = " + _offer.id);
                    OnNextTapped();
                }
            }
        }


        /// <summary>
        /// Taps are ignored while the sequence is running or once the video has been launched. This
        /// stops a repeat tap from queuing the follow-up dialogs a second time.
        /// </summary>
        public void OnNextTapped()
        {
            if (_dialogsSeq.actionState == ActionState.Started || _isCVAWatchStarted == true)
                return;

            NextStep();
        }

        /// <summary>
        /// The call order sets the order in which follow-up dialogs appear: brag, mission reward,
        /// drops, each weapon part, then share. Each queued step is a pair: a call that opens the
        /// dialog, followed by a signal fired from that dialog's close callback.
        /// </summary>
        public void NextStep()
        {          
            ShowBragIfNeeded();
            ShowRewardsIfNeeded();
            ShowDropsIfNeeded();
            ShowWeaponPartsDropIfNeeded();
            ShowShareDialogIfNeeded();
            _dialogsSeq.Start();
        }

        /// <summary>
        /// Needs platform sharing allowed, the user's share preference, and the share button left
        /// active by SetupShare. The signal fires whether or not sharing succeeds; analytics are
        /// logged only on success.
        /// </summary>
        private void ShowShareDialogIfNeeded()
        {
            if (Env.fb.sharingAllowed && Env.fb.userSharePreference && shareToFacebook.gameObject.activeSelf)
            {
                ActionSignal dialogClosedSignal = new ActionSignal();

                ActionCall shareDialog = new ActionCall(() =>
                {
                    Env.fb.ShareWithDialog(Facebook.ShareAdapter.SharePvpWin(Env.play.rules.gameState.consecutiveWins), (success) =>
                    {
                        if (success)
                        {
                            Env.gameAnalytics.SOC_FB_BRAG(Zenmetor.ZenmetorAnalytic.Facebook.BragType.Pvp);
                        }
                        dialogClosedSignal.FireSignal();
                    });
                });
                _dialogsSeq.Add(shareDialog);
                _dialogsSeq.Add(dialogClosedSignal);
            }
        }

        /// <summary>
        /// A selected input is submitted right away with no dialog. An input still showing its
        /// default text gets the brag dialog queued. Any other state queues nothing.
        /// </summary>
        private void ShowBragIfNeeded()
        {
            if (BragInput.IsEnabled)
            {
                if (BragInput.WasSelected)
                {
                    BragInput.Submit();
                }
                else if (string.Equals(BragInput.Input.value, BragInput.Input.defaultText) == true)
                {
                    ActionSignal dialogClosedSignal = new ActionSignal();

                    ActionCall bragInpuDialog = new ActionCall(() =>
                        {                                                              
                            BragInputDialog.Create(() => dialogClosedSignal.FireSignal(), _pvpBragType);
                        });
                    _dialogsSeq.Add(bragInpuDialog);
                    _dialogsSeq.Add(dialogClosedSignal);
                }
            }
        }


        /// <summary>
        /// Only the mission path sets _pveReward, and the reward dialog opens only for rewards that
        /// contain store items.
        /// </summary>
        private void ShowRewardsIfNeeded()
        {
            if (_pveReward != null && _pveReward.store_items.Count > 0)
            {
                ActionSignal dialogClosedSignal = new ActionSignal();

                ActionCall rewardDialog = new ActionCall(() =>
                    {                        
                        MissionRewardDialog.Create(_pveReward, () => dialogClosedSignal.FireSignal());
                    });
                _dialogsSeq.Add(rewardDialog);
                _dialogsSeq.Add(dialogClosedSignal);
            }
        }

        private void ShowDropsIfNeeded()
        {
            if (_droppedItems != null && _droppedItems.Count > 0)
            {
                ActionSignal dialogClosedSignal = new ActionSignal();

                ActionCall dropRewardDialog = new ActionCall(() =>
                    {                                              
                        DropDialog.Create(_droppedItems, true, Strings.GetString("LID_DROP_TITLE"), () => dialogClosedSignal.FireSignal());
                    });
                _dialogsSeq.Add(dropRewardDialog);
                _dialogsSeq.Add(dialogClosedSignal);
            }
        }

        /// <summary>
        /// Queues one dialog per weapon part. currentIndex copies i because the lambdas run later,
        /// and a for-loop variable captured directly would show its final value to all of them. The
        /// second argument marks the last part: with 3 parts, only index 2 passes true.
        /// </summary>
        private void ShowWeaponPartsDropIfNeeded()
        {
            if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0)
            {
                int total = _droppedWeaponParts.Count;
                for (int i = 0; i < total; i++)
                {
                    StoreItemRef droppedWeaponPart = _droppedWeaponParts[i];

                    int currentIndex = i;
                    var dialogClosedSignal = new ActionSignal();
                    ActionCall weaponPartDropRewardDialog = new ActionCall(() =>
                    {
                        CraftPartRewardDialog.Create(droppedWeaponPart, currentIndex == total - 1, () => dialogClosedSignal.FireSignal());
                    });

                    _dialogsSeq.Add(weaponPartDropRewardDialog);
                    _dialogsSeq.Add(dialogClosedSignal);
                }
            }
        }

        /// <summary>
        /// Shows a wait modal while the operations queue is flushed. In the flush callback it
        /// clears the video-ad analytic if the video was offered but never watched, hides the wait
        /// modal, destroys this dialog, invokes the caller's callback, and finally stops and
        /// releases the stinger.
        /// </summary>
        private void OnLastDialogClosed()
        {
            if (_lastDialogWasClosed == true)
                return;

            _lastDialogWasClosed = true;

            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
                {
                    if (_offer != null && _isCVAWatchStarted == false)
                    {
                        Env.gameAnalytics.Clear_CVA_AD();
                    }
                    DialogWait.HideModal();
                    Destroy();
                    LangUtils.InvokeEvent(_onNextTapped);
                    if (_sound != null)
                    {
                        _sound.Stop();
                        _sound.Dispose();
                        _sound = null;
                    }
                });
        }

        /// <summary>
        /// Input for the duel and clan war factories. reward.Win drives every win or lose visual,
        /// and droppedItems may be null.
        /// </summary>
        public class ResultDialogData
        {
            public RewardData reward;
            public List<string> droppedItems;
            public bool needBrag;
            public bool attackedEmptyCell; //If PvP - is it attack, or was clan war cell empty (true - empty cell)
            public bool isRealPvp; //is PvP or just simple fight
            public string opponentSkinId; //can be null
        }
    }
}
