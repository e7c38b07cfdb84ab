/*
 * Fills a campaign briefing side panel for one mission. It shows a title and description formatted
 * with an objective parameter, an objective icon, one weapon plate per side, reward plates and a
 * drop-list button, and swaps to a separate layout for trial missions. Init is the entry point and
 * sets the state that OnPlayButton and OnViewDrop later read. Trial missions go through
 * ShowTrialBriefing, which locks the play button until the needed asset packs are up to date.
 * Pressing play either shows a vault-overflow warning dialog or calls Fight, which marks the
 * mission started so that later presses are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLC;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using Zenmetor.UIAnimation;
using static Zenmetor.UIAnimation.Interpolators;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CampaignScreenSidePanelBriefing : CampaignScreenSidePanel
    {
        /// <summary>
        /// Resource path handed to the base Create overload by the static Create below.
        /// </summary>
        private const string PREFAB_PATH = "GUI/Menu/Prefabs/Map/CampaignScreenSidePanelBriefing";

        public UIWidget Background;
        public UIPositionsSwitcher PositionSwitcher;

        public LabelLocalization MissionDescriptionTitleRegular;
        public LabelLocalization MissionDescriptionTextRegular;

        public LabelLocalization MissionDescriptionTextTrial;
        public UISprite MissionLine;
        public List<LabelLocalization> MissionDescriptionTitleTrial = new List<LabelLocalization>();

        public Transform ObjectiveIconOffset;
        public Transform ObjectiveIconLine;
        public LabelLocalization MissionObjectivePrimary;
        public LabelLocalization MissionObjectiveSecondary;

        public GameObject WeaponPlatePrefab;
        public GameObject WeaponPlateEmptyPrefab;
        public GameObject WeaponPlateEmptyElitePrefab;
        public Transform LeftWeaponParent;
        public Transform RightWeaponParent;

        public List<Transform> RewardPlatesPositions = new List<Transform>();
        public WidgetsCenterer RewardsCenterer;
        public GameObject ViewDropButton;

        public LabelLocalization WeaponPower;
        public StoreItemIcon StoreIcon;
        public ItemStarsPlate StarsPlate;
        public DLCDownloadManager DownloadManager;

        public GameObject RegularGroup;
        public GameObject TrialGroup;

        /// <summary>
        /// Set by Fight and cleared by every Init; while true, OnPlayButton returns at once, so a
        /// second press after launching does nothing.
        /// </summary>
        private bool _missionStarted = false;
        private bool _cheatMission;
        private GameObject _weaponIcon;
        /// <summary>
        /// Hold the plates currently shown on each side, so InitWeapon can destroy the old plate
        /// before building a new one when Init runs again.
        /// </summary>
        private GameObject _leftWeaponPlate;
        private GameObject _rightWeaponPlate;
        /// <summary>
        /// Filled by Init; it decides whether ViewDropButton is visible and is what OnViewDrop
        /// shows. It stays empty until Init runs.
        /// </summary>
        private List<DropRef> _possibleDrop = new List<DropRef>();

        public static CampaignScreenSidePanel Create(PVECampaignScreen parentScreen)
        {
            return Create(parentScreen, PREFAB_PATH);
        }

        public override Vector2 GetSize() => Background.localSize;

        /// <summary>
        /// Reads the trial item as a player weapon to show its power, icon and stars, and gates
        /// those views on asset-pack download status.
        /// </summary>
        private void ShowTrialBriefing()
        {
            var playerWeaponRef = _mission.weapon_trial_item.item as PlayerWeaponRef;
            WeaponPower.nonLocalizedText = UIUtil.ToShortString(playerWeaponRef.power);

            // Gathers the packs the trial needs: the weapon's pack, the item's icon pack, then the
            // mission's own packs. Empty ids are skipped, so the list can end up empty.
            var packs = new List<InternedString>();
            if (!string.IsNullOrEmpty(playerWeaponRef.pack_id))
            {
                packs.Add(playerWeaponRef.pack_id);
            }

            if (!string.IsNullOrEmpty(_mission.weapon_trial_item.icon_pack_id))
            {
                packs.Add(_mission.weapon_trial_item.icon_pack_id);
            }

            if (_mission.pack_id != null && _mission.pack_id.Count > 0)
            {
                packs.AddRange(_mission.pack_id);
            }

            // Passes this method and the pack list to DownloadManager.Init, then reads the status.
            // Only UpToDate counts as downloaded. Any other status hides the description and store
            // icon and locks the play button.
            DownloadManager.Init(ShowTrialBriefing, packs);

            var status = DownloadManager.GetStatus();
            var downloaded = status == AssetBundlePack.Status.UpToDate;

            MissionDescriptionTextTrial.gameObject.SetActive(downloaded);

            UIUtil.InitItemIconWithStoreItem(StoreIcon, Env.play.GetStoreItemFor(playerWeaponRef));
            StoreIcon.gameObject.SetActive(downloaded);
            StarsPlate.SetCount(playerWeaponRef);
            // Every trial title label gets the same localized name of the trial item.
            MissionDescriptionTitleTrial.ForEach((tr) => tr.nonLocalizedText = Strings.GetString(_mission.weapon_trial_item.Get_lid()));

            ScreensManager.Instance.BottomBoard.SetPlayButtonLock(!downloaded);
        }

        /// <summary>
        /// Calls base.Init before anything here reads _mission. The rest of the method rebuilds
        /// every part of the panel, so calling it again for another mission replaces the earlier
        /// content.
        /// </summary>
        public override void Init(MissionRef mission, bool cheat)
        {
            base.Init(mission, cheat);

            _missionStarted = false;
            _cheatMission = cheat;

            bool isTrial = _mission.mission_type == MissionType.trial;
            // Layout position 1 is used for trials and 0 for every other mission type.
            PositionSwitcher.SetPositionNumber(isTrial ? 1 : 0);

            // Chooses the value substituted into the texts. Boss-kill objectives use the localized
            // boss name, DestroyObject uses the separated price, and PlantBomb uses the parameter
            // parsed as an int ("3" gives "3", empty gives "0"). Any other objective leaves it
            // empty.
            var objectiveParam = string.Empty;
            switch (_mission.objective)
            {
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    objectiveParam = Strings.GetString(_mission.lid_boss_name);
                    break;
                case ObjectiveType.DestroyObject:
                    objectiveParam = ObjectiveDestroyObject.GetSeparatedPrice(_mission.objective_parameter);
                    break;
                case ObjectiveType.PlantBomb:
                    objectiveParam = string.Empty + (!string.IsNullOrEmpty(_mission.objective_parameter)
                                         ? int.Parse(_mission.objective_parameter)
                                         : 0);
                    break;
            }

            // When lid_name is null, the mission id is used as the format key. The description
            // below falls back the same way.
            MissionDescriptionTitleRegular.nonLocalizedText = Strings.GetStringFormat(mission.lid_name == null ? (string)mission.id : mission.lid_name, objectiveParam);

            string missionDescription = Strings.GetStringFormat(
                mission.lid_description_full == null ? (string)mission.id : mission.lid_description_full,
                objectiveParam);

            MissionDescriptionTextRegular.nonLocalizedText = missionDescription;
            // Both layouts get the same description text, so switching groups later needs no
            // re-formatting.
            MissionDescriptionTextTrial.nonLocalizedText = missionDescription;

            // Clears the icon from any earlier Init. The icon line starts hidden and is shown only
            // when an icon was actually instantiated, which never happens for trial missions.
            ObjectiveIconOffset.DestroyChildren();

            var icon_path = _mission.icon_prefab_path_briefing;
            if (ObjectiveIconLine != null)
            {
                ObjectiveIconLine.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(icon_path) && !isTrial)
            {
                var icon = Utils.LoadAndInstantiate(icon_path);
                if (icon != null)
                {
                    Utils.PlaceUnder(icon, ObjectiveIconOffset);
                    if (ObjectiveIconLine != null)
                    {
                        ObjectiveIconLine.gameObject.SetActive(true);
                    }
                }
            }

            // Each briefing line is a localized pattern whose {0} receives objectiveParam.
            MissionObjectivePrimary.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringBriefing1(mission.objective), objectiveParam);
            MissionObjectiveSecondary.nonLocalizedText = string.Format(LocalizationHelper.ToLocalizedStringBriefing2(mission.objective), objectiveParam);

            // Non-trial missions explicitly unlock the play button, which clears a lock left by a
            // trial briefing shown earlier.
            if (isTrial)
            {
                ShowTrialBriefing();
            }
            else
            {
                ScreensManager.Instance.BottomBoard.SetPlayButtonLock(false);
            }

            RegularGroup.SetActive(!isTrial);
            TrialGroup.SetActive(isTrial);

            InitWeapons(mission);

            // Empties every reward slot before adding plates. missionIndex is passed by ref so
            // CreatePlate can advance it. Plates are added in order: XP, then each currency, then
            // intel.
            RewardPlatesPositions.ForEach((t) => t.DestroyChildren());

            int missionIndex = 0;
            RewardRef rewardRef = Env.play.reference.Find<RewardRef>(mission.reward_id_win);
            if (rewardRef.xp > 0)
            {
                RewardPlate.CreatePlate(ref missionIndex, RewardPlatesPositions, "GUI/Menu/Prefabs/XPRewardPlate",
                    rewardRef.xp);
            }

            if (rewardRef.currencies != null)
            {
                for (int i = 0; i < rewardRef.currencies.Count; ++i)
                {
                    var currencyAmount = rewardRef.currencies[i];
                    var plate = RewardPlate.CreatePlate(ref missionIndex, RewardPlatesPositions,
                        "GUI/Menu/Prefabs/CurrencyRewardPlate", currencyAmount.amount);
                    // Each currency plate's icon is set from the currency id of that reward entry.
                    var currencyIcon = plate.GetComponent<CurrencyRewardPlate>().currencyIcon;
                    currencyIcon.Init(currencyAmount.currencyId, null);
                }
            }

            if (mission.intel > 0)
            {
                // Elite missions use the elite intel plate prefab.
                var path = !mission.IsElite
                    ? "GUI/Menu/Prefabs/IntelRewardPlate"
                    : "GUI/Menu/Prefabs/IntelEliteRewardPlate";
                RewardPlate.CreatePlate(ref missionIndex, RewardPlatesPositions, path, mission.intel);
            }

            // The drop button is shown only when at least one possible drop exists. The centerer
            // runs after all plates have been created.
            _possibleDrop = Env.play.GetPossibleDropForMission(mission).ToList();
            ViewDropButton.SetActive(_possibleDrop.Count > 0);
            RewardsCenterer.Center();

            // Animations run only when the UI animation level is above zero. AddMissingComponent
            // reuses a component left by an earlier Init instead of adding a second one.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                MissionDescriptionTitleRegular.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>().
                    Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play();

                MissionDescriptionTitleTrial.ForEach((tr) => tr.gameObject.AddMissingComponent<UIAnimationTypingTextWithSticking>().
                    Setup(0.4f, 0.2f, 0.5f, 0.5f, EasingType.Linear).Pause().Play());

                MissionDescriptionTextRegular.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(0.7f, 1f, EasingType.Linear).Pause().Play();
                MissionDescriptionTextTrial.gameObject.AddMissingComponent<UIAnimationTypingText>().Setup(0.7f, 1f, EasingType.Linear).Pause().Play();
                MissionLine.gameObject.AddMissingComponent<UIAnimationScaleAbsolute>().Setup(new Vector2(0.1f, 1f), Vector2.one, 0.3f, 0.3f, EasingType.Linear).ForcePlay();
                UIAnimationPresets.SetupPresetSmallBlink(
                    MissionObjectivePrimary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>()).
                    Setup(1f, 0.3f, EasingType.Linear).ForcePlay();
                UIAnimationPresets.SetupPresetSmallBlink(
                    MissionObjectiveSecondary.gameObject.AddMissingComponent<UIAnimationShaderDistortionTextureLabel>()).
                    Setup(1.2f, 0.3f, EasingType.Linear).ForcePlay();

            }
        }

        /// <summary>
        /// Ignored once the mission has started; otherwise it either warns about vault overflow or
        /// fights directly.
        /// </summary>
        public override void OnPlayButton()
        {
            if (_missionStarted)
            {
                return;
            }

            // The warning needs both the overflow condition and tutorial permission. The warning
            // dialog's attack button still leads to Fight.
            if (RewardOverhelmsBaseCapacity() && TutorialProps.CanShowBaseOverhelmWarning)
            {
                ShowBaseOverhelmWarningDialog();
            }
            else
            {
                Fight();
            }
        }

        public void OnViewDrop()
        {
            if (_possibleDrop.Count > 0)
            {
                DropDialog.Create(_possibleDrop, Strings.GetString("LID_POSSIBLE_DROP"), null);
            }
        }

        /// <summary>
        /// Free space is the initial vault cap minus the current vault-currency amount. The result
        /// is true only when the win reward gives vault currency, base upgrades are not all
        /// complete, and either there is no free space or reward/free exceeds 1 plus the configured
        /// percent. For example, free 1000, reward 1500 and percent 20 give 1.5 &gt; 1.2, so true;
        /// a reward of 1100 gives 1.1, so false.
        /// </summary>
        private bool RewardOverhelmsBaseCapacity()
        {
            RewardRef rewardRef = Env.play.reference.Find<RewardRef>(_mission.reward_id_win);
            PlayRules playRules = Env.play.rules;

            string vault = playRules.GetCurrencyRules().GetVaultCurrency();
            double vaultFreeSpace = playRules.GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap) - playRules.GetCurrencyRules().GetCurrencyAmount(vault);
            bool allBaseUpgradesCompleted = Env.play.AreAllBaseUpgradesCompleted();
            long vaultReward = Env.play.rules.GetCurrencyAmountInReward(vault, rewardRef);

            return rewardRef != null && vaultReward > 0 && !allBaseUpgradesCompleted && (vaultFreeSpace <= 0 || (vaultReward / vaultFreeSpace) > (1 + RefUtils.GetInt(playRules.reference, "tc_reward_overwhelm_percent_to_warn") * 0.01f));
        }

        private void ShowBaseOverhelmWarningDialog()
        {
            // Opens the upgrades screen for the currently equipped base.
            Action goToTheBase = delegate ()
            {
                ScreensManager.Instance.SwitchTo<UpgradesScreen>(screen => screen.Init(Env.play.GetEquippedBaseDescriptor()));
            };

            // The attack button calls Fight; the upgrade button goes to the base instead.
            GirlStandardDialog.Create(
                Strings.GetString("LID_TC_OVERWHELM_TITLE"),
                Strings.GetString("LID_TC_OVERWHELM_TEXT"),
                Strings.GetString("LID_TC_OVERWHELM_ATTACK"),
                Fight,
                Strings.GetString("LID_TC_OVERWHELM_UPGRADE"),
                goToTheBase);
        }

        /// <summary>
        /// Reads weapon types from the first room wave set only. The first type fills the left slot
        /// and the second fills the right.
        /// </summary>
        private void InitWeapons(MissionRef missionRef)
        {
            WeaponType[] availableWeaponTypes = _mission.room_wave_sets[0].GetAvailableWeapons();
            InitWeapon(missionRef, availableWeaponTypes[0], LeftWeaponParent, ref _leftWeaponPlate);
            InitWeapon(missionRef, availableWeaponTypes[1], RightWeaponParent, ref _rightWeaponPlate);
        }

        /// <summary>
        /// Destroys the previous plate immediately, then uses the first equipped weapon whose type
        /// matches. If no weapon of that type is equipped, or its tier is not allowed on this
        /// mission, a recommended store item is looked up for the block message.
        /// </summary>
        private void InitWeapon(MissionRef missionRef, WeaponType type, Transform parent, ref GameObject plate)
        {
            if (plate != null)
            {
                UnityEngine.Object.DestroyImmediate(plate);
                plate = null;
            }

            bool weaponIsEquippedButNotAvailableOnMission = false;
            PlayerWeaponRef equippedPlayerWeaponRef = null;

            foreach (string id in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
            {
                PlayerWeaponRef weapon = Env.play.reference.Get<PlayerWeaponRef>(id);
                if (weapon.Get_type() == type)
                {
                    equippedPlayerWeaponRef = weapon;
                    weaponIsEquippedButNotAvailableOnMission = Env.play.rules.IsWeaponAvailableOnMissionByTier(_mission, weapon) == false;
                    break;
                }
            }

            StoreItemRef recommendedStoreItemForMission = null;
            if (weaponIsEquippedButNotAvailableOnMission || equippedPlayerWeaponRef == null)
            {
                CategoryRef storeCategoryForWeaponType = Env.play.GetStoreCategoryForWeaponType(type);
                recommendedStoreItemForMission = StoreUtils.FindRecommendedWeaponForMission(_mission, (string)storeCategoryForWeaponType.id);
            }

            if (equippedPlayerWeaponRef != null)
            {
                // An equipped weapon gets a full plate with an upgrade button. If its tier is too
                // low for the mission, the plate also shows the required elite tier and the
                // recommendation.
                plate = Utils.Instantiate(WeaponPlatePrefab);
                WeaponPlate weaponPlate = plate.GetComponent<WeaponPlate>();
                weaponPlate.Init(equippedPlayerWeaponRef);
                weaponPlate.SetupUpgradeButton();

                if (weaponIsEquippedButNotAvailableOnMission)
                {
                    weaponPlate.InitBlockMessageEvolve(Strings.GetStringFormat("LID_YOU_NEED_EVOLVE_WEAPON_OF_TIER", _mission.chapter_ref.requiredEliteWeaponTier), recommendedStoreItemForMission);
                }
            }
            else
            {
                // With no matching weapon equipped, elite missions show an elite empty plate with
                // a required-tier message; other missions show a plain empty plate.
                GameObject weaponPlatePrefab = missionRef.IsElite ? WeaponPlateEmptyElitePrefab : WeaponPlateEmptyPrefab;

                plate = Utils.Instantiate(weaponPlatePrefab);

                if (missionRef.IsElite)
                {
                    var weaponPlate = plate.GetComponent<WeaponPlateEmptyElite>();
                    weaponPlate.Init(type);
                    weaponPlate.InitBlockMessage(Strings.GetStringFormat("LID_YOU_DONT_HAVE_EVOLVE_WEAPON_OF_TIER", _mission.chapter_ref.requiredEliteWeaponTier), recommendedStoreItemForMission);
                }
                else
                {
                    var emptyWeaponPlate = plate.GetComponent<WeaponPlateEmpty>();
                    emptyWeaponPlate.Init(type);
                }
            }

            // Reparents the plate under the slot and applies the parent's layer.
            Utils.PlaceUnderAndApplyLayer(plate, parent);
        }

        /// <summary>
        /// Sets the started flag first, so presses during the switch are ignored. Every launch
        /// sends MessageMissionStarted. Tutorial-driven missions then only notify the tutorial; all
        /// others build a PVE descriptor and start the game.
        /// </summary>
        private void Fight()
        {
            _missionStarted = true;
            ScreensManager.StartFrom<PVECampaignScreen>();
            PVECampaignScreen.LastTimeSidePanelWasShown = false;
            GameMessenger.Get<MessageMissionStarted>().Send(_mission.id);

            if (TutorialProps.MissionStartedByTutorial(_mission.id))
            {
                GameMessenger.Get<TutorialPlayPressedOnBriefingMessage>().Send();
            }
            else
            {
                PrototypeGame.Mission = MissionDescriptor.CreatePVE(_mission);
                PrototypeGame.Start();
            }
        }
    }
}
