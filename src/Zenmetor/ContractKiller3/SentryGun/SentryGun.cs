/*
 * A pooled enemy unit that joins its weapon, animated model, sound model and a state machine, and
 * drives that machine with events. InitByRef loads health, shield and weapon data from mission
 * data, and InitMetadata scales them. Activate subscribes to messages, resets the alert flag,
 * keeps damage off and builds a state machine chosen by the template's enemy class, then starts
 * it. Deactivate stops and drops that machine and unsubscribes. WakeUp enables damage and sends
 * Alerted, a player node change sends LostTarget, and Destruct sends Killed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.AI;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

/// <summary>
/// Event types passed to the state machine through TriggerEvent, each used through its shared
/// Instance.
/// </summary>
public class SentryGunEvents
{
	public class Alerted : BaseEvent<Alerted>
	{
	}

	public class TargetingComplete : BaseEvent<TargetingComplete>
	{
	}

	public class LostTarget : BaseEvent<LostTarget>
	{
	}

	public class NeedsRetargeting : BaseEvent<NeedsRetargeting>
	{
	}

	public class Killed : BaseEvent<Killed>
	{
	}
	public class FinalSequenceState : BaseEvent<FinalSequenceState>
	{
	}
}

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGun : Unit, Message.ISubscriber, MessageFinalSequence.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber, IActorWithName, IActorPlaceable, ICoroutineRunner
	{
		private IStateMachine _stateMachine = null;
		private ISentryGunSoundModel _soundModel;

		private SentryGunRef _sentryGunRef;
		private readonly NodePlacingBehaviour _placingBehaviour = new NodePlacingBehaviour();

		public GizmoTrigger DamageGizmo;

		public SentryGunWeapon_Base Weapon;
		public SentryGunModel Model;

		public bool WasAlerted { get; private set; }

		public INodePlacingBehaviour placingBehaviour { get { return _placingBehaviour; } }

		public string NameLid
		{
			get { return "LID_SENTRY_GUN"; }
		}

		public float StationaryWeaponHeight;
		/// <summary>
		/// Vector3.zero means the player's node is not yet known, so PlayerNodeTargeter looks it up
		/// on first use.
		/// </summary>
		private Vector3 _currentPlayerNodePos = Vector3.zero;

		public override void InitByRef(DefensiveUnitRef unitRef, bool elite)
		{
			// The as cast yields null when the reference is not a SentryGunRef.
			_sentryGunRef = unitRef as SentryGunRef;
			base.InitByRef(_sentryGunRef, elite);

			SentryGunTemplateRef sgTemplateRef = GetConfigTemplateRef() as SentryGunTemplateRef;
			SentryGunInitialData initialData = PrototypeGame.Mission.GetSentryGunInitialData(_sentryGunRef);

			// The shield is set up only when the data asks for one and gives a positive capacity.
			if (initialData.RobotShieldCapacity > 0 && initialData.WithShield)
			{
				destructible.InitRobotShield(initialData.RobotShieldCapacity, initialData.RobotShieldRecoveryDelaySec, initialData.RobotShieldRecoveryBaseN);
			}

			destructible.totalHP = initialData.Health;
			destructible.Reset();

			Weapon.Init(_sentryGunRef, sgTemplateRef, initialData);
			Weapon.owner = this;
			Model.SetParameters(sgTemplateRef.spinup_time);
			_soundModel = new SentryGunSoundModel(_sentryGunRef, sgTemplateRef);
		}

		public override void InitMetadata(UnitMetaData meta)
		{
			base.InitMetadata(meta);
			// Returns early when the base call left no metadata stored.
			if (_meta == null)
			{
				return;
			}

			// Weapon damage scales from its first-seen base, but health is multiplied in place, so
			// a second call compounds: 200 HP with factor 1.5 becomes 300, then 450.
			Weapon.ModifyDamage(meta.DamageFactor);

			destructible.totalHP *= meta.HealthFactor;
			destructible.Reset();
		}

		public override bool IsCountedForFrontlinePopulation
		{
			get
			{
				return WasAlerted && destructible.enabled;
			}
		}

		public override bool IsAcceptingStickyGrenade
		{
			get { return WasAlerted; }
		}

		public override bool IsHuman
		{
			get { return false; }
		}

		protected override void Awake ()
		{
			base.Awake();
			_stateMachine = null;
			_placingBehaviour.Init(this);

			// After the death explosion finishes, the model's event hands this unit back to the
			// level's pool.
			this.Model.hideOnDieEvent += delegate() { Zenmetor.ContractKiller3.Level.Instance.UnitsPool.ReturnUnit(this); };
		}

		override protected void OnDestroy()
		{
			// A live state machine means the unit is still active, so it is deactivated first to
			// stop it and unsubscribe.
			if (_stateMachine != null)
			{
				Deactivate();
			}
			_placingBehaviour.Cleanup();
			if (_soundModel != null)
			{
				_soundModel.Dispose();
			}
			base.OnDestroy();
		}

		public override void Activate()
		{
			base.Activate();
			_placingBehaviour.OnUnitActivate();
			_currentPlayerNodePos = Vector3.zero;
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			WasAlerted = false;
			// Damage stays off until WakeUp alerts the gun.
			destructible.enabled = false;
			_soundModel.Position = transform.position;
			DefensiveUnitTemplateRef dutr = GetConfigTemplateRef();
			// The minigun machine also receives the player's aimpoint targeter; the rocket machine
			// aims only at the player's node.
			switch (dutr.enemyClass)
			{
				case "sentry_gun":
					_stateMachine = new SentryGunStateMachine_MinigunType(Model, _soundModel, PlayerNodeTargeter, GameplayController.PlayerController.AimpointTargeter,
					                                                      _sentryGunRef, Weapon, this);
					break;
				case "sentry_gun_rt":
					_stateMachine = new SentryGunStateMachine_RocketType(Model, _soundModel, PlayerNodeTargeter,
					                                                      _sentryGunRef, Weapon, this);
					break;
				default:
					break;
			}
			_stateMachine.Start();
			// The unit comes back from the pool, so it is healed to full on each activation.
			destructible.Heal(destructible.maxHP);
		}

		public override void Deactivate()
		{
			if (_stateMachine != null)
			{
				_stateMachine.Stop();
				_stateMachine = null;
			}

			// This also removes the subscriptions made in Activate.
			GameMessenger.UnsubscribeFromAll(this);
			_placingBehaviour.OnUnitDeactivate();
			base.Deactivate();
		}

		private void LateUpdate()
		{
			LateUpdateQue();
		}

		override public void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (_stateMachine != null)
			{
				// The state machine hears Killed before the base destruction runs.
				_stateMachine.TriggerEvent(SentryGunEvents.Killed.Instance);
			}
			base.Destruct(weapon, damage, hitable);
			
			destructible.enabled = false;
			DefensiveUnitTemplateRef refb = GetConfigTemplateRef();
			GameplayController.CurrentMissionStats.OnDied(refb.enemyClass);
		}

		protected override void Update ()
		{
			base.Update();

			// Pressing U sends Killed to the state machine on the frame the key goes down.
			if (Input.GetKeyDown(KeyCode.U))
			{
				_stateMachine.TriggerEvent(SentryGunEvents.Killed.Instance);
			}

		}

		private Vector3 PlayerNodeTargeter()
		{
			// The cached value is refreshed by OnPlayerNodeChangeStarted and reset to zero in
			// Activate.
			if (_currentPlayerNodePos == Vector3.zero)
			{
				_currentPlayerNodePos = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode.transform.position;
			}
			return _currentPlayerNodePos;
		}

		public void OnPlayerNodeChangeStarted(PlayerNode node)
		{
			// The new node's position is cached as soon as the move starts; LostTarget makes the
			// machine retarget it.
			_currentPlayerNodePos = node.transform.position;

			if (_stateMachine != null)
			{
				_stateMachine.TriggerEvent(SentryGunEvents.LostTarget.Instance);
			}
		}

		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// The event goes out only once the objective has a result and a model is assigned.
			if ((GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.None)
				&& (this.Model != null))
			{
				_stateMachine.TriggerEvent(SentryGunEvents.FinalSequenceState.Instance);
			}
		}

		public void WakeUp()
		{
			// Example: if the player is heading to frontline 3 and this gun sits on frontline 2,
			// the call returns without alerting.
			if (GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode.Frontline > placingBehaviour.CurrentNode.Frontline)
			{
				return;
			}
			
			// Alerting happens once per activation, because Activate clears WasAlerted.
			if (!WasAlerted && _stateMachine != null)
			{
				destructible.enabled = true;
				WasAlerted = true;
				_stateMachine.TriggerEvent(SentryGunEvents.Alerted.Instance);
				GameMessenger.Get<MessageUnitAlertStateActivated>().Send(this);
			}
		}

		/// <summary>
		/// Explicit interface members forward to MonoBehaviour's coroutine methods.
		/// </summary>
		UnityEngine.Coroutine ICoroutineRunner.StartCoroutine(IEnumerator coroutine)
		{
			return StartCoroutine(coroutine);
		}

		void ICoroutineRunner.StopAllCoroutines()
		{
			StopAllCoroutines();
		}
	}
}
