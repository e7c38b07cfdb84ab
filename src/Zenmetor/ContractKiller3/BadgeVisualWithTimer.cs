/*
 * A badge variant with a countdown timer, whose label colour is set to match the badge text colour
 * after every Refresh.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BadgeVisualWithTimer : BadgeVisual
    {
        public UITimerLabel Timer;
        UILabel _timer;

        public override void Refresh(string text, string backColor, string textColor)
        {
            base.Refresh(text, backColor, textColor);
            _timer.color = _label.color;

        }

        public void UpdateTimer(int time)
        {
            Timer.UpdateTimer(time);
            // A positive time reactivates the badge even if Refresh hid it because the text was
            // empty. A time of zero or less leaves visibility unchanged.
            if(time > 0)
            {
                gameObject.SetActive(true);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _timer = Timer.gameObject.GetComponent<UILabel>();
        }
    }
}
