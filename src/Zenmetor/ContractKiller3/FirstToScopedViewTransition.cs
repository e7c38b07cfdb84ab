/*
 * View transition between the first-person and zoomed first-person views. Over time it switches
 * the HUD state and starts weapon appearance or disappearance. OnUpdate sends the HUD message once
 * _timePassed passes the scope time for the current direction, and sends the weapon start message
 * once it passes the weapon time. The transition finishes only after the HUD message has been sent
 * and a weapon stop message has come back. OnEnable resets the flags and subscribes, and OnDisable
 * unsubscribes and hides the player.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class FirstToScopedViewTransition: ViewTransition, MessageStopWeaponAppearance.ISubscriber, MessageStopWeaponDisappearance.ISubscriber
	{
		/// <summary>
		/// Set once the HUD state message for this run has been sent.
		/// </summary>
		private bool _scopeMessageSent = false;
		private float _scopeAppearanceTime;
		private float _scopeDisappearanceTime;
		/// <summary>
		/// Set once the weapon start message has been sent; _weaponMessageReceived tracks the
		/// matching stop message.
		/// </summary>
		private bool _weaponMessageSent = false;
		private bool _weaponMessageReceived = false;
		private float _weaponAppearanceTime;
		private float _weaponDisappearanceTime;
		
		public FirstToScopedViewTransition(float scopeAppearanceTime, float scopeDisappearanceTime, float weaponAppearanceTime, float weaponDisappearanceTime)
		{		
			_scopeAppearanceTime = scopeAppearanceTime;
			_scopeDisappearanceTime = scopeDisappearanceTime;
			_weaponAppearanceTime = weaponAppearanceTime;
			_weaponDisappearanceTime = weaponDisappearanceTime;
		}
		
		/// <summary>
		/// Flags are reset on every enable, so the transition can run again after it has finished.
		/// </summary>
		protected override void OnEnable()
		{
			_scopeMessageSent = false;
			_weaponMessageSent = false;
			_weaponMessageReceived = false;
			
			GameMessenger.Get<MessageStopWeaponAppearance>().Subscribe(this);
			GameMessenger.Get<MessageStopWeaponDisappearance>().Subscribe(this);
		}
		
		protected override void OnDisable()
		{			
			GameMessenger.Get<MessageStopWeaponAppearance>().Unsubscribe(this);
			GameMessenger.Get<MessageStopWeaponDisappearance>().Unsubscribe(this);	
			
			// _playerVisibilityCallback is called with false on every disable, whichever direction
			// ran.
			_playerVisibilityCallback(false);
		}
		
		/// <summary>
		/// Skips timing: it marks every step done, starts weapon appearance in either direction,
		/// and sends the final HUD state, using the sync PvP variant in sync PvP missions.
		/// </summary>
		protected override void OnSetImmediately()
		{
			_scopeMessageSent = true;
			_weaponMessageSent = true;
			_weaponMessageReceived = true;
			
			GameMessenger.Get<MessageStartWeaponAppearance>().Send();
			
			if (_direction == TransitionDirection.Forward)
			{
				if (PrototypeGame.Mission.IsSyncPVP)
				{
					GameMessenger.Get<MessageHUDState>().Send(HUDState.ZoomedSyncPvP);
				}
				else
				{
					GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
				}
			}
			else if (_direction == TransitionDirection.Backward)
			{
				if (PrototypeGame.Mission.IsSyncPVP)
				{
					GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
				}
				else
				{
					GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
				}
			}
		}
		
		public override ViewType GetTargetView()
		{
			// Forward ends in the zoomed view; any other direction ends in plain first person.
			return _direction == TransitionDirection.Forward ? ViewType.FirstPersonZooming : ViewType.FirstPerson;
		}
		
		protected override void OnUpdate()
		{			
			if(!_scopeMessageSent)
			{
				// Forward waits for the scope appearance time and sends a Zoomed state, while
				// backward waits for the disappearance time and sends a Normal state; the strict
				// comparison means an exactly equal time waits another frame.
				if (_direction == TransitionDirection.Forward && _timePassed > _scopeAppearanceTime) {
					if (PrototypeGame.Mission.IsSyncPVP)
					{
						GameMessenger.Get<MessageHUDState>().Send(HUDState.ZoomedSyncPvP);
					}
					else
					{
						GameMessenger.Get<MessageHUDState>().Send(HUDState.Zoomed);
					}
					_scopeMessageSent = true;
				}
				else if (_direction == TransitionDirection.Backward && _timePassed > _scopeDisappearanceTime) {
					if (PrototypeGame.Mission.IsSyncPVP)
					{
						GameMessenger.Get<MessageHUDState>().Send(HUDState.NormalSyncPvP);
					}
					else
					{
						GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
					}
					
					_scopeMessageSent = true;					
				}
			}
			
			if(!_weaponMessageSent)
			{
				// Forward hides the weapon after _weaponDisappearanceTime, and backward shows it
				// after _weaponAppearanceTime.
				if (_direction == TransitionDirection.Forward && _timePassed > _weaponDisappearanceTime) {
					GameMessenger.Get<MessageStartWeaponDisappearance>().Send();
					_weaponMessageSent = true;
				}
				else if (_direction == TransitionDirection.Backward && _timePassed > _weaponAppearanceTime) {
					GameMessenger.Get<MessageStartWeaponAppearance>().Send();
					_weaponMessageSent = true;
				}
			}
		}
		
		/// <summary>
		/// Either stop message marks the weapon step done, whatever the direction.
		/// </summary>
		public void OnStopWeaponAppearance()
		{
			_weaponMessageReceived = true;
		}
		
		public void OnStopWeaponDisappearance()
		{
			_weaponMessageReceived = true;
		}
		
		protected override bool IsFinished()
		{
			// The weapon send flag is not checked here, only the HUD flag and the received stop
			// message.
			return _scopeMessageSent && _weaponMessageReceived;
		}
		
		public override float GetFirstViewStateProgress()
		{
			// Reports the first view state as fully reached for the whole transition.
			return 1;
		}
	}
}
