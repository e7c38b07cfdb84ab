/*
 * Runs the hold-breath ability and its lungs fill display. Sway messages unlock the ability at
 * minimum sway and lock it at maximum. A hold-breath input then starts a 10-second drain and sends
 * a hold-breath true message. When the drain hits zero, it sends false and starts a 15-second
 * cooldown. The sprites show the remaining time as a 0-100 percentage.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.ContractKiller3.HUD
{
    public class HoldBreathController : MonoBehaviour, Message.ISubscriber, MessageInput.ISubscriber, MessageSwayStatus.ISubscriber
    {   
        private const float TOTAL_AMOUNT_OF_SECONDS = 10;
        private const float COOLDOWN_AMOUNT_OF_SECONDS = 15;

        public UISprite[] lungsFills;

        private PlayerUnit _player;
        private Game.Server.PlayRules _rules;

        private float _active_timer;
        private float _cooldown_timer;
        private bool _consuming;
        private bool _readyToPush = false;

        /// <summary>
        /// Handles hold breath input
        /// </summary>
        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            if (_consuming || (!_readyToPush | _cooldown_timer > 0))
            {
                return;
            }

            if (inputType == MessageInput.Type.HoldBreath)
            {
                _consuming = true;
                GameMessenger.Get<MessageHoldBreath>().Send(true);
            }
        }

        private void UpdateAmount(int amount)
        {
            for (int i = 0; i < lungsFills.Length; i++)
	        {
                // Converts the percentage into a clamped 0-1 fill, so 70 becomes 0.7.
                lungsFills[i].fillAmount = Mathf.Clamp01(((float)amount) / 100);
	        }
        }

        private void Start()
        {
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageSwayStatus>().Subscribe(this);

            _consuming = false;
            _active_timer = 0;
            _readyToPush = false;
            UpdateAmount(0);
        }

        private void OnDestroy()
        {
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
            GameMessenger.Get<MessageSwayStatus>().Unsubscribe(this);
        }

        private void Update()
        {
            // While cooling down, nothing drains. When the timer crosses zero and the ability is
            // still unlocked, Unlock refills the time and the display; otherwise the next AtMin
            // sway message does that.
            if(_cooldown_timer > 0)
            {
                _cooldown_timer -= Time.deltaTime;
                if (_cooldown_timer <= 0 && _readyToPush)
                {
                    Unlock();
                }

                return;
            }

            if (!_consuming)
            {
                return;
            }

            int old_ratio = GetDepleteRatio();
            // The clamp keeps the timer from going below zero. Rounded percentages are compared
            // before and after so the sprites are only touched when the shown value changes; e.g.
            // 5.04s and 5.02s both give 50.
            _active_timer = Mathf.Clamp(_active_timer - Time.deltaTime, 0, float.MaxValue);
            int new_ratio = GetDepleteRatio();

            if (old_ratio != new_ratio)
            {
                UpdateAmount(new_ratio);
            }

            if (_active_timer <= 0)
            {
                UpdateAmount(0);

                _consuming = false;

                GameMessenger.Get<MessageHoldBreath>().Send(false);
                _cooldown_timer = COOLDOWN_AMOUNT_OF_SECONDS;
            }
        }

        private void Lock()
        {
            UpdateAmount(0);
            _readyToPush = false;
        }

        private void Unlock()
        {
            _active_timer = TOTAL_AMOUNT_OF_SECONDS;
            _readyToPush = true;

            // The timer is always refilled, but the full display is only shown when no cooldown is
            // running.
            if (_cooldown_timer <= 0)
            {
                UpdateAmount(GetDepleteRatio());
            }
        }

        private int GetDepleteRatio()
        {
            // Remaining time as a rounded percentage of 10 seconds, e.g. 2.34s gives 23.
            return Mathf.RoundToInt((_active_timer / TOTAL_AMOUNT_OF_SECONDS) * 100);
        }

        public void OnSwayStatusChanged(MessageSwayStatus.Status status)
        {
            switch (status)
            {
                case MessageSwayStatus.Status.AtMax:
                    _readyToPush = false;
                    Lock();
                    break;
                case MessageSwayStatus.Status.AtMin:
                    _readyToPush = true;
                    Unlock();
                    break;
            }
        }
    }
}
