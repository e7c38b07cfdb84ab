/*
 * Keeps a list of item ids with UTC expiry times. About once a second, Update drops each expired
 * item and announces its id with MessageLocalWatchdogItemExpired. Kill removes items without
 * sending that message.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Services
{
public class LocalWatchdog : Service
{
	private List<WatchdogItem> _watchdogItems = new List<WatchdogItem>();
	private DoRarely _timerDoRarely = new DoRarely();

	public LocalWatchdog()
	{
	}

	public bool Contains(string itemId)
	{
		return _watchdogItems.Find(delegate(WatchdogItem i) { return i.Id == itemId; }) != null;
	}

	public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
	{
		// SpecifyKind only relabels the value as UTC without converting it, so callers must pass a
		// time already in UTC.
		expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);
		// Duplicate ids are allowed; GetItem returns the first match and Kill removes every match.
		_watchdogItems.Add(new WatchdogItem { Id = itemId, ExpirationTime = expirationTimeUtc });
	}

	public WatchdogItem GetItemOfType(Type itemType)
	{
		foreach (WatchdogItem item in _watchdogItems)
		{
			EntityRef entity = Env.play.reference.Get<EntityRef>(item.Id);
			// Exact type comparison, so an entity whose type is a subclass of itemType does not
			// match.
			if (entity.GetType() == itemType)
				return item;
		}

		return null;
	}

	public WatchdogItem GetItem(string id)
	{
		return _watchdogItems.Find(delegate(WatchdogItem w) { return w.Id == id; } );
	}

	public void Kill(string id)
	{
		_watchdogItems.RemoveAll( delegate(WatchdogItem w) { return w.Id == id; });
	}

	public override void Update()
	{
		base.Update();

		if (_timerDoRarely.DoEvery(1))
		{
			// Walking backwards keeps indices valid while Remove shortens the list.
			for (int i = _watchdogItems.Count - 1; i >= 0; i--)
			{
				WatchdogItem item = _watchdogItems[i];
				if (Env.serverTime.UtcNow > item.ExpirationTime)
					Remove(item);
			}
		}
	}

	private void Remove(WatchdogItem item)
	{
		_watchdogItems.Remove(item);
		GameMessenger.Get<MessageLocalWatchdogItemExpired>().Send(item.Id);
	}

	public class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("GlobalLogger.LocalWatchdog");
		}
	}
}
}
