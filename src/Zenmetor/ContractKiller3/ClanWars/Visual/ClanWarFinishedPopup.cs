/*
 * Shows a popup after the clan's war is over, with a countdown to the next war slot. Create
 * records an end time, and Update checks the popup on each DoRarely tick. It closes the popup once
 * the war is no longer valid, the clan has turns again, or that end time has passed; otherwise it
 * recomputes the countdown. The countdown looks for the clan's next slot within the current
 * season, and failing that shows a message that the next war comes with a new season.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class ClanWarFinishedPopup : ModalDialogContent
	{
		private const string CLAN_WAR_FINISHED_POPUP_PREFAB = "ClanWars/Prefabs/ClanWarFinishedPopup";
		
		public UITimer NextEventTimer;
		public LabelLocalization EventComingSoonMessage;		
		
		/// <summary>
		/// Set to the current time when the war is invalid, so the first tick after that closes the
		/// popup.
		/// </summary>
		private DateTime _endSlotTime;
		private DoRarely _doRarely = new DoRarely();

		public static ClanWarFinishedPopup Create()
		{
			var rslt = ModalDialog.CreateFrom(CLAN_WAR_FINISHED_POPUP_PREFAB) as ClanWarFinishedPopup;
			rslt.Init();
			
			rslt._endSlotTime = !Env.clan.warRules.IsWarValid() ? Env.serverTime.UtcNow : Env.clan.warRules.GetWar().endTime;

			return rslt;
		}
		
		public void CloseDialog()
		{
			Destroy();
		}
		
		private void Update()
		{
			if (_doRarely.DoEvery(1))
			{
				if(!Env.clan.warRules.IsWarValid()
					|| Env.clan.warRules.HasAnyTurns()
					|| Env.serverTime.UtcNow > _endSlotTime)
				{
					CloseDialog();
					return;
				}
				
				UpdateNextWarTimer();
			}
		}
		
		/// <summary>
		/// Tries today's war slots first and, if none fits, tomorrow's, using the scheduling slots
		/// when there are any. When there is no current season, no remaining time or no slot,
		/// nextSlot stays -1: the timer is hidden and the new-season message is shown. A found slot
		/// start is converted to whole seconds until then.
		/// </summary>
		private void UpdateNextWarTimer()
		{
			var currentTime = Env.serverTime.UtcNow;
			var nextSlotTime = currentTime;
			var nextSlot = -1;
			var currentSeasonRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
			if (currentSeasonRef != null)
			{
				var currentEventRemainingTime = Env.leaderboards.GetCurrentEventRemainingTime(EventType.ClanWarsSeasonEvent);
				if (currentEventRemainingTime.HasValue)
				{
					var seasonEnd = currentTime.Add(currentEventRemainingTime.Value);
					
					var warTimeSlots = currentSeasonRef.slots;
					var warSlots = Env.clan.rules.state.warSlots;
					nextSlot = FindTheNearestSlot(currentTime, warSlots, warTimeSlots, seasonEnd, ref nextSlotTime);
					//for cases when clan registered after today's war start
					if (nextSlot == -1)
					{
						var schedSlots = Env.clan.rules.state.schedulingWarSlots;
						var nextDate = currentTime.AddDays(1);
						if (schedSlots != null && schedSlots.Count > 0)
							nextSlot = FindTheNearestSlot(nextDate, schedSlots, warTimeSlots, seasonEnd, ref nextSlotTime);
						else
							nextSlot = FindTheNearestSlot(nextDate, warSlots, warTimeSlots, seasonEnd, ref nextSlotTime);
					}
				}
			}
			
			NextEventTimer.gameObject.SetActive(nextSlot != -1);
			if (nextSlot == -1)
			{
				EventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_NEXT_WAR_WILL_START_WITH_NEW_SEASON_POPUP");
			}
			else
			{
				if (nextSlotTime < currentTime)
					NextEventTimer.gameObject.SetActive(false);
				NextEventTimer.UpdateTimer((int)(nextSlotTime - currentTime).TotalSeconds);
				EventComingSoonMessage.nonLocalizedText = Strings.GetString("LID_NEXT_WAR_WILL_START_IN_POPUP");
			}
		}
		
		/// <summary>
		/// Returns the first index in slotIndices order, not the earliest start, whose slot start
		/// on the given date is after the current time and before the season end. Indices past the
		/// end of timeSlots are skipped. For example, indices [2, 0] with two time slots skip 2; if
		/// slot 0 starts at 18:00 on that date, the time is now 12:00 and the season ends later, it
		/// returns 0. The result is -1 when nothing fits, and slotStartTime is only written on a
		/// match.
		/// </summary>
		private int FindTheNearestSlot(
			DateTime time,
			List<int> slotIndices,
			List<ClanWarSeasonRef.TimeSlot> timeSlots,
			DateTime seasonEnd,
			ref DateTime slotStartTime)
		{
			var rslt = -1;
			if (timeSlots != null && timeSlots.Count > 0)
			{
				var currentTime = Env.serverTime.UtcNow;
				for(int i = 0; i < slotIndices.Count; ++i)
				{
					var slotIndex = slotIndices[i];
					if (slotIndex >= timeSlots.Count)
						continue;
					var timeSlot = timeSlots[slotIndex];
					var slotStartDate = timeSlot.GetStartTimeForDate(time);
					if(slotStartDate > currentTime && slotStartDate < seasonEnd)
					{
						rslt = slotIndex;
						slotStartTime = slotStartDate;
						break;
					}
				}
			}
			return rslt;
		}

		public void OnDestroy()
		{

		}

		public override void DestroyContent()
		{
			
			base.DestroyContent();
		}
	}
}
