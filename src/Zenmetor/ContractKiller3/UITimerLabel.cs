/*
 * Shows the timer as a single string on the LabelLocalization component: mm:ss, hh:mm:ss or "dd
 * hh:mm:ss", depending on the Hours and Days flags.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UILabel))]
	public class UITimerLabel : UITimer
	{
		public LabelLocalization Label { get; private set; }

		bool _wasInitialized;

		void Awake()
		{
			if (!_wasInitialized) {
				_wasInitialized = true;

				Label = GetComponent<LabelLocalization>();
			}
		}

		protected override void UpdateView(int days, int hours, int minutes, int seconds)
		{
			if (!_wasInitialized) {
				// UpdateView can be reached before Awake has run, so the label is fetched lazily
				// here.
				Awake();
			}

			// e.g. 1 day, 2 hours, 3 minutes and 4 seconds give "01 02:03:04"; D2 only pads, so
			// 1501 minutes show as "1501:01".
			var text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
			if (Hours)
			{
				text = string.Format("{0:D2}:{1}", hours, text);
				
				if (Days)
				{
					text = string.Format("{0:D2} {1}", days, text);
				}
			}
			
			Label.nonLocalizedText = text;
		}
	}
}
