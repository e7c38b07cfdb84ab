/*
 * Drives one clan-member row that can be shown in war or non-war mode. It caches every child rank
 * view in Awake and passes it the member state. Once per DoRarely tick it updates the cooldown
 * timers, and it does a full view refresh when a timer reaches zero or when this member's personal
 * contribution changes. Taps are passed to the owner's callback.
 */
using System;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class ClanWarsMemberInfo : UIElement,
		MessagePersonalContributionChanged.ISubscriber
	{
		public GameObject darkOverlay;
		private bool _war;
		private ClanMemberState _state;
		private ClanWarsMemberInfoView[] _views;
		private UIButtonScale _buttonScale;
		private DoRarely _timerTicker = new DoRarely();
		private Action<ClanWarsMemberInfo> _onTapAction;

		public ClanMemberState state { get { return _state; } }
		
		public bool isSelected { get; private set; }

		/// <summary>
		/// In war mode the tap scale effect is turned off. The row always starts unselected.
		/// </summary>
		public void Init(ClanMemberState state, bool war, Action<ClanWarsMemberInfo> onTapAction)
		{
			_war = war;
			_buttonScale.enabled = !_war;
			
			_state = state;
			_onTapAction = onTapAction;
			
			UpdateView();
			Select(false);
		}

		public void UpdateView()
		{
			darkOverlay.SetActive(false);
			foreach (var view in _views)
			{
				view.UpdateView(_state, _war);
			}
		}

		/// <summary>
		/// Stops at the first view whose timer has run out and refreshes the whole row, which
		/// switches that view from waiting to attack state.
		/// </summary>
		public void UpdateTimer()
		{
			for (int i = 0; i < _views.Length; ++i)
			{
				var view = _views[i];
				if(!view.CheckAndUpdateTimer(_state))
				{
					UpdateView();
					break;
				}
			}
		}

		public void Select(bool select)
		{
			isSelected = select;
			foreach (var view in _views)
			{
				view.Select(select);
			}
		}

		/// <summary>
		/// Includes inactive children, since views for other ranks are kept deactivated. The
		/// messenger subscription is removed in OnDestroy.
		/// </summary>
		void Awake()
		{
			if (_views == null)
				_views = GetComponentsInChildren<ClanWarsMemberInfoView>(true);
			if (_buttonScale == null)
				_buttonScale = GetComponent<UIButtonScale>();
			GameMessenger.Get<MessagePersonalContributionChanged>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		void Update()
		{
			if (_timerTicker.DoEvery(1))
				UpdateTimer();
		}

		public void OnMemberTapped()
		{
			LangUtils.InvokeEvent(_onTapAction, this);
		}

		public void RemoveButtonClicked()
		{
			Env.clan.defenderRules.RemoveDefender(_state.player_info.playerId);
		}

		/// <summary>
		/// Messages are broadcast to every row, so only the row for this playerId refreshes.
		/// </summary>
		public void OnPersonalContributionChanged(string playerId)
		{
			if (_state.player_info.playerId != playerId)
				return;
			
			UpdateView();
		}
	}
}
