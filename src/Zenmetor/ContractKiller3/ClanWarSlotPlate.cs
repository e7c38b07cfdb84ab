/*
 * One row of the war schedule. It shows a slot's start and end as 24-hour times with the AM/PM
 * markers hidden, lets its owner recolour the background and labels, and reports toggle taps
 * through onToggleValueChanged, which the scheduling panel sets in edit mode and clears otherwise.
 */
using System;
using System.Globalization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarSlotPlate : MonoBehaviour
    {
        public UILabel startTimeLabel;
        public UILabel startTimeAM;
        public UILabel startTimePM;
        public UILabel endTimeLabel;
        public UILabel endTimeAM;
        public UILabel endTimePM;

        public UIWidget background;

        public UIToggle toggle;

        /// <summary>
        /// Receives this plate on each tap; the scheduling panel sets it only in edit mode.
        /// </summary>
        public Action<ClanWarSlotPlate> onToggleValueChanged;

        public UIAnimationAutoPlay animationHintCantSelect;

        /// <summary>
        /// False when no toggle is assigned.
        /// </summary>
        public bool selected {
            get {
                return toggle != null && toggle.value;
            }
        }

        public void Init(DateTime start, DateTime end)
        {
            startTimeLabel.text = start.ToString("HH:mm", CultureInfo.InvariantCulture);
            startTimeAM.gameObject.SetActive(false);
            startTimePM.gameObject.SetActive(false);

            endTimeLabel.text = end.ToString("HH:mm", CultureInfo.InvariantCulture);
            endTimeAM.gameObject.SetActive(false);
            endTimePM.gameObject.SetActive(false);
        }

        public void SetBGColor(Color newColor) {
            background.color = newColor;
        }

        /// <summary>
        /// Recolours the hidden AM/PM labels too, so they match if ever shown.
        /// </summary>
        public void SetLabelsColor(Color newColor) {
            startTimeLabel.color = newColor;
            startTimeAM.color = newColor;
            startTimePM.color = newColor;

            endTimeLabel.color = newColor;
            endTimeAM.color = newColor;
            endTimePM.color = newColor;
        }

        /// <summary>
        /// Sets only the toggle's value and does nothing when there is no toggle.
        /// </summary>
        public void SetActiveToggle(bool active)
        {
            if (toggle != null) {
                toggle.value = active;
            }
        }


        /// <summary>
        /// Forwards the tap with this plate so the owner can find its index in its pool.
        /// </summary>
        public void OnToggleTapped()
        {
            LangUtils.InvokeEvent(onToggleValueChanged, this);
        }
    }
}
