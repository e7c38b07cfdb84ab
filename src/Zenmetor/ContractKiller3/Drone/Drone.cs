/*
 * Runs an enemy drone as a pooled unit. InitByRef takes its drone row, sets health and prepares
 * the weapon and sounds, and InitMetadata then scales health. Activate subscribes to the final
 * sequence, keeps the drone invulnerable and starts the state machine for its drone type. WakeUp
 * makes it vulnerable and raises the alert. Destruct sends the kill event and returns the drone to
 * the pool, and Deactivate stops the machine and unsubscribes. States reach the model, sounds,
 * weapon, nodes and coroutines through the IDroneAIControllable members.
 */
using System.Collections;
using UnityEngine;

using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.StateMachine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// An enemy drone: asleep on its node until a script wakes it, then run by the state machine
	/// of its drone_type (minigun, rocket or kamikaze) through its model, sounds and weapon.
	/// </summary>
	public class Drone : Unit, Message.ISubscriber, MessageFinalSequence.ISubscriber, IActorWithName, IActorPlaceable, ICoroutineRunner, IDroneAIControllable
	{
		/// <summary>
		/// Non-null only between Activate and Deactivate; several methods test it to know the drone
		/// is live.
		/// </summary>
		private IStateMachine _stateMachine = null;
		private IDroneSoundModel _soundModel;
		private IDroneModel _model;
		private DroneRef _droneRef;
		private readonly NodePlacingBehaviour _placingBehaviour = new NodePlacingBehaviour();

		/// <summary>
		/// May be null, in which case InitByRef skips the weapon setup.
		/// </summary>
		public IDroneWeapon Weapon;

		public bool WasAlerted { get; private set; }

		public string NameLid
		{
			get { return "LID_DRONE"; }
		}

		public UnitNode CurrentNode
		{
			get { return _placingBehaviour.CurrentNode; }
		}

		#region IDroneAIControllable

		public IDroneModel model { get { return _model; } }
		public IDroneSoundModel soundModel { get { return _soundModel; } }
		/// <summary>
		/// Null while inactive, or if the machine doesn't implement the triggerer interface.
		/// </summary>
		public IStateMachineEventTriggerer messaging { get { return _stateMachine as IStateMachineEventTriggerer; } }
		public IDroneWeapon weapon { get { return Weapon; } }
		public DroneRef droneRef { get { return _droneRef; } }
		public ICoroutineRunner runner { get { return this; } }
		/// <summary>
		/// These room members need a current room.
		/// </summary>
		public RoomNodes nodes { get { return roomBehaviour.CurrentRoom.Nodes; } }
		public INodePlacingBehaviour placingBehaviour { get { return _placingBehaviour; } }
		public RoomFrontlineController frontlineController { get { return roomBehaviour.CurrentRoom.FrontlineController; } }
		public Vector3 position { get { return transform.position; } }

		#endregion

		public override void InitByRef(DefensiveUnitRef unitRef, bool elite)
		{
			// unitRef must be a DroneRef, since the lines below read its fields.
			_droneRef = unitRef as DroneRef;
			base.InitByRef(_droneRef, elite);
			// Health comes from the row before InitMetadata's factor, and Reset makes it take effect.
			destructible.totalHP = elite ? _droneRef.health_elite : _droneRef.health;
			destructible.Reset();

			if (Weapon != null)
			{
				Weapon.Init(_droneRef);
				Weapon.owner = this;
			}
			_soundModel = new DroneSoundModel(_droneRef);
		}

		public override void InitMetadata(UnitMetaData meta)
		{
			base.InitMetadata(meta);
			// With no metadata kept by the base call, health stays the row's value. For example,
			// health 200 with HealthFactor 1.5 becomes 300.
			if (_meta == null)
			{
				return;
			}
			destructible.totalHP *= meta.HealthFactor;
			destructible.Reset();
		}

		public override bool IsCountedForFrontlinePopulation
		{
			get { return WasAlerted && destructible.enabled; }
		}

		public override bool IsHuman
		{
			get { return false; }
		}

		protected override void Awake()
		{
			base.Awake();
			// No state machine exists until Activate.
			_stateMachine = null;
			_model = GetComponentInChildren<IDroneModel>();
			_placingBehaviour.Init(this);
		}

		override protected void OnDestroy()
		{
			// Deactivates only if still active, so a drone already returned to the pool isn't
			// deactivated twice.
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
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
			WasAlerted = false;
			// Stays invulnerable until WakeUp alerts it.
			destructible.enabled = false;
			// Needs InitByRef first, which makes _droneRef and _soundModel.
			_soundModel.Position = transform.position;
			// Any type other than rocket or kamikaze gets the minigun machine.
			switch (_droneRef.drone_type)
			{
				case DroneType.drone_rocket:
					_stateMachine = new DroneStateMachine_RocketType(this);
					break;
				case DroneType.drone_kamikaze:
					_stateMachine = new DroneStateMachine_KamikazeType(this);
					break;
				default:
					_stateMachine = new DroneStateMachine_MinigunType(this);
					break;
			}
			_stateMachine.Start();
			// Restores full health, which matters for a drone reused from the pool.
			destructible.Heal(destructible.maxHP);
		}

		public override void Deactivate()
		{
			if (_stateMachine != null)
			{
				_stateMachine.Stop();
				_stateMachine = null;
			}

			// Drops every subscription, including the final-sequence one from Activate.
			GameMessenger.UnsubscribeFromAll(this);
			_placingBehaviour.OnUnitDeactivate();
			base.Deactivate();
		}

		override public void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			// A drone that is already deactivated skips the kill event and the pool return, but
			// still goes through base destruction and the statistics.
			if (_stateMachine != null)
			{
				_stateMachine.TriggerEvent(DroneEvents.Killed.Instance);
				// Deactivated and hidden as the pool expects, which stops its states' coroutines and
				// frees its node.
				Zenmetor.ContractKiller3.Level.Instance.UnitsPool.ReturnUnit(this);
			}
			base.Destruct(weapon, damage, hitable);

			destructible.enabled = false;
			// The death is counted by the enemy class of the unit's config template.
			GameplayController.CurrentMissionStats.OnDied(GetConfigTemplateRef().enemyClass);
		}

		protected override void Update()
		{
			base.Update();
			if (_soundModel != null)
			{
				_soundModel.Position = transform.position;
				_soundModel.Update();
			}
		}

		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			// Ignored while the objective has no result or the drone is inactive.
			if (GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.None && _stateMachine != null)
			{
				_stateMachine.TriggerEvent(DroneEvents.FinalSequenceState.Instance);
				// Only idles from then on: its active state's loops end.
				StopAllCoroutines();
			}
		}

		public void WakeUp()
		{
			// Repeated wake-ups, or a wake-up before Activate, do nothing. Vulnerability and the
			// flag are set before the event, so the alerted state already sees them.
			if (!WasAlerted && _stateMachine != null)
			{
				destructible.enabled = true;
				WasAlerted = true;
				_stateMachine.TriggerEvent(DroneEvents.Alerted.Instance);
				GameMessenger.Get<MessageUnitAlertStateActivated>().Send(this);
			}
		}

		/// <summary>
		/// Coroutines run on this drone's MonoBehaviour, so StopAllCoroutines and the pool's
		/// deactivation end them.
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
