/*
 * This dialog is shown during a mission. Create loads the prefab, stores the close callback, fills
 * the settings selectors and hides the forfeit button when the tutorial asks. Init writes the
 * mission objective with a typing animation. Show pauses SFX, subscribes to mission-time messages
 * and sets the Env pause flags; Hide reverses each of these. Resume, forfeit and a negative
 * remaining time all close through Hide and _onClose, and forfeit also sends an Exit input.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using System;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.SoundManager;
using static Zenmetor.ContractKiller3.PrototypeGame;

namespace Zenmetor.ContractKiller3
{
    public class PauseDialog : ModalDialogContent, Message.ISubscriber, MessageMissionTimeRemaining.ISubscriber
    {
        public SettingsSelectors SettingsSelectors;
        public GameObject ButtonExit;
        public LabelLocalization ObjectiveLabel;

        private const string RESOURCE_PATH = "GUI/HUD/Prefabs/PauseDialog";
        /// <summary>
        /// Invoked on every close route; PauseHandler passes its OnClose here to pop the time
        /// scale.
        /// </summary>
        private Action _onClose;

        public static PauseDialog Create(Action onClose, GameSettingsData settings)
        {
            PauseDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PauseDialog;
            dialog._onClose = onClose;

            dialog.SettingsSelectors.Init(settings);

            dialog.ButtonExit.gameObject.SetActive(!TutorialProps.HideForfeitInPause);
            dialog.Init();

            return dialog;
        }

        public void OnForfeitClicked()
        {
            StandardDialog.CreateYesNo(
                Strings.GetString("LID_QUIT_CONFIRMATION_TITLE"),
                Strings.GetString("LID_QUIT_CONFIRMATION_MESSAGE"),
                this.OnForfeitConfirmed
            );
        }

        /// <summary>
        /// Order: Hide restores sound and unsubscribes, then the owner is notified, and only then
        /// is Exit sent.
        /// </summary>
        public void OnForfeitConfirmed()
        {
            Hide();
            _onClose.InvokeEvent();
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
        }

        public void OnResumeClicked()
        {

            // Show sets isPause false and resume sets it true; PauseHandler.Update reads it to
            // decide whether a pending pauseAction opens or resumes.
            Env.isPause = true;            
            Env.gameAnalytics.NAV__NAVIGATION("gameplay");            
            Close();
            

        }

        /// <summary>
        /// A negative time closes the dialog like resume, but without the navigation event.
        /// </summary>
        public void OnMissionTimeRemaining(int time)
        {
            if (time < 0)
            {
                Close();
            }
        }

        private void Close()
        {
            Hide();
            _onClose.InvokeEvent();
        }

        /// <summary>
        /// Zero takes its sign from zeroSign: 1 gives "+0", while 0 or -1 give "-0". Example: 5
        /// gives "+5", and -3 keeps its own minus as "-3".
        /// </summary>
        private static string NumberToString(int number, int zeroSign)
        {
            if (number == 0)
            {
                return (zeroSign > 0 ? "+" : "-") + number.ToString();
            }
            else if (number > 0)
            {
                return "+" + number.ToString();
            }
            else
            {
                return number.ToString();
            }
        }

        public override void Init()
        {
            base.Init();
             
            // The mode checks come before the objective switch, and the first match wins, so a
            // challenge never shows PvP text.
            if (Mission.IsChallenge)
            {
				ObjectiveLabel.nonLocalizedText =  Strings.GetString("LID_OBJECTIVE_CHALLENGE");
            }
            else if (Mission.IsPVP)
            {
				ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP");
            }
            else if (Mission.IsClanWarDuel)
            {
				ObjectiveLabel.nonLocalizedText = Strings.GetString("LID_OBJECTIVE_PVP_CLAN_WAR_DUEL");
            }
            else if (Mission.IsEndless)
            {
                ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringEndlessModeMessage();
            }
            else
            {
                MissionRef mis = Mission.Ref;
                switch (Mission.Ref.objective)
                {
                    case ObjectiveType.DestroyObject:
					    // Destroy objectives insert the formatted parameter into the localized
					    // template. Boss objectives insert the localized boss name, and PlantBomb
					    // inserts the raw parameter.
					    string value = ObjectiveDestroyObject.GetSeparatedPrice(Mission.Ref.objective_parameter);
						ObjectiveLabel.nonLocalizedText = string.Format( LocalizationHelper.ToLocalizedStringPauseMessage(mis.objective), value );
                        break;
                    case ObjectiveType.KillBoss:
                    case ObjectiveType.KillBossOnly:
                    case ObjectiveType.KillMinionsThenBoss:
                    case ObjectiveType.KillBossThenMinions:
                    case ObjectiveType.KillBossWithHeadshot:
                        ObjectiveLabel.nonLocalizedText = string.Format( LocalizationHelper.ToLocalizedStringPauseMessage(mis.objective),
                                                                Strings.GetString(Mission.Ref.lid_boss_name) );
                        break;
                    case ObjectiveType.PlantBomb:
                        ObjectiveLabel.nonLocalizedText = string.Format( LocalizationHelper.ToLocalizedStringPauseMessage(mis.objective),
                                                                Mission.Ref.objective_parameter );
                        break;
                    default:
                        ObjectiveLabel.nonLocalizedText = LocalizationHelper.ToLocalizedStringPauseMessage(mis.objective);
                        break;
                }
            }

            // AddMissingComponent reuses the animation on later Inits instead of stacking it, and
            // the typing restarts each time.
            NGUITools.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationTypingTextWithSticking>(ObjectiveLabel.gameObject).Setup(0.4f, 0.2f, 0.5f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear).ForcePlay();
        }

        /// <summary>
        /// Time messages are received only while the dialog is shown; Hide drops them through
        /// UnsubscribeFromAll. SFX fades out over 0.2 s.
        /// </summary>
        public override void Show()
        {
            base.Show();
            Env.gameAnalytics.NAV__NAVIGATION("pause");
            GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
            
            Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem( 0.2f, Zenmetor.SoundManager.AudioType.SFX );
            Env.isPause = false;	
            Env.pauseMenuShowing = true;
            
        }

        public override void Hide()
        {
            Env.pauseMenuShowing = false;
            Zenmetor.SoundManager.SoundManager.Instance.ResumeSoundSystem( 0.2f, Zenmetor.SoundManager.AudioType.SFX );
            GameMessenger.UnsubscribeFromAll(this);
            base.Hide();
            
        }

        /// <summary>
        /// Also unsubscribes if the dialog is destroyed while still shown.
        /// </summary>
        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }
    }
}
