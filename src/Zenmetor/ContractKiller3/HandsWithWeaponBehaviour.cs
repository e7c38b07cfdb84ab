/*
 * Drives the first-person hands-and-weapon rig. Init builds the rig: it loads the equipped skin's
 * hands, grafts them onto the weapon prefab's skeleton, mounts the first-person camera inside it,
 * and subscribes to HUD and final-sequence messages that show or hide it. Visibility is switched
 * by moving the rig between the Ally and Invisible layers; the object is not deactivated. Shot,
 * wound and scope requests become Animator triggers and flags. Update must run every frame,
 * because it applies requested playback lengths and fires the callback that ZoomIn and ZoomOut
 * leave pending until the target idle state is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class HandsWithWeaponBehaviour : Message.ISubscriber, MessageFinalSequence.ISubscriber, MessageHUDState.ISubscriber, IFirstPersonBehaviour, IHandsWithWeaponBehaviour
	{
		/// <summary>
		/// Only the Started phase hides the hands; other phases leave them as they are.
		/// </summary>
		public void OnFinalSequence (MessageFinalSequence.Type messageType)
		{
			if (messageType != MessageFinalSequence.Type.Started)
				return;
			SetHandsActive (false);
		}

		/// <summary>
		/// Appearing and disappearing are instant layer switches, so onComplete runs synchronously
		/// before the method returns.
		/// </summary>
		public void AppearWeapon (Action onComplete)
		{
			SetHandsActive (true);

			if (onComplete != null)
				onComplete ();
		}

		public void Cleanup ()
		{
			GameMessenger.Get<MessageHUDState> ().Unsubscribe (this);
			GameMessenger.Get<MessageFinalSequence> ().Unsubscribe  (this);
		}

		public void DissapearWeapon (Action onComplete)
		{
			SetHandsActive (false);

			if (onComplete != null)
				onComplete ();
		}

		public void IdleWeapon ()
		{
		}

		/// <summary>
		/// LoadHands must run first, because PrepareHands, SetHandsActive and the Animator lookup
		/// all use _handsWithWeapon; the rig ends up visible.
		/// </summary>
		public void Init ()
		{
			LoadHands ();
			PrepareHands ();
			SetHandsActive (false);
			SetHandsActive (true);
			_animator = _handsWithWeapon.GetComponent <Animator> ();

			GameMessenger.Get<MessageHUDState> ().Subscribe (this);
			GameMessenger.Get<MessageFinalSequence> ().Subscribe (this);
		}

		public void Wound ()
		{
			_animator.SetTrigger (TRIGGER_WOUND);
		}

		public void PlayShootAnim (ShotAnimationType type)
		{
			switch (type) 
			{
				// Shot and ShotAndBolt both play the Shot+Bolt animation.
				case  ShotAnimationType.Shot:
				case  ShotAnimationType.ShotAndBolt:
					// The target shot length is 60 divided by the weapon's fireRate, so fireRate
					// 40 gives 1.5 seconds; it takes effect when the Shot+Bolt state is entered.
					float gunLength = 60f/GameplayController.PlayerController.WeaponController.CurrentWeapon.fireRate;
					RequestLengthAdjust (STATE_SHOT_AND_BOLT, gunLength);
					_animator.SetTrigger (TRIGGER_SHOT_AND_BOLT);
					break;
				case  ShotAnimationType.ShotAndReload:
					// The reload animation is stretched to the weapon's reloadTime instead.
					float reloadLength = GameplayController.PlayerController.WeaponController.CurrentWeapon.reloadTime;
					RequestLengthAdjust (STATE_SHOT_AND_RELOAD, reloadLength);
					_animator.SetTrigger (TRIGGER_SHOT_AND_RELOAD);
					break;
			}
		}

		public void Update ()
		{
			UpdateStateTracker ();
		}	

		public void ZoomInstant (bool stateInOut)
		{
		}

		public void ZoomIn (Action onComplete)
		{
			// If Scoped Idle is already playing, the callback runs at once and no ScopeIn trigger
			// is set; otherwise it waits for UpdateStateTracker to see that state. On arrival it
			// clears any leftover ScopeOut trigger, since an Animator trigger stays set until a
			// transition consumes it.
			bool isTransitAnimationPlaying = TrackForState (STATE_IDLE_SCOPED, delegate {
				_animator.SetBool (FLAG_SCOPED, true);
				_animator.ResetTrigger (TRIGGER_SCOPE_OUT);
				if (onComplete != null)
					onComplete ();
			});

			if (isTransitAnimationPlaying)
				_animator.SetTrigger (TRIGGER_SCOPE_IN);
			
			// IsScoped is set in both paths, before the target state is reached.
			_animator.SetBool (FLAG_SCOPED, true);
		}

		public void ZoomOut (Action onComplete)
		{
			// Mirror of ZoomIn for the UnScoped Idle state and the ScopeOut trigger.
			bool isTransitAnimationPlaying = TrackForState (STATE_IDLE_UNSCOPED, delegate {
				_animator.SetBool (FLAG_SCOPED, false);
				_animator.ResetTrigger (TRIGGER_SCOPE_IN);
				if (onComplete != null)
					onComplete ();
			});

			if (isTransitAnimationPlaying)
				_animator.SetTrigger (TRIGGER_SCOPE_OUT);
			
			_animator.SetBool (FLAG_SCOPED, false);
		}

		/// <summary>
		/// Only one target state and one handler are tracked, so a later call replaces the pending
		/// ones. Returns true when the handler was deferred because layer 0 is not yet in that
		/// state.
		/// </summary>
		private bool TrackForState(string state, Action onEnter) 
		{
			_tracking_target_state  = state;
			_tracking_active = !_animator.GetCurrentAnimatorStateInfo (LONELY_SINGLE_LAYER).IsName (state);
			if (_tracking_active)
				_tracking_handler = onEnter;
			else
				if (onEnter != null)
					onEnter ();
			
			return _tracking_active;
		}

		/// <summary>
		/// Stores the requested duration per state; a newer request for the same state overwrites
		/// one not yet applied.
		/// </summary>
		private void RequestLengthAdjust(string state, float desiredLength)
		{
			if (_desiredLengts.ContainsKey (state))
				_desiredLengts [state] = desiredLength;
			else
				_desiredLengts.Add (state, desiredLength);
		}

		private void UpdateStateTracker()
		{
			var state = _animator.GetCurrentAnimatorStateInfo (LONELY_SINGLE_LAYER);

			// State changed
			if (_lastStateHash != state.nameHash) 
			{
				// Any state change restores normal speed, so a length adjustment lasts only for
				// the state it was applied to. This runs before the match below, so a freshly
				// entered adjusted state keeps its new speed.
				_animator.speed = 1.0f;
				_lastStateHash = state.nameHash;
			}

			// Need to match time?
			foreach (var pair in _desiredLengts) 
			{
				if (state.IsName (pair.Key)) 
				{
					// Speed is clip length over desired length, so a 1.0 s clip requested at 1.5 s
					// plays at about 0.67. The entry is removed so it applies once, and the break
					// is required because enumerating a Dictionary after Remove throws.
					_animator.speed = state.length / pair.Value;
					_desiredLengts.Remove (pair.Key);
					break;
				}
			}

			// Need state?
			if (_tracking_active && state.IsName (_tracking_target_state)) {
				// The handler fires once, then nothing is tracked until the next TrackForState.
				_tracking_active = false;
				if (_tracking_handler != null)
					_tracking_handler ();
				_tracking_handler = null;
			}
		}

		private void LoadHands ()
		{
			// The skin hands come from the equipped body skin's handsPrefab, looked up through
			// Env.play.reference.
			var bodySkinRef = Env.play.reference.Get<Model.PlayerBodySkinRef> (Env.play.rules.gameState.Inventory.GetEquippedBodySkin ());
			var hands = Utils.LoadAndInstantiate (bodySkinRef.handsPrefab).GetComponent <PlayerHands> ();

			var weaponHandsPath = PrototypeGame.Mission.syncPvPWeapon.GetPrefabWithHands ();
			_handsWithWeapon = Utils.LoadAndInstantiate (weaponHandsPath).GetComponent <PlayerHandsWithWeapon> ();
			// The skin hands are parented under the weapon rig and muted. Their bones are then
			// remapped onto the rig's HandsSkeletonRoot so the weapon animations move them, and
			// the rig's own Hands_01 child is destroyed.
			hands.HandsGameObject.transform.parent = _handsWithWeapon.transform;
			hands.Mute ();

			BonesReplacer.ReplaceBones (hands.HandsGameObject, _handsWithWeapon.HandsSkeletonRoot.gameObject, BonesReplacer.GetBonesMap (_handsWithWeapon.HandsSkeletonRoot.gameObject));
			UnityEngine.Object.Destroy (_handsWithWeapon.transform.FindChild ("Hands_01").gameObject);

			SetHandsActive (false);
		}

		private void PrepareHands ()
		{
			// The rig is placed under the player camera's parent. The first-person camera is then
			// moved under the rig's CameraMountTransform, so it moves with the rig, and turned -90
			// degrees about its local up axis.
			Utils.PlaceUnder (_handsWithWeapon.gameObject, GameplayController.PlayerController.PlayerCameraController.Camera.transform.parent);

			Camera firstPersonCamera = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera;
			Utils.PlaceUnder (firstPersonCamera.gameObject, _handsWithWeapon.CameraMountTransform);
			firstPersonCamera.gameObject.AddComponent <SyncPvP.WorldCameraAnimationSync>();
			firstPersonCamera.transform.localRotation = Quaternion.AngleAxis (-90f, Vector3.up);
		}

		private void SetHandsActive (bool active) 
		{
			// Shown means the Ally layer and hidden means the Invisible layer.
			if (active) 
			{
				Utils.SetObjectLayer (_handsWithWeapon.gameObject, LayerMask.NameToLayer ("Ally"));
			} 
			else 
			{
				Utils.SetObjectLayer (_handsWithWeapon.gameObject, LayerMask.NameToLayer ("Invisible"));
			}
		}

		public void OnHUDStateChanged (HUDState state)
		{
			// The normal Sync PvP HUD shows the hands and the zoomed one hides them; any other HUD
			// state leaves them unchanged.
			switch (state) {
			case HUDState.NormalSyncPvP:
				SetHandsActive (true);
				break;
			case HUDState.ZoomedSyncPvP:
				SetHandsActive(false);
				break;
			}
		}


		public const bool USE_COMBINED_WEAPON_AND_HANDS_IN_SYNC_PVP = true;

		const string TRIGGER_SHOT_AND_BOLT = "Shot+Bolt";
		const string TRIGGER_SHOT_AND_RELOAD = "Shot+Reload";
		const string TRIGGER_SCOPE_IN = "ScopeIn";
		const string TRIGGER_SCOPE_OUT = "ScopeOut";
		const string TRIGGER_FORCE_RELOAD = "ForceReload";
		const string TRIGGER_WOUND = "Wound";

		const string FLAG_SCOPED = "IsScoped";

		const string STATE_SHOT_AND_BOLT   = "Shot+Bolt";
		const string STATE_SHOT_AND_RELOAD = "Shot+Reload";
		const string STATE_IDLE_SCOPED     = "Scoped Idle";
		const string STATE_IDLE_UNSCOPED   = "UnScoped Idle";

		/// <summary>
		/// Animator layer index used by every state query in this class.
		/// </summary>
		const int LONELY_SINGLE_LAYER = 0;

		Animator         _animator;

		/// <summary>
		/// Maps a state name to its requested playback duration in seconds; UpdateStateTracker
		/// consumes the entries.
		/// </summary>
		Dictionary<string, float> _desiredLengts = new Dictionary<string, float>();
		/// <summary>
		/// Name hash of the last seen state, used to detect state changes.
		/// </summary>
		int              _lastStateHash;

		string           _tracking_target_state;
		bool             _tracking_active;
		Action           _tracking_handler;

		PlayerHandsWithWeapon _handsWithWeapon;
	}
}
