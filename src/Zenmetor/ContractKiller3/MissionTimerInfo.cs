/*
 * Shows the mission countdown. The object hides itself at Start and is re-activated by the first
 * remaining-time message carrying zero or more, passing each such value to the timer label. A
 * time-updated message plays the change animation.
 */
using System;

using static Zenmetor.ContractKiller3.Message;

using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MissionTimerInfo : MonoBehaviour, Message.ISubscriber, MessageMissionTimeRemaining.ISubscriber, MessageMissionTimeUpdated.ISubscriber
    {
        public UITimerLabel Timer;
        public Zenmetor.UIAnimation.UIAnimationAutoPlay ChangeAnimation;

        private void Start()
        {
            gameObject.SetActive(false);
            GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessageMissionTimeUpdated>().Subscribe(this);
        }

        private void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnMissionTimeRemaining(int time)
        {
            // Negative times are ignored and leave the current display unchanged.
            if (time >= 0)
            {
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }

                Timer.UpdateTimer(time);
            }
        }

        public void OnMissionTimeUpdated()
        {
            ChangeAnimation.Play();
        }
    }
}
