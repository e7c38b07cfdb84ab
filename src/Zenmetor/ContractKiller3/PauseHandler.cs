/*
 * This component owns one PauseDialog. Start creates the dialog hidden, and pause input or a
 * pending Env.pauseAction opens it. Opening pushes time scale 0 and sends MessagePauseStarted;
 * closing pops the scale and sends MessagePauseFinished. _active blocks double opening so pushes
 * and pops stay paired.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3
{
    public class PauseHandler : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber
    {
        PauseDialog _pauseDialog;
        bool _active;

        void Start()
        {
            _pauseDialog = PauseDialog.Create(OnClose, Env.play.rules.gameState.gameSettingsData);
            GameMessenger.Get<MessageInput>().Subscribe(this);

            _pauseDialog.Hide();   
            _active = false;
        }

        void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            // Acts only on a press of Pause, and only while the dialog exists and is not already
            // open.
            if (pressed && inputType == MessageInput.Type.Pause && _pauseDialog != null && !_active)
            {
                Env.playTime.PushTimeScale(0);
                _pauseDialog.Show();
                _active = true;
                GameMessenger.Get<MessagePauseStarted>().Send();
            }
        }

        void OnClose()
        {
            _active = false;
            // Matches the single PushTimeScale made in OnInput for this opening.
            Env.playTime.PopTimeScale();            
            GameMessenger.Get<MessagePauseFinished>().Send();       
        }

        void Update()
        {
            // Each pauseAction is consumed once. When isPause is true it opens the dialog; when
            // isPause is false (set by Show), it resumes through the dialog.
            if (Env.isPause && Env.pauseAction)
            {
                OnInput(MessageInput.Type.Pause, true);
                Env.pauseAction = false;
            }
            else if (!Env.isPause && Env.pauseAction)
            {
                _pauseDialog.OnResumeClicked();
                Env.pauseAction = false;
            }
        }
    }
}
