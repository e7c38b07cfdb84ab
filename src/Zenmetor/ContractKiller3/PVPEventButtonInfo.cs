/*
 * Shows a countdown on a button for the PVP event, or for the bracket event when no PVP event ref
 * exists. It refreshes once when enabled and then on every leaderboard second tick. Ticks for the
 * other event type are ignored.
 */
using System;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;

namespace Zenmetor.ContractKiller3
{
public class PVPEventButtonInfo : MonoBehaviour
{
	public GameObject EventState;
	public LabelLocalization TimerLabel;

	private void Start()
	{
		Env.leaderboards.OnNewSecond += UpdateView;
	}

	private void OnDestroy()
	{
		if (Env.leaderboards != null)
		{
			Env.leaderboards.OnNewSecond -= UpdateView;
		}
	}

	private void OnEnable()
	{
		EventType moreImportantCurrentEventType = GetMoreImportantCurrentEventType();
		UpdateView(Env.leaderboards.GetCurrentEventRemainingTime(moreImportantCurrentEventType), moreImportantCurrentEventType);
	}

	private void UpdateView(TimeSpan? timeRemaining, EventType evtType)
	{
		if (evtType != GetMoreImportantCurrentEventType())
		{
			return;
		}
		EventState.SetActive(timeRemaining.HasValue);
		if (timeRemaining.HasValue)
		{
			// Days are folded into hours so the timer never wraps. For example, 1 day, 3 h, 5 m
			// and 9 s displays as "27:05:09".
			TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Value.Days * 24 + timeRemaining.Value.Hours, timeRemaining.Value.Minutes, timeRemaining.Value.Seconds);
		}
		Env.events.TryShowNewPVPEventPopup();
	}

	private EventType GetMoreImportantCurrentEventType()
	{
		return ((Env.leaderboards.GetCurrentEventRef(EventType.PVPEvent) == null) ? EventType.PVPBracketEvent : EventType.PVPEvent);
	}
}
}
