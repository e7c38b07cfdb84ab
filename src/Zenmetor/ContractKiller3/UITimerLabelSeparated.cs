/*
 * Writes each time unit to its own label. The hours and days labels are only written when their
 * flags are set, so they are not used while those flags are off.
 */
namespace Zenmetor.ContractKiller3
{
	public class UITimerLabelSeparated : UITimer
	{
		public LabelLocalization DaysLabel;
		public LabelLocalization HoursLabel;
		public LabelLocalization MinutesLabel;
		public LabelLocalization SecondsLabel;
		
		protected override void UpdateView(int days, int hours, int minutes, int seconds)
		{
			// "d2" pads to at least two digits, e.g. 5 becomes "05".
			MinutesLabel.nonLocalizedText = minutes.ToString("d2");
			SecondsLabel.nonLocalizedText = seconds.ToString("d2");
			
			if (Hours)
			{
				HoursLabel.nonLocalizedText = hours.ToString("d2");
				
				if (Days)
				{
					DaysLabel.nonLocalizedText = days.ToString("d2");
				}
			}
		}
	}
}
