using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using RefUtils = Zenmetor.ContractKiller3.Model.RefUtils;

namespace Services
{
	/// <summary>
	/// Manage one-time offers (OTO) and limited-time offers (LTO).
	/// </summary>
	public class Offers : Service
	{
        const string OTO_VALUE_OPENED = "opened";
        const string OTO_VALUE_CLOSED = "showed";

		#region Interface

        /// <summary>
        /// Gets the active limited time offer.
        /// </summary>
        /// <returns>Limited time offer or null.</returns>
        public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
        {
            return Env.play.GetActiveLimitedTimeOffer();
        }

		/// <summary>
		/// Determines whether this one-time offer should popup's window should be opened.
		/// </summary>
		/// <returns><c>true</c> if oto popup window is forced; otherwise, <c>false</c>.</returns>
		/// <param name="id">OTO identifier.</param>
		public bool IsOneTimeOfferForced(string id)
		{
			// One PlayerPrefs string per offer id tracks state: "opened" means the popup should
			// reopen, "showed" means it must not appear again; any other value means neither.
			return PlayerPrefs.GetString(id) == OTO_VALUE_OPENED;
		}

		/// <summary>
		/// Determines whether this one-time offer was already shown and closed.
		/// </summary>
		/// <returns><c>true</c> if oto is forbidden; otherwise, <c>false</c>.</returns>
		/// <param name="id">OTO identifier.</param>
		public bool IsOneTimeOfferForbidden(string id)
		{
			return PlayerPrefs.GetString(id) == OTO_VALUE_CLOSED;
		}

		/// <summary>
		/// Called after one-time offer popup was opened.
		/// </summary>
		/// <param name="id">OTO identifier.</param>
		public void OnOneTimeOfferPopupOpened(string id)
		{
			PlayerPrefs.SetString(id, OTO_VALUE_OPENED);
		}

		/// <summary>
		/// Called after one-time offer popup was closed.
		/// </summary>
		/// <param name="id">OTO identifier.</param>
		public void OnOneTimeOfferPopupClosed(string id)
		{
			PlayerPrefs.SetString(id, OTO_VALUE_CLOSED);
		}
	
        /// <summary>
        /// Tries to show LTO popup.
        /// </summary>
        public void TryShowLimitedTimeOfferPopup()
        {
            LimitedTimeOfferRef offer = GetActiveLimitedTimeOffer();
            // Drone, support drone, elite and MDU tutorials suppress the popup; elite and MDU only
            // while their dialogs are blocked.
            if (offer == null || Zenmetor.ContractKiller3.TutorialProps.DroneTutorialInProgress || Zenmetor.ContractKiller3.TutorialProps.SupportDroneTutorialInProgress
                || ((Zenmetor.ContractKiller3.TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs) 
                || (Zenmetor.ContractKiller3.TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs)))
                return;

            // The last announced id is saved, so each offer's popup and analytics event fire once
            // per device unless another offer is announced in between.
            if (offer.id != PlayerPrefs.GetString("last_lto_announced"))
            {
                Env.gameAnalytics.ECO__ITEM_RECOMMENDED(offer.id, offer);
                PlayerPrefs.SetString("last_lto_announced", offer.id);
                Zenmetor.ContractKiller3.LimitedTimeOfferDialog.Create(offer, true);
            }
        }

        /// <summary>
        /// Gets end time of the limited time offer specified.
        /// </summary>
        /// <returns>The limited time offer end time.</returns>
        public DateTime GetLimitedTimeOfferEndTime(LimitedTimeOfferRef offer)
        {
            var rules = Env.play.rules;

            // Walks newest to oldest so the last matching watchdog item wins; returns
            // DateTime.MinValue when none matches.
            for(int i=rules.gameState.WatchdogItems.Count - 1; i >= 0; --i)
            {
                WatchdogItem wd = rules.gameState.WatchdogItems[i];
                var item = rules.reference.Find<EntityRef>(wd.Id);
                if (item is LimitedTimeOfferRef && item == offer)
                {
                    return wd.ExpirationTime;
                }
            }

            return DateTime.MinValue;
        }

        /// <summary>
        /// Determines whether there is an actual limited time offer.
        /// </summary>
        /// <returns><c>true</c> if there is an actual limited time offer; otherwise, <c>false</c>.</returns>
        /// <param name="timeTillEnd"></param>
        public bool HasActualLimitedTimeOffer(out TimeSpan timeTillEnd)
        {
            var offer = Env.play.GetActiveLimitedTimeOffer();
            if (offer == null)
            {
                timeTillEnd = TimeSpan.Zero;
                return false;
            }

            var endTime = Env.offers.GetLimitedTimeOfferEndTime(offer);
            var curTime = Env.serverTime.UtcNow;
            timeTillEnd = endTime - curTime;

            // With no watchdog item the end is MinValue, so this is false and timeTillEnd
            // negative.
            return curTime < endTime;
        }

		#endregion
	}
}
