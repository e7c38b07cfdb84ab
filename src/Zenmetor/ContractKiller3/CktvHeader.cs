/*
 * Fills the replay header with the day and short month of the start time, and the start-to-end
 * time range twice: once as given, labelled GMT, and once converted to device local time. It also
 * shows the current and total trophy counts, padded to at least three digits.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CktvHeader : MonoBehaviour
	{
		public GameObject header;
		public LabelLocalization date;
		public LabelLocalization month;
		public LabelLocalization gmtTime;
		public LabelLocalization localTime;
		public LabelLocalization trophiesCount;
		public LabelLocalization trophiesTotalCount;

		public void ShowOrHide(bool show)
		{
			header.gameObject.SetActive(show);
		}
	
		public void SetDateTime(DateTime startTime, DateTime endTime)
		{
			// The invariant culture keeps the day and month abbreviation independent of the device
			// locale.
			date.nonLocalizedText = startTime.ToString("dd", System.Globalization.CultureInfo.InvariantCulture);
			month.nonLocalizedText = startTime.ToString("MMM", System.Globalization.CultureInfo.InvariantCulture);

			gmtTime.nonLocalizedText = FmtTime(startTime, endTime, "GMT");
			// ToLocalTime shifts by the device's time zone and treats values of Unspecified kind
			// as UTC, while the GMT line above shows the values unconverted.
			localTime.nonLocalizedText = FmtTime(startTime.ToLocalTime(), endTime.ToLocalTime(), "Local");
		}

		public static string FmtTime(DateTime start, DateTime end, string suffix)
		{
			// "HH" is the 24-hour hour, so 09:05 to 13:30 with suffix GMT gives "09:05 - 13:30
			// GMT".
			string fromTime = start.ToString("HH:mm");
			string toTime = end.ToString("HH:mm");
			return String.Format("{0} - {1} {2}", fromTime, toTime, suffix);
		}
	
		public void SetTotalTrophiesCount(CktvReplayData replayData)
		{
			// "000" pads to at least three digits: 7 becomes "/ 007", while 1234 stays "/ 1234".
			trophiesTotalCount.nonLocalizedText = "/ " + replayData.totalTrophies.ToString("000");
		}

		public void SetCurrentTrophiesCount(int count)
		{
			trophiesCount.nonLocalizedText = count.ToString("000");
		}
	}
}
