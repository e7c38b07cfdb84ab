/*
 * Static flags that lock features, skip UI or relax mission rules while a tutorial runs. The main
 * tutorial counts as running whenever Env.tutorial is non-null. While it runs, most flags branch
 * on the saved step read from the game state's TutorialData. The drone, support drone, elite mode
 * and MDU tutorials count only while their object exists and reports Executing. Each getter reads
 * this state again on every call, so nothing is cached and a result changes as soon as a step or
 * tutorial object changes.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public static class TutorialProps
    {
        public static bool CommonTutorialCompleted
        {
            // This compares the saved step only, so unlike most flags below it does not need
            // Env.tutorial to exist.
            get { return CurrentStep == TutorialData.Step.Completed; }
        }
        
        public static bool AnyTutorialInProgress
        {
            // True if any one of the five tutorials is running.
            get { return InProgress || DroneTutorialInProgress || SupportDroneTutorialInProgress || EliteModeTutorialInProgress || MDUTutorialInProgress; }
        }

        public static bool AnyDialogsBlockedByTutorialInProgress
        {
            // The main, drone and support drone tutorials block dialogs outright. The elite mode
            // and MDU tutorials block them only while their steps report that dialogs can't be
            // shown.
            get { return InProgress || DroneTutorialInProgress || SupportDroneTutorialInProgress || (EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) || (MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs); }
        }

        public static bool InProgress
        {
            // The main tutorial is tested by presence alone, without the Executing check that the
            // other four tutorials use.
            get { return Env.tutorial != null; }
        }

        public static bool DroneTutorialInProgress
        {
            get { return Env.droneTutorial != null && Env.droneTutorial.Executing; }
        }

        public static bool SupportDroneTutorialInProgress
        {
            get { return Env.supportDroneTutorial != null && Env.supportDroneTutorial.Executing; }
        }

        public static bool EliteModeTutorialInProgress
        {
            get { return Env.eliteModeTutorial != null && Env.eliteModeTutorial.Executing; }
        }

        public static bool MDUTutorialInProgress
        {
            get { return Env.mduTutorial != null && Env.mduTutorial.Executing; }
        }

        public static TutorialData.Step CurrentStep
        {
            // The step comes from the saved game state, not from Env.tutorial, so callers can read
            // it with no tutorial running.
            get { return Env.play.rules.gameState.TutorialData.GetCurrentStep(); }
        }

        public static bool IsSupportDroneTutorialCompleted
        {
            get { return Env.play.rules.gameState.SupportDroneTutorialCompleted; }
        }

        /// <summary>
        /// The main tutorial is checked first. In any of four after-mission steps, every mission
        /// counts. In Wait_For_Mission_005, only the mission whose id matches the referenced
        /// tutorial_mission_005 string counts. In any other step, control falls through to the
        /// elite mode check, which accepts only its first real mission.
        /// </summary>
        public static bool MissionStartedByTutorial(InternedString missionId)
        {
            if (InProgress)
            {
                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.After_Mission_006)
                {
                    return true;
                }

                if (step == TutorialData.Step.Wait_For_Mission_005)
                {
                    // This is compared as interned strings. For example, in step
                    // Wait_For_Mission_005 a different missionId returns false right here, without
                    // reaching the elite mode check.
                    return missionId == (InternedString) RefUtils.GetString( Env.play.reference, "tutorial_mission_005" );
                }
            }

            if (EliteModeTutorialInProgress)
            {
                var consts = Env.eliteModeTutorial.consts;
                return consts.firstRealMission.id == missionId;
            }

            return false;
        }

        /// <summary>
        /// This is the exact inverse of MissionFinishedByTutorial: it is false only during the
        /// seven in-mission steps of a running main tutorial, and true otherwise.
        /// </summary>
        public static bool MissionCantContainContextualTutorial
        {
            get
            {
                if (!InProgress)
                {
                    return true;
                }

                var step = CurrentStep;

                if (step == TutorialData.Step.Mission_001 ||
                    step == TutorialData.Step.Mission_002 ||
                    step == TutorialData.Step.Mission_003 ||
                    step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005 ||
                    step == TutorialData.Step.Mission_1001 ||
                    step == TutorialData.Step.PVP)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// MissionFinishedByTutorial, SkipMissionObjectiveAtStart, HideForfeitInPause and
        /// IsPlayerImmortal all test the same seven in-mission steps: Mission_001 to Mission_005,
        /// Mission_1001 and PVP.
        /// </summary>
        public static bool MissionFinishedByTutorial
        {
            get 
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;
                
                if (step == TutorialData.Step.Mission_001 ||
                    step == TutorialData.Step.Mission_002 ||
                    step == TutorialData.Step.Mission_003 ||
                    step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005 ||
                    step == TutorialData.Step.Mission_1001 ||
                    step == TutorialData.Step.PVP)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool ShouldShowSpecialLoadingScreen
        {
            // True only in the first mission step.
            get { return InProgress && CurrentStep == TutorialData.Step.Mission_001; }
        }

        public static bool SkipMissionObjectiveAtStart
        {
            get
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;

                if (step == TutorialData.Step.Mission_001 ||
                    step == TutorialData.Step.Mission_002 ||
                    step == TutorialData.Step.Mission_003 ||
                    step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005 ||
                    step == TutorialData.Step.Mission_1001 ||
                    step == TutorialData.Step.PVP)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Elite mode is checked before the main tutorial and its answer is returned outright, so
        /// when both run the main tutorial's steps are not consulted. Mission_004 is left out of
        /// the list here, and IgnoreMissionTimer is true only for that step.
        /// </summary>
        public static bool DisableMissionTimer
        {
            get
            {
                if (EliteModeTutorialInProgress)
                {
                    // The current mission's id is compared with the elite mode intro mission and
                    // first real mission.
                    var mission = PrototypeGame.Mission.Ref;
                    var consts = Env.eliteModeTutorial.consts;
                    return mission.id == consts.introMission.id ||
                           mission.id == consts.firstRealMission.id;
                }
                else if (InProgress)
                {
                    var step = CurrentStep;

                    if (step == TutorialData.Step.Mission_001 ||
                        step == TutorialData.Step.Mission_002 ||
                        step == TutorialData.Step.Mission_003 ||
                        step == TutorialData.Step.Mission_005 ||
                        step == TutorialData.Step.Mission_1001 ||
                        step == TutorialData.Step.PVP)
                        
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool IgnoreMissionTimer
        {
            get
            {
                if (InProgress)
                {
                    var step = CurrentStep;
                    if (step == TutorialData.Step.Mission_004)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// This uses the same elite mode precedence as DisableMissionTimer, then the seven
        /// in-mission main tutorial steps.
        /// </summary>
        public static bool HideForfeitInPause
        {
            get
            {
                if (EliteModeTutorialInProgress)
                {
                    var mission = PrototypeGame.Mission.Ref;
                    var consts = Env.eliteModeTutorial.consts;                    
                    return mission.id == consts.introMission.id ||
                           mission.id == consts.firstRealMission.id;
                }
                
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;
                    
                if (step == TutorialData.Step.Mission_001 ||
                    step == TutorialData.Step.Mission_002 ||
                    step == TutorialData.Step.Mission_003 ||
                    step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005 ||
                    step == TutorialData.Step.Mission_1001 ||
                    step == TutorialData.Step.PVP)
                {
                    return true;
                }

                return false;
            }
        }        

        /// <summary>
        /// The player is immortal in the elite intro or first real mission, or in any of the seven
        /// in-mission main tutorial steps. When both tutorials run, the elite mode answer is
        /// returned.
        /// </summary>
        public static bool IsPlayerImmortal()
        {
            if (EliteModeTutorialInProgress)
            {
                var mission = PrototypeGame.Mission.Ref;
                    var consts = Env.eliteModeTutorial.consts;
                return mission.id == consts.introMission.id || mission.id == consts.firstRealMission.id;
            }
            else if (InProgress)
            {
                var step = CurrentStep;
                if (step == TutorialData.Step.Mission_001 ||
                    step == TutorialData.Step.Mission_002 ||
                    step == TutorialData.Step.Mission_003 ||
                    step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005 ||
                    step == TutorialData.Step.Mission_1001 ||
                    step == TutorialData.Step.PVP)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IgnoreItemConsuming
        {
            get
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;

                // Only Mission_004 and Mission_005 leave items unconsumed.
                if (step == TutorialData.Step.Mission_004 ||
                    step == TutorialData.Step.Mission_005)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool HomeLocked
        {
            get
            {
				// With no main tutorial, home stays locked while the drone or support drone
				// tutorial runs. EndlessModeRedirectLocked, StoreLocked, SkinStoreLocked,
				// BaseUpgradeLocked, PvPLocked, CampaignLocked, SocialLocked and ClansLocked share
				// this same fallback.
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_006 ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Traps, Facebook, crafting and the bank all follow StoreLocked exactly, so changing the
        /// store's step list changes all four.
        /// </summary>
        public static bool TrapsLocked
        {
            get { return StoreLocked; }
        }

        public static bool FacebookLocked
        {
            get { return StoreLocked; }
        }

        /// <summary>
        /// This locks in the after-mission, PVP, Base and Collect steps. Compared with StoreLocked,
        /// it adds After_Mission_003_WithUpgrade and Collect.
        /// </summary>
        public static bool EndlessModeRedirectLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.After_Mission_006  ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool StoreLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                // Seven steps lock the store, and After_Mission_003_WithUpgrade is one of the
                // steps that leaves it open.
                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_006  ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This matches StoreLocked plus After_Mission_003_WithUpgrade.
        /// </summary>
        public static bool SkinStoreLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.After_Mission_006  ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool CraftLocked
        {
            get
            {
                return StoreLocked;
            }
        }

        public static bool BankDisabled
        {
            get
            {
                return StoreLocked;
            }
        }

        /// <summary>
        /// Unlike the lock flags, this returns false when no main tutorial runs, even during a
        /// drone tutorial.
        /// </summary>
        public static bool HideWeaponUpgrade
        {
            get
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Base itself is not in this list; BaseUpgradeLockedOnScreen adds it.
        /// </summary>
        public static bool BaseUpgradeLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.Wait_For_Mission_005 ||
                    step == TutorialData.Step.Until_After_Mission_006 ||
                    step == TutorialData.Step.After_Mission_006 ||
                    step == TutorialData.Step.WaitForSomeMissions ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool BaseUpgradeLockedOnScreen
        {
            get
            {
                // For example, in step Base, BaseUpgradeLocked is false but this is true. With no
                // main tutorial, only the drone fallback in BaseUpgradeLocked applies.
                return BaseUpgradeLocked || (InProgress && CurrentStep == TutorialData.Step.Base);
            }
        }

        /// <summary>
        /// This locks the pre-PVP steps plus Base, BaseWithUpgrade and Collect. The PVP step itself
        /// leaves PvP open.
        /// </summary>
        public static bool PvPLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.Wait_For_Mission_005 ||
                    step == TutorialData.Step.Until_After_Mission_006 ||
                    step == TutorialData.Step.After_Mission_006 ||
                    step == TutorialData.Step.WaitForSomeMissions ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.BaseWithUpgrade ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool CampaignLocked
        {
            get
            {
                if (!InProgress)
                {
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
                }

                var step = CurrentStep;

                // Only PVP, Base and Collect lock the campaign.
                if (step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// SocialLocked and ClansLocked list the same thirteen steps, so a change to one list would
        /// normally need the same change in the other.
        /// </summary>
        public static bool SocialLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.Wait_For_Mission_005 ||
                    step == TutorialData.Step.Until_After_Mission_006 ||
                    step == TutorialData.Step.After_Mission_006 ||
                    step == TutorialData.Step.WaitForSomeMissions ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.BaseWithUpgrade ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        public static bool ClansLocked
        {
            get
            {
				if (!InProgress)
				{
					return DroneTutorialInProgress || SupportDroneTutorialInProgress;
				}

                var step = CurrentStep;

                if (step == TutorialData.Step.After_Mission_001 ||
                    step == TutorialData.Step.After_Mission_001_WithAssault ||
                    step == TutorialData.Step.After_Mission_002 ||
                    step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.After_Mission_003_WithUpgrade ||
                    step == TutorialData.Step.Wait_For_Mission_005 ||
                    step == TutorialData.Step.Until_After_Mission_006 ||
                    step == TutorialData.Step.After_Mission_006 ||
                    step == TutorialData.Step.WaitForSomeMissions ||
                    step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.BaseWithUpgrade ||
                    step == TutorialData.Step.Collect)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The step list is inverted here. While the main tutorial runs, the promotion is locked in
        /// every step except PVP, Base, BaseWithUpgrade, Complete and Completed. With no main
        /// tutorial it is never locked, even during the other tutorials.
        /// </summary>
        public static bool CollectSupplyPromotionLocked
        {
            get
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;

                if (step == TutorialData.Step.PVP ||
                    step == TutorialData.Step.Base ||
                    step == TutorialData.Step.BaseWithUpgrade ||
                    step == TutorialData.Step.Complete ||
                    step == TutorialData.Step.Completed)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Unlike CollectSupplyPromotionLocked, this is also locked by any of the four other
        /// tutorials when no main tutorial runs.
        /// </summary>
        public static bool EarlyUnlockPromotionLocked
        {
            get
            {
                if (!InProgress)
                {
                    return DroneTutorialInProgress || SupportDroneTutorialInProgress || EliteModeTutorialInProgress || MDUTutorialInProgress;
                }

                var step = CurrentStep;

                if (step == TutorialData.Step.Complete ||
                    step == TutorialData.Step.Completed)
                {
                    return false;
                }

                return true;
            }
        }

        public static bool SkipAutoselectUpgrade
        {
            get
            {
                if (!InProgress)
                {
                    return false;
                }

                var step = CurrentStep;

                // Only After_Mission_003 and Base skip the automatic upgrade selection.
                if (step == TutorialData.Step.After_Mission_003 ||
                    step == TutorialData.Step.Base)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The main tutorial suppresses this except in WaitForSomeMissions, Complete and Completed.
        /// Otherwise it is suppressed only while the elite mode tutorial, or failing that the MDU
        /// tutorial, is running with dialogs blocked.
        /// </summary>
        public static bool SkipPlayhaven
        {
            get
            {
                if (InProgress)
                {
                    return  CurrentStep != TutorialData.Step.WaitForSomeMissions && 
                            CurrentStep != TutorialData.Step.Complete && 
                            CurrentStep != TutorialData.Step.Completed;
                }

                if (EliteModeTutorialInProgress)
                {
                    return !Env.eliteModeTutorial.CanShowDialogs;
                }

                return MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs;
            }
        }

        public static bool DoNotShowBuyButtons
        {
            get
            {
                // This checks the type of the main tutorial's current step object rather than the
                // saved step. It is true only while that step is a TutorialStep_BackFromStore.
                return InProgress && Env.tutorial.CurrentStepType == typeof(TutorialStep_BackFromStore);
            }
        }

        public static bool CanShowBaseOverhelmWarning
        {
            get
            {
                return !InProgress;
            }
        }

        public static bool ChatLocked
        {
            get
            {
                // While the main tutorial runs, chat stays locked until Complete or Completed.
                // Otherwise, because && binds tighter than ||, the dialog check applies only to
                // the elite mode term, and the MDU tutorial has no effect here.
                if (InProgress)
                {
                    return CurrentStep != TutorialData.Step.Complete && CurrentStep != TutorialData.Step.Completed;
                }

                return DroneTutorialInProgress || SupportDroneTutorialInProgress || EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs;
            }
        }
        
        /// <summary>
        /// With a main tutorial running, only Wait_For_Mission_005 leaves the event open. Without
        /// one, the fallback equals AnyDialogsBlockedByTutorialInProgress minus its main tutorial
        /// term.
        /// </summary>
        public static bool VIPEventLocked
        {
            get
            {
                if (!InProgress)
                {
                    return DroneTutorialInProgress || SupportDroneTutorialInProgress || (EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) || (MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs);
                }
                
                var step = CurrentStep;
                
                if (step == TutorialData.Step.Wait_For_Mission_005)
                {
                    return false;
                }
                
                return true;
            }
        }

        /// <summary>
        /// BlockThirdCurrency and IgnoreEnergyButton both simply equal InProgress.
        /// </summary>
        public static bool BlockThirdCurrency
        {
            get { return InProgress ? true : false; }
        }

        public static bool IgnoreEnergyButton
        {
            get { return InProgress ? true : false; }
        }

        public static bool PVPIsFree
        {
            // This needs a running main tutorial and the saved tutorial data reporting PVP as
            // free.
            get { return InProgress && Env.play.rules.gameState.TutorialData.PVPIsFree(); }
        }	

        public static bool CanUseChapterSelection
        {
            get
            {
                // Only the two After_Mission_001 steps block chapter selection; every other step,
                // and no tutorial at all, allows it.
                if (InProgress)
                {
                    var step = CurrentStep;

                    if (step == TutorialData.Step.After_Mission_001)
                    {
                        return false;
                    }
                    else if (step == TutorialData.Step.After_Mission_001_WithAssault)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        public static bool CanUseEliteModeSwitcher
        {
            get
            {
                // Needs both no main tutorial and a saved elite mode state of at least
                // RequiredMissionsCompleted, where the switcher is first shown.
                return !InProgress && Env.play.rules.gameState.EliteModeTutorialState >= EliteModeTutorialState.RequiredMissionsCompleted;
            }
        }
    }
}
