/*
 * Shows the score and floor reached since the last endless-mode checkpoint in a modal dialog at
 * the end of a run. Create fills the labels, plays the failure sting while pausing in-game
 * background music, and stores the continue callback. A single tap is accepted. The wait indicator
 * covers the flush of queued network operations, after which the dialog is destroyed, the callback
 * runs, and the sting is stopped and disposed.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    public class ResultEndlessDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultEndlessDialog";

        public LabelLocalization scoreValue;
        public LabelLocalization floorValue;

        System.Action _onNextTapped;
        ISoundEffectInstance _sound;
        bool _wasClosed;

        public static ResultEndlessDialog Create(System.Action onNextTapped)
        {
            var instance = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultEndlessDialog;
            var mission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);
            instance.SetResult(mission);
            instance.PlaySoundStinger();
            instance._onNextTapped = onNextTapped;
            instance.Init();
            return instance;
        }

        void SetResult(MissionRef mission)
        {
            scoreValue.nonLocalizedText = Env.play.rules.gameState.endlessModeScoreFromLastCheckpoint.ToString();
            floorValue.nonLocalizedText = Env.play.rules.gameState.endlessModeFloorFromLastCheckpoint.ToString();
        }

        void PlaySoundStinger()
        {
            // The sting name is read from the reference strings, not hard-coded. The instance is
            // kept so it can be stopped later.
            _sound = SoundManager.SoundManager.Instance.GetEffectInstance(Env.play.reference.GetString("sting_mission_failure"));
            _sound.Play();
            SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, SoundManager.AudioType.BGM_MUSIC_IN_GAME);
        }

        public void OnNextTapped()
        {
            if (_wasClosed)
            {
                return;
            }
            // Later taps are ignored, so the flush and the callback run only once.
            _wasClosed = true;

            DialogWait.ShowModal();
            Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
                Destroy();
                _onNextTapped.InvokeEvent();
                // The sting is stopped and disposed only after the callback. The field is cleared
                // so it is not released twice.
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
