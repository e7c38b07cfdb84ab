/*
 * Reacts to incoming mail by turning unread server notices about finished PVP events, finished
 * bracket events, lost duels and finished clan-war seasons into calls on Env.play and Env.clan. It
 * also offers popups for new VIP and PVP events and for Facebook gifts. OnMailReceived drops ids
 * already handled this session, then hands the same list to three processors in turn. Each
 * processor acts on the first mail per leaderboard, event or season and marks the rest read.
 * _receivedOnThisSessionMails is shared state, and Restart clears it.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using zenmetor.Telbeto;
namespace Services
{
public class Events : Service, MessageMailReceived.ISubscriber
{
	/// <summary>
	/// Ids of mails already acted on during this session, so a later delivery of the same mail is
	/// not handled twice; only the finished-event and clan-war processors add to it.
	/// </summary>
	List<string> _receivedOnThisSessionMails = new List<string>();
	public Events()
	{
	}

	public override void StartUp()
	{
		base.StartUp();
		// Paired with the Unsubscribe in ShutDown, so this service receives MessageMailReceived
		// notices only between StartUp and ShutDown.
		GameMessenger.Get<MessageMailReceived>().Subscribe(this);
	}

	public override void ShutDown()
	{
		base.ShutDown();
		GameMessenger.Get<MessageMailReceived>().Unsubscribe(this);
	}
	
	public void Restart()
	{
		_receivedOnThisSessionMails.Clear();
	}

	public void OnMailReceived(IEnumerable<MailMessage> messages)
	{
		// While gameplay is running and a screen manager exists, the whole batch is ignored;
		// nothing is recorded, so the same mails are handled on a later delivery if still unread.
		if (Env.flags.Has(EnvFlags.GameplayRunning) && ScreensManager.Instance != null)
		{
			return;
		}
		
		// A copy is taken so filtering does not change the caller's sequence; ids seen this
		// session are dropped before processing.
		List<MailMessage> eventMessages = new List<MailMessage>(messages);
		eventMessages.RemoveAll(delegate(MailMessage m) { return _receivedOnThisSessionMails.Contains(m.id); });
		
		ProcessEventFinishedMessages(eventMessages);
		ProcessEventLostDuelMessages(eventMessages);
		ProcessEventFinishedClanWarsSeason(eventMessages);
	}

	private void ProcessEventFinishedClanWarsSeason(List<MailMessage> eventMessages)
	{
		List<MailMessage> clanWarsSeasonMessages = eventMessages.FindAll((MailMessage m) => {return !m.isRead && m.subject == "ClanWarsSeasonFinished";});
		// Oldest first, so the earliest mail for a season is the one acted on.
		clanWarsSeasonMessages.Sort((MailMessage x, MailMessage y) => { return x.createDate > y.createDate ? 1 : -1; });
		List<string> usedSeasons = new List<string>();
		for (int i=0; i<clanWarsSeasonMessages.Count; i++)
		{
			_receivedOnThisSessionMails.Add(clanWarsSeasonMessages[i].id);
			ClanWarsSeasonFinishedBody clanWarsSeasonMessage = JSONCodec.Decode<ClanWarsSeasonFinishedBody>(clanWarsSeasonMessages[i].body);
			// Example: two unread mails for season S, dated t1 < t2: t1 goes to
			// ClanWarsSeasonFinished with its rank, and t2 is only marked read on the server with
			// an empty callback.
			if (!usedSeasons.Contains(clanWarsSeasonMessage.season))
			{
				Env.clan.warRules.ClanWarsSeasonFinished(clanWarsSeasonMessage.season, clanWarsSeasonMessage.rank, clanWarsSeasonMessages[i].id);
				usedSeasons.Add(clanWarsSeasonMessage.season);
			}
			else
			{
				Env.mail.MarkAsReadTelbeTo(clanWarsSeasonMessages[i].id, delegate {});
			}
		}
	}

	private void ProcessEventFinishedMessages(List<MailMessage> eventMessages)
	{
		List<MailMessage> evListPVP = eventMessages.FindAll((MailMessage m) => {return !m.isRead && m.subject == "PVPEventFinished";});
		evListPVP.Sort((MailMessage x, MailMessage y) => { return x.createDate > y.createDate ? 1 : -1; });
		// Shared by both loops below, so a bracket mail whose leaderboard already came up in a PVP
		// mail in this batch is only marked read.
		List<string> usedLeaderboards = new List<string>();
		for (int i=0; i<evListPVP.Count; i++)
		{
			_receivedOnThisSessionMails.Add(evListPVP[i].id);
			PVPEventFinishedBody ev = JSONCodec.Decode<PVPEventFinishedBody>(evListPVP[i].body);
			if (!usedLeaderboards.Contains(ev.leaderboard))
			{
				Env.play.PVPEventFinished(ev, evListPVP[i].id);
				usedLeaderboards.Add(ev.leaderboard);
			}
			else
			{
				Env.mail.MarkAsReadTelbeTo(evListPVP[i].id, delegate { });
			}
		}

		List<MailMessage> eventMessagesBracket = eventMessages.FindAll((MailMessage m) => { return !m.isRead && m.subject == "PVPBracketEventFinished"; });
		eventMessagesBracket.Sort((MailMessage x, MailMessage y) => { return x.createDate > y.createDate ? 1 : -1; });
		for (int i = 0; i < eventMessagesBracket.Count; i++)
		{
			_receivedOnThisSessionMails.Add(eventMessagesBracket[i].id);
			PVPBracketEventFinishedBody ev = JSONCodec.Decode<PVPBracketEventFinishedBody>(eventMessagesBracket[i].body);
			if (!usedLeaderboards.Contains(ev.leaderboard))
			{
				Env.play.PVPBracketEventFinished(ev, eventMessagesBracket[i].id);
				usedLeaderboards.Add(ev.leaderboard);
			}
			else
			{
				Env.mail.MarkAsReadTelbeTo(eventMessagesBracket[i].id, delegate { });
			}
		}
	}

	private void ProcessEventLostDuelMessages(List<MailMessage> eventMessages)
	{
		// These mails are not sorted, so which duplicate is acted on follows list order, and the
		// key is eventName rather than leaderboard.
		List<MailMessage> evList = eventMessages.FindAll((MailMessage m) => { return !m.isRead && m.subject == "PVPEventLostDuelBody"; });
		List<string> usedLeaderboards = new List<string>();
		for (int i = 0; i < evList.Count; i++)
		{
			PVPEventLostDuelBody ev = JSONCodec.Decode<PVPEventLostDuelBody>(evList[i].body);
			if (!usedLeaderboards.Contains(ev.eventName))
			{
				Env.play.PVPEventLostDuel(ev, evList[i].id);
				usedLeaderboards.Add(ev.eventName);
			}
			else
			{
				Env.mail.MarkAsReadTelbeTo(evList[i].id, delegate { });
			}
		}
	}
	
	public void TryShowNewVIPEventPopup()
	{
		if (!ScreensManager.Exists())
			return;
		// The popup is held back while a PVE campaign screen is reorganizing.
		if (ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen && (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).IsReorganizing)
			return;
		if (TutorialProps.VIPEventLocked)
			return;

		VIPEventRef newVIPEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();
		// The dialog shows only when TryUpdatePlayerPrefs returns true for the key
		// "last_vip_event_announced" and this event id.
		if (newVIPEvent != null && Utils.TryUpdatePlayerPrefs("last_vip_event_announced", (string)newVIPEvent.id))
			VIPEventStartedDialog.Create(newVIPEvent);
	}

	public void TryShowNewPVPEventPopup()
	{
		if (!ScreensManager.Exists())
			return;

		if (ScreensManager.Instance.GetCurrentScreen() is PVECampaignScreen && (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).IsReorganizing)
			return;

		if (TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress)
			return;

			PVPEventRef pvpEvent1 = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPEvent);
			// When no PVP event is current, the player's CurrentEventName is passed instead and no
			// dialog is created because pvpEvent1 is null; the bracket event below works the same
			// way under its own key.
			if(Utils.TryUpdatePlayerPrefs("last_pvp_event_1_announced", pvpEvent1 == null ? Env.play.rules.gameState.PlayerData.CurrentEventName : (string)pvpEvent1.id))
		{
			if(pvpEvent1 != null)
			{
				PVPEventRulesDialog.Create(pvpEvent1, false);
			}
		}
	
			PVPEventRef pvpEvent2 = Env.leaderboards.GetCurrentEventRef<PVPEventRef>(EventType.PVPBracketEvent);
			if(Utils.TryUpdatePlayerPrefs("last_pvp_event_2_announced", pvpEvent2 == null ? Env.play.rules.gameState.PlayerData.CurrentEventName : (string)pvpEvent2.id))
		{
			if(pvpEvent2 != null)
			{
				PVPEventRulesDialog.Create(pvpEvent2, false);
			}
		}
	}
	
	public void TryShowFBRewards()
	{
		if (!ScreensManager.Exists() || TutorialProps.AnyDialogsBlockedByTutorialInProgress)
			return;
		
		if (Env.fb.CachedMessages != null)
		{
			// Copies the cache so both passes and the claim action work on the same set of
			// messages.
			List<FacebookEDSMessage> msgs = new List<FacebookEDSMessage>(Env.fb.CachedMessages);
			bool allOk = true;
			foreach (FacebookEDSMessage msg in msgs)
			{
				StoreItemRef giftItem = Env.play.reference.Find<StoreItemRef>(msg.giftId);
				// Every gift id must resolve through Find before any dialog is shown; one unknown
				// id stops the whole batch.
				allOk = allOk && giftItem != null;
			}

			if (!allOk)
				return;
			
			bool first = true;
			foreach (FacebookEDSMessage msg in msgs)
			{
				StoreItemRef giftItem = Env.play.reference.Get<StoreItemRef>(msg.giftId);
				Action claimAction = null;
				// Only the first dialog gets a claim action, and it claims all messages at once;
				// the others show with a null action.
				if (first)
				{
					claimAction = delegate
					{
						Env.play.ClaimFBRewards(msgs, null);
					};
				}
				FacebookRewardDialog.CreateWithPersonalizedReward(giftItem.id, msg.from.fbName, claimAction);
				first = false;
			}
		}
	}	
}
}
