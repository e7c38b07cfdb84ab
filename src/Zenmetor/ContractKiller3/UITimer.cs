/*
 * Base class for time displays. UpdateTimer takes a count of seconds, ignores negative or
 * unchanged values, splits the count into units and hands them to the subclass's UpdateView. The
 * Hours and Days flags decide which units are split off, and the largest enabled unit takes the
 * whole remainder.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
	public abstract class UITimer : MonoBehaviour
	{
		public bool Days;
		public bool Hours = true;
		
		/// <summary>
		/// Starts at 0, so an initial UpdateTimer(0) is skipped.
		/// </summary>
		int _time;
		
		public void UpdateTimer(int time)
		{
			if (time >= 0 && time != _time)
			{
				SetTimer(time);
			}
		}
		
		void SetTimer(int time)
		{
			_time = time;
			
			// e.g. 90061 s with both flags on gives 1 day, 1 hour, 1 minute and 1 second; with
			// Hours off it gives 1501 minutes and 1 second.
			var seconds = time % 60;
			time = time / 60;
			
			var minutes = time;
			var hours = 0;
			var days = 0;
			
			if (Hours)
			{
				minutes = time % 60;
				time = time / 60;
				hours = time;
				
				if (Days)
				{
					hours = time % 24;
					time = time / 24;
					days = time;
				}
			}
			
			UpdateView(days, hours, minutes, seconds);
		}
		
		protected abstract void UpdateView(int days, int hours, int minutes, int seconds);
	}
}
