/*
 * Tracks enemy AI units that carry a gameplay ability and runs each ability's timed effects:
 * angering, healing or shielding room-mates, stopping the protagonist's support drone, staying
 * invulnerable while friends are near, or boosting rocket damage at spawn. Start caches three
 * message channels and subscribes to spawn, birth, death, shot, explosion and shout messages. Stop
 * unsubscribes and drops the cached effects and the ability table. Spawned units are registered in
 * _enemiesWithAbilities; the AI asks CanApplyActiveAbility whether cooldown and room conditions
 * allow use, then calls ApplyAbility. Each ability's tuning is read from indexed slots of
 * AbilityRef.values, and hits on any born unit go through OnReceiveHit to replay a shader-driven
 * shield pulse.
 */
using System.Collections.Generic;
using System.Collections;
using Zenmetor.ContractKiller3.Model;

using Zenmetor.ContractKiller3.AOps;
using Zenmetor.AOps;

using Zenmetor.ContractKiller3.StateMachine;

using Zenmetor.ContractKiller3.HUD;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Holds no per-unit data beyond the ability table and effect caches, so one instance serves
	/// every enemy in play; effect objects are shared, not per unit.
	/// </summary>
	public class GameplayAbilityController: Message.ISubscriber, MessageAllertingShout.ISubscriber,
	MessageExplosionOccured.ISubscriber, MessageShotOccured.ISubscriber, MessageUnitBorn.ISubscriber, MessageUnitDied.ISubscriber, UnitSpawnedMessage.ISubscriber
	{
		/// <summary>
		/// Pairs an ability definition with its last use time; the constructor stores the
		/// registration time, so the first use also waits one full period after the unit is added.
		/// </summary>
		public class GameplayAbility
		{
			public AbilityRef aRef { get; private set; }
			/// <summary>
			/// Set to Time.time by each Apply method and compared with values[0] in the matching
			/// Can check.
			/// </summary>
			public float lastUsingTime = 0;
			public AbilityType type { get { return aRef.type; } }

			public GameplayAbility(AbilityRef abRef, float now)
			{
				aRef = abRef;
				lastUsingTime = now;
			}
		};

		#region Angrier

		/// <summary>
		/// Only forgets the cached effect object; it does not deactivate or destroy it.
		/// </summary>
		private void ClearAngryEffects()
		{ _angryFriendsCachedEffect = null; }

		/// <summary>
		/// Cooldown first: with period 10 and last use at 5, a check at 12 gives 7 &lt; 10 and
		/// fails. After that, any other BaseAIUnit in the room counts, whatever its health.
		/// </summary>
		private bool CanHaveAngryFriends(BaseAIUnit unit, GameplayAbility ability)
		{
			if (UnityEngine.Time.time - ability.lastUsingTime < GetAngryFriendsPeriod(ability.aRef))
				return false;

			var units = unit.roomBehaviour.CurrentRoom.UnitController.Units;
			var hurtFriendsCount = 0;
			for (int i = 0; i < units.Count; ++i)
			{
				var friend = units[i];
				if (friend == unit) continue;
				if (!(friend is BaseAIUnit)) continue;
				++hurtFriendsCount;
			}
			return hurtFriendsCount > 0;
		}

		/// <summary>
		/// Marks the angrier at once, waits the start delay, then boosts room-mates for the
		/// duration and undoes the boost when the wait ends.
		/// </summary>
		private void ApplyAngryAbility(BaseAIUnit unit, GameplayAbility ability)
		{
			ability.lastUsingTime = UnityEngine.Time.time;
			var angryTime = GetAngryFriendsDuration(ability.aRef);
			var startDelayTime = GetAngryFriendsStartDelay(ability.aRef);

			// setup arature effect
			if (!string.IsNullOrEmpty(ability.aRef.prefab))
			{
				// The aura is parented to the head hitable when there is one, else to the
				// destructible, and re-centred on each use; one instance is shared by every
				// angrier.
				var node = (unit.destructible as AIDestructible).HeadHitable;
				if (node == null) node = unit.destructible;
				if (_angryFriendsCachedEffect == null) _angryFriendsCachedEffect = Utils.LoadAndInstantiate(ability.aRef.prefab);
				_angryFriendsCachedEffect.transform.parent = node.transform;
				_angryFriendsCachedEffect.transform.localPosition = UnityEngine.Vector3.zero;
				_angryFriendsCachedEffect.transform.up = node.transform.up;
				_angryFriendsCachedEffect.SetActive(true);
			}

			// The alert and attention marker are sent before the delay, so the ability is visible
			// while it winds up.
			_messageAlert.Send(unit);
			_messageAttention.Send(unit, AttentionType.Angrier, true);

			var waitOpBySec = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(startDelayTime, GameplayController.PlayerController.Protagonist.gameObject);
			waitOpBySec.finished += delegate ()
			{
				// A wait that ended with an exception, or an angrier that died during the delay,
				// skips the boost and only clears the marker.
				if (waitOpBySec.exception == null && unit.destructible.hp > 0)
				{
					SetupAngryEffect(unit, ability.aRef, true);
					// The boost lasts angryTime or ends early once the angrier's hp drops to zero;
					// in both cases the multiplier is reversed and the marker cleared.
					var op = new WaitForSecondsWithConditionOperation(angryTime, GameplayController.PlayerController.Protagonist.gameObject, () => { return unit.destructible.hp <= 0; });
					op.finished += () =>
					{
						SetupAngryEffect(unit, ability.aRef, false);
						ClearAngrierEffect(unit);
					};
				}
				else
				{
					ClearAngrierEffect(unit);
				}
			};
		}

		private void ClearAngrierEffect(BaseAIUnit unit)
		{
			_messageAttention.Send(unit, AttentionType.Angrier, false);
			if (_angryFriendsCachedEffect != null) _angryFriendsCachedEffect.SetActive(false);
		}

		/// <summary>
		/// Enabling multiplies every other AI unit's weapon damage by values[2] and records exactly
		/// which units were boosted; disabling divides back only the units in the oldest record for
		/// the same key. With multiplier 1.5, enable scales by 1.5 and disable by 1/1.5, so net
		/// damage returns to its start even if units left or entered the room meanwhile.
		/// </summary>
		private void SetupAngryEffect(BaseAIUnit bUnit, AbilityRef abilityRef, bool enabled)
		{
			List<Unit> units = null;
			// Records are keyed by the angrier, or by the controller itself when no unit is given.
			var key = (object)bUnit ?? this;
			List<Unit> boosted = null;
			// Any exception while finding the room or the pending record abandons the call without
			// changes.
			try
			{
                if (!enabled)
                {
                    // Only the units boosted by the matching enable call are restored.
                    List<List<Unit>> pending;
                    // No pending enable for this key means nothing to restore.
                    if (!_angryBoostedUnits.TryGetValue(key, out pending)) return;
                    // Records form a queue, so overlapping activations by one angrier are undone
                    // in the order they started.
                    units = pending[0];
                    pending.RemoveAt(0);
                    if (pending.Count == 0) _angryBoostedUnits.Remove(key);
                }
                else if (bUnit == null)
                {
                    units = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units;
                }
                else
                {
                    units = bUnit.roomBehaviour.CurrentRoom.UnitController.Units;
                }
			}
			catch
			{
				return;
			}

			if (enabled)
			{
				// The record is registered before the loop and filled as units are boosted.
				boosted = new List<Unit>();
				List<List<Unit>> pending;
				if (!_angryBoostedUnits.TryGetValue(key, out pending))
					_angryBoostedUnits[key] = pending = new List<List<Unit>>();
				pending.Add(boosted);
			}

			foreach (var unit in units)
			{
				if (unit == bUnit)
					continue;

				var fUnit = unit as BaseAIUnit;
				if (fUnit == null)
					continue;
				float mult = 1;
				if(enabled)
				{
					_messageAlert.Send(fUnit);
					_messageAttention.Send(fUnit, AttentionType.Angry, true);
					mult = GetAngryFriendsDamageMultiplier(abilityRef);
					boosted.Add(fUnit);
				}
				else
				{
					_messageAttention.Send(fUnit, AttentionType.Angry, false);
					// The reciprocal undoes the earlier multiplication, as long as values[2] is
					// the same as when the boost was applied.
					mult = 1 / GetAngryFriendsDamageMultiplier(abilityRef);
				}

				fUnit.ModifyWeaponsDamage(mult);
			}
		}

		/// <summary>
		/// Angry layout: [0] cooldown period, [1] boost duration, [2] damage multiplier, [3]
		/// optional start delay.
		/// </summary>
		private float GetAngryFriendsPeriod(AbilityRef abilityRef)
		{ return abilityRef.values[0]; }

		private float GetAngryFriendsDuration(AbilityRef abilityRef)
		{ return abilityRef.values[1]; }

		private float GetAngryFriendsDamageMultiplier(AbilityRef abilityRef)
		{ return abilityRef.values[2]; }

		/// <summary>
		/// Defaults to no delay when only three values are configured.
		/// </summary>
		private float GetAngryFriendsStartDelay(AbilityRef abilityRef)
		{
			return abilityRef.values.Count <= 3 ? 0 : abilityRef.values[3];
		}
		#endregion

		#region DisableDrone

		/// <summary>
		/// Only forgets both cached particle systems; it does not deactivate or destroy them.
		/// </summary>
		private void ClearDisableDroneEffects()
		{ _droneDisabledCachedEffect = null; _droneDisableShotCachedEffect = null; }

		/// <summary>
		/// Requires a sniper rifle, an existing support drone that reports it can be stopped, and
		/// strictly more than the period since last use; at exactly the period this check fails,
		/// whereas the other abilities' cooldown checks pass.
		/// </summary>
		private bool CanDisableSupportDrone(BaseAIUnit unit, GameplayAbility ability)
		{
			return unit.weapon is AISniperRifleWeapon
				&& GameplayController.PlayerController.ProtagonistSupportDrone != null
				&& GameplayController.PlayerController.ProtagonistSupportDrone.CanBeStopped()
				&& UnityEngine.Time.time - ability.lastUsingTime > GetDisableDronePeriod(ability.aRef);
		}

		/// <summary>
		/// Plays a shot effect from the shooter toward the target, stops the drone, and resumes it
		/// after values[1] seconds.
		/// </summary>
		private void DisableDroneAbility(GameplayAbility ability, UnityEngine.Vector3 from, UnityEngine.Vector3 to)
		{
			ability.lastUsingTime = UnityEngine.Time.time;
			var duration = GetDisableDroneDuration(ability.aRef);
			var drone = GameplayController.PlayerController.ProtagonistSupportDrone;

			// setup feedback for smg shot
			if (!string.IsNullOrEmpty(ability.aRef.prefab))
			{
				// The shot effect is created once and reused; Stop then Play restarts it from the
				// beginning for each shot.
				if (_droneDisableShotCachedEffect == null)
				{
					var o = Utils.LoadAndInstantiate(ability.aRef.prefab);
					_droneDisableShotCachedEffect = o.GetComponent<UnityEngine.ParticleSystem>();
				}

				_droneDisableShotCachedEffect.transform.position = from;
				_droneDisableShotCachedEffect.transform.forward = (to - from).normalized;
				_droneDisableShotCachedEffect.Stop();
				_droneDisableShotCachedEffect.Play();
			}

			if (!string.IsNullOrEmpty(ability.aRef.affectedPrefab))
			{
				// The effect on the drone is created once and parented to the drone's "DroneRotor"
				// child only at creation; later uses only re-centre and re-orient it.
				if (_droneDisabledCachedEffect == null)
				{
					var o = Utils.LoadAndInstantiate(ability.aRef.affectedPrefab);
					_droneDisabledCachedEffect = o.GetComponent<UnityEngine.ParticleSystem>();
					_droneDisabledCachedEffect.transform.parent = Utils.FindChildTransform(drone.transform, "DroneRotor");
					_droneDisabledCachedEffect.gameObject.SetActive(false);
				}

				_droneDisabledCachedEffect.transform.localPosition = UnityEngine.Vector3.zero;
				_droneDisabledCachedEffect.transform.up = drone.transform.up;
			}

			// The effect is shown and the drone stopped on the following frame, not during this
			// call.
			DelayedCall.ExecuteOnNextFrame(() =>
			{
				if (_droneDisabledCachedEffect != null)
				{
					_droneDisabledCachedEffect.gameObject.SetActive(true);
					_droneDisabledCachedEffect.Play();
				}

				drone.Stop();
			});

			var waitOp = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(duration, GameplayController.PlayerController.Protagonist.gameObject);
			waitOp.finished += () =>
			{
				// The drone is resumed and the effect hidden only when the wait finished without
				// an exception.
				if (waitOp.exception == null)
				{
					if (_droneDisabledCachedEffect != null)
						_droneDisabledCachedEffect.gameObject.SetActive(false);
					drone.Resume();
				}
			};

			// Broadcasts the applied ability to GameplayAbilityAppliedMessage subscribers.
			GameMessenger.Get<GameplayAbilityAppliedMessage>().Send(ability);
		}

		/// <summary>
		/// Drone layout: [0] cooldown period, [1] disable duration.
		/// </summary>
		private float GetDisableDronePeriod(AbilityRef abilityRef)
		{ return abilityRef.values[0]; }

		public float GetDisableDroneDuration(AbilityRef abilityRef)
		{ return abilityRef.values[1]; }

		#endregion

		#region Healer

		/// <summary>
		/// Friends missing less than this much hp are not healed; it is also the default minimum
		/// shield pulse value.
		/// </summary>
		private const float MIN_HEAL_DELTA = 0.1f;

		private UnityEngine.GameObject _angryFriendsCachedEffect;
		/// <summary>
		/// Per-key queues of unit lists, one list per active angry boost, used to reverse exactly
		/// those boosts.
		/// </summary>
		private readonly Dictionary<object, List<List<Unit>>> _angryBoostedUnits = new Dictionary<object, List<List<Unit>>>();
		private UnityEngine.ParticleSystem _droneDisabledCachedEffect;
		private UnityEngine.ParticleSystem _droneDisableShotCachedEffect;
		/// <summary>
		/// Running heal coroutine per unit; an entry is cancelled before a new heal starts on that
		/// unit and removed when its operation finishes.
		/// </summary>
		private Dictionary<BaseAIUnit, IOperation> _unitsWithActiveHealEffect;
		private UnityEngine.GameObject _healFriendsCachedEffects;
		/// <summary>
		/// Pool of heal particle systems returned when a heal ends and reused by the next one.
		/// </summary>
		private List<UnityEngine.ParticleSystem> _healEffects;
		private UnityEngine.GameObject _shieldFriendsCachedEffects;
		/// <summary>
		/// The registered abilities, keyed by unit; created on the first non-rocket registration
		/// and set to null by Stop, so callers check for null first.
		/// </summary>
		private Dictionary<BaseAIUnit, GameplayAbility> _enemiesWithAbilities;

		/// <summary>
		/// Empties and releases the heal tables and forgets the aura; effect objects themselves are
		/// not destroyed.
		/// </summary>
		private void ClearHealEffects()
		{
			if (_unitsWithActiveHealEffect != null) _unitsWithActiveHealEffect.Clear();
			_unitsWithActiveHealEffect = null;
			if (_healEffects != null) _healEffects.Clear();
			_healEffects = null;
			_healFriendsCachedEffects = null;
		}

		/// <summary>
		/// After the cooldown, at least one other AI unit must miss 0.1 hp or more; a unit at 99.95
		/// of 100 misses 0.05 and does not count.
		/// </summary>
		private bool CanHealFriends(BaseAIUnit unit, GameplayAbility ability)
		{
			if (UnityEngine.Time.time - ability.lastUsingTime < GetHealFriendsPeriod(ability.aRef))
				return false;

			var units = unit.roomBehaviour.CurrentRoom.UnitController.Units;
			var hurtFriendsCount = 0;
			for (int i = 0; i < units.Count; ++i)
			{
				var friend = units[i];
				if (friend == unit) continue;
				if (!(friend is BaseAIUnit)) continue;
				if (friend.destructible.maxHP - friend.destructible.hp < MIN_HEAL_DELTA) continue;
				++hurtFriendsCount;
			}
			return hurtFriendsCount > 0;
		}

		/// <summary>
		/// Same phases as the angrier: mark, wait the start delay, heal room-mates, then clear.
		/// </summary>
		private void ApplyHealFriendsAbility(BaseAIUnit unit, GameplayAbility ability)
		{
			ability.lastUsingTime = UnityEngine.Time.time;
			var healingTime = GetHealFriendsDuration(ability.aRef);
			var startDelayTime = GetHealFriendsStartDelay(ability.aRef);

			// setup arature effect
			if (!string.IsNullOrEmpty(ability.aRef.prefab))
			{
				var node = (unit.destructible as AIDestructible).HeadHitable;
				if (node == null) node = unit.destructible;
				if (_healFriendsCachedEffects == null) _healFriendsCachedEffects = Utils.LoadAndInstantiate(ability.aRef.prefab);
				_healFriendsCachedEffects.transform.parent = node.transform;
				_healFriendsCachedEffects.transform.localPosition = UnityEngine.Vector3.zero;
				_healFriendsCachedEffects.transform.up = node.transform.up;
				_healFriendsCachedEffects.SetActive(true);
			}

			_messageAlert.Send(unit);
			_messageAttention.Send(unit, AttentionType.Healer, true);

			var waitOpBySec = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(startDelayTime, GameplayController.PlayerController.Protagonist.gameObject);
			waitOpBySec.finished += delegate ()
			{
				if (waitOpBySec.exception == null && unit.destructible.hp > 0)
				{
					StartHealEffect(unit, ability.aRef);

					// Healing ends early when the healer dies or when no heal coroutine is left
					// running, so a finished heal releases the healer's marker before the full
					// duration.
					var op = new WaitForSecondsWithConditionOperation(healingTime, GameplayController.PlayerController.Protagonist.gameObject, () => { return unit.destructible.hp <= 0 || _unitsWithActiveHealEffect == null || _unitsWithActiveHealEffect.Count == 0; });
					op.finished += () =>
					{
						ClearHealerEffect(unit);
					};
				}
				else
				{
					ClearHealerEffect(unit);
				}
			};
		}

		/// <summary>
		/// Cancels every heal coroutine in the shared table, including ones started by another
		/// healer, then removes the marker and hides the aura.
		/// </summary>
		private void ClearHealerEffect(BaseAIUnit unit)
		{
			InterruptHealEffects();
			_messageAttention.Send(unit, AttentionType.Healer, false);
			if (_healFriendsCachedEffects != null) _healFriendsCachedEffects.SetActive(false);
		}

		/// <summary>
		/// Each other AI unit is healed by the hp it is missing at this moment, if that exceeds
		/// 0.1.
		/// </summary>
		private void StartHealEffect(BaseAIUnit bUnit, AbilityRef abilityRef)
		{
			if (bUnit == null) return;
			var units = bUnit.roomBehaviour.CurrentRoom.UnitController.Units;
			foreach (var unit in units)
			{
				if (unit == bUnit) continue;
				var hUnit = unit as BaseAIUnit;
				if (hUnit == null) continue;
				var healValue = hUnit.destructible.maxHP - hUnit.destructible.hp;
				if (healValue > MIN_HEAL_DELTA)
					ApplyHealEffect(hUnit, abilityRef, healValue);
			}
		}

		/// <summary>
		/// Cancels any heal already running on the unit, takes a particle system from the pool or
		/// instantiates affectedPrefab, and starts a new heal coroutine over the ability's
		/// duration.
		/// </summary>
		private void ApplyHealEffect(BaseAIUnit unit, AbilityRef abilityRef, float healValue)
		{
			if (_unitsWithActiveHealEffect == null) _unitsWithActiveHealEffect = new Dictionary<BaseAIUnit, IOperation>();

			IOperation op;
			if (_unitsWithActiveHealEffect.TryGetValue(unit, out op))
				op.Cancel();

			if (_healEffects == null) _healEffects = new List<UnityEngine.ParticleSystem>();

			UnityEngine.ParticleSystem healEffect = null;

			// The pool is used first; with an empty pool and no affectedPrefab the heal runs
			// without a visual.
			if (_healEffects.Count > 0)
			{
				healEffect = _healEffects[0];
				_healEffects.RemoveAt(0);
			}
			else if (!string.IsNullOrEmpty(abilityRef.affectedPrefab))
			{
				var o = Utils.LoadAndInstantiate(abilityRef.affectedPrefab);
				healEffect = o.GetComponent<UnityEngine.ParticleSystem>();
			}

			if (healEffect != null)
			{
                healEffect.gameObject.SetActive(true);
				healEffect.transform.parent = unit.transform;
				healEffect.transform.localPosition = UnityEngine.Vector3.zero;
				healEffect.Play();
			}

			op = UnityOperations.FromRoutine(HealUnit(unit, GetHealFriendsDuration(abilityRef), healValue), Env.coroutineStarter);
			// On any end of the coroutine, the entry is removed and the effect stopped, hidden,
			// detached and returned to the pool.
			Transformation.Finally(op, (_) =>
			 {
				 if (_unitsWithActiveHealEffect != null) _unitsWithActiveHealEffect.Remove(unit);
				 if (healEffect != null)
				 {
					 healEffect.Stop();
					 healEffect.gameObject.SetActive(false);
					 healEffect.transform.parent = null;
					 _healEffects.Add(healEffect);
				 }
			 });

			_unitsWithActiveHealEffect.Add(unit, op);
		}

		/// <summary>
		/// Heals in half-second ticks of healValue * 0.5 / duration: 40 hp over 4 s gives 5 hp per
		/// tick, 8 ticks. The last tick is clamped to what is left, and healing stops if the unit
		/// dies.
		/// </summary>
		private IEnumerator HealUnit(BaseAIUnit unit, float healDuration, float healValue)
		{
			var healDelta = healValue * 0.5f / healDuration;

			// HEAL MODE
			while (healValue > 0)
			{
				if (unit.destructible.hp <= 0) yield break;
				unit.destructible.Heal(UnityEngine.Mathf.Min(healValue, healDelta));
				GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);

				healValue -= healDelta;
				yield return new UnityEngine.WaitForSeconds(0.5f); // half second heal tick
			}

			yield break;
		}

		/// <summary>
		/// The operations are copied to a list first, because cancelled operations remove their own
		/// entries through their Finally handlers.
		/// </summary>
		private void InterruptHealEffects()
		{
			if (_unitsWithActiveHealEffect == null) return;
			var listOfOps = _unitsWithActiveHealEffect.Values.ToList();
			foreach (var op in listOfOps)
				op.Cancel();
			listOfOps.Clear();
			listOfOps = null;
		}

		/// <summary>
		/// Heal layout: [0] cooldown period, [1] heal duration, [2] optional start delay.
		/// </summary>
		private float GetHealFriendsPeriod(AbilityRef abilityRef)
		{ return abilityRef.values[0]; }

		private float GetHealFriendsDuration(AbilityRef abilityRef)
		{ return abilityRef.values[1]; }

		/// <summary>
		/// Defaults to no delay when only two values are configured.
		/// </summary>
		private float GetHealFriendsStartDelay(AbilityRef abilityRef)
		{
			return abilityRef.values.Count <= 2 ? 0 : abilityRef.values[2];
		}

		#endregion

		#region Shielder

		/// <summary>
		/// Only forgets the cached aura; it does not deactivate or destroy it.
		/// </summary>
		private void ClearShielderEffects()
		{ _shieldFriendsCachedEffects = null; }

		/// <summary>
		/// After the cooldown, at least one other AI unit must not be invulnerable yet.
		/// </summary>
		private bool CanCreateShieldForFriends(BaseAIUnit unit, GameplayAbility ability)
		{
			if (UnityEngine.Time.time - ability.lastUsingTime < GetShieldForFriendsPeriod(ability.aRef))
				return false;

			var units = unit.roomBehaviour.CurrentRoom.UnitController.Units;
			var friendsCount = 0;
			for (int i = 0; i < units.Count; ++i)
			{
				var friend = units[i];
				if (friend == unit) continue;
				if (friend.destructible != null && friend.destructible.IsInvulnerable()) continue;
				if (!(friend is BaseAIUnit)) continue;
				++friendsCount;
			}
			return friendsCount > 0;
		}

		/// <summary>
		/// Same phases as the angrier, but room-mates are made invulnerable instead of boosted.
		/// </summary>
		private void ApplyShieldAbility(BaseAIUnit unit, GameplayAbility ability)
		{
			ability.lastUsingTime = UnityEngine.Time.time;
			var shieldTime = GetShieldForFriendsDuration(ability.aRef);
			var startDelayTime = GetShieldForFriendsStartDelay(ability.aRef);

			// setup arature effect
			if (!string.IsNullOrEmpty(ability.aRef.prefab))
			{
				var node = (unit.destructible as AIDestructible).HeadHitable;
				if (node == null) node = unit.destructible;
				if (_shieldFriendsCachedEffects == null) _shieldFriendsCachedEffects = Utils.LoadAndInstantiate(ability.aRef.prefab);
				_shieldFriendsCachedEffects.transform.parent = node.transform;
				_shieldFriendsCachedEffects.transform.localPosition = UnityEngine.Vector3.zero;
				_shieldFriendsCachedEffects.transform.up = node.transform.up;
				_shieldFriendsCachedEffects.SetActive(true);
			}

			_messageAlert.Send(unit);
			_messageAttention.Send(unit, AttentionType.Shielder, true);

			var waitOpBySec = new Zenmetor.ContractKiller3.AOps.WaitForSecondsOperation(startDelayTime, GameplayController.PlayerController.Protagonist.gameObject);
			waitOpBySec.finished += delegate ()
			{
				if (waitOpBySec.exception == null && unit.destructible.hp > 0)
				{
					SetupShieldEffect(unit, ability.aRef, true);
					var op = new WaitForSecondsWithConditionOperation(shieldTime, GameplayController.PlayerController.Protagonist.gameObject, () => { return unit.destructible.hp <= 0; });
					op.finished += () =>
					{
						SetupShieldEffect(unit, ability.aRef, false);
						ClearShielderEffect(unit);
					};
				}
				else
				{
					ClearShielderEffect(unit);
				}
			};
		}

		private void ClearShielderEffect(BaseAIUnit unit)
		{
			_messageAttention.Send(unit, AttentionType.Shielder, false);
			if (_shieldFriendsCachedEffects != null) _shieldFriendsCachedEffects.SetActive(false);
		}

		/// <summary>
		/// Toggles invulnerability, the shield marker, an aiming message and the shader pulse on
		/// each other AI unit in the room. Unlike the angry boost, disabling uses the room's
		/// current members, not the ones shielded earlier.
		/// </summary>
		private void SetupShieldEffect(BaseAIUnit bUnit, AbilityRef abilityRef, bool enabled)
		{
			List<Unit> units = null;
			try
			{
                // With no shielder given, the protagonist's room is used.
                if (bUnit == null)
                {
                    units = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.UnitController.Units;
                }
                else
                {
                    units = bUnit.roomBehaviour.CurrentRoom.UnitController.Units;
                }
			}
			catch
			{
				return;
			}

			foreach (var unit in units)
			{
				if (unit == bUnit)
					continue;

				var fUnit = unit as BaseAIUnit;
				if (fUnit == null)
					continue;

				if (fUnit.destructible != null && fUnit.destructible.IsInvulnerable())
				{
					// Units already invulnerable through their own ImmortalWithFriends ability are
					// skipped, so the shield neither grants nor removes their immortality.
					var record = _enemiesWithAbilities.FirstOrDefault(p => p.Key.destructible == fUnit.destructible);
					if (record.Key != null)
					{
						var ability = record.Value;
						if (ability.type == AbilityType.ImmortalWithFriends) continue;
					}
				}

				// adding effect shield
				fUnit.destructible.SetupInvulnerability(enabled, fUnit);

				_messageAttention.Send(fUnit, AttentionType.Shield, enabled);
				_messageAiming.Send(fUnit);

				// The pulse uses the shielder's own length and minimum values; disabling sets the
				// shader value back to zero.
				if (enabled)
					ApplyImmortalityWithShieldAbility(fUnit.destructible, abilityRef);
				else
					ResetImmortalityEffect(fUnit.destructible);
			}
		}

		/// <summary>
		/// Called for hits on invulnerable units: uses the first FriendsShielder the table
		/// enumerates. With no shielder the effect is reset; a hit on the shielder itself plays
		/// nothing.
		/// </summary>
		private void ApplyImmortalityWithShieldAbility(Zenmetor.Destructible.Destructible destructible)
		{
			if ( _enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0 )
			{
				ResetImmortalityEffect( destructible );
				return;
			}
			var record = _enemiesWithAbilities.FirstOrDefault( p => p.Value.type == AbilityType.FriendsShielder );

			// no shielder
			if ( record.Key == null )
			{
				ResetImmortalityEffect( destructible );
				return;
			}

			var shieldUnit = record.Key;
			var ability = record.Value;

			// the shielder self has no immortality mode
			if ( shieldUnit.destructible == destructible ) return;

			ApplyImmortalityWithShieldAbility( destructible, ability.aRef );
		}

		/// <summary>
		/// Plays the shield pulse using the shielder's values[3] and values[4].
		/// </summary>
		private void ApplyImmortalityWithShieldAbility(Zenmetor.Destructible.Destructible destructible, AbilityRef abilityRef)
		{
			var effLength = GetShieldForFriendsEffectLength(abilityRef);
			var effMinValue = GetShieldForFriendsEffectMinValue(abilityRef);

			ApplyImmortalityEffect(destructible, effLength, effMinValue);
		}

		/// <summary>
		/// Shield layout: [0] cooldown period, [1] shield duration, [2] start delay, [3] pulse
		/// length, [4] pulse minimum.
		/// </summary>
		private float GetShieldForFriendsPeriod(AbilityRef abilityRef)
		{ return abilityRef.values[0]; }

		private float GetShieldForFriendsDuration(AbilityRef abilityRef)
		{ return abilityRef.values[1]; }

		private float GetShieldForFriendsStartDelay(AbilityRef abilityRef)
		{
			// Defaults to a 3 second delay when only two values are configured.
			return abilityRef.values.Count <= 2 ? 3 : abilityRef.values[2];
		}

		private float GetShieldForFriendsEffectLength(AbilityRef abilityRef)
		{
			// Defaults to a 0.5 second pulse when values[3] is missing.
			return abilityRef.values.Count <= 3 ? 0.5f : abilityRef.values[3];
		}

		private float GetShieldForFriendsEffectMinValue(AbilityRef abilityRef)
		{
			// Defaults to MIN_HEAL_DELTA when values[4] is missing.
			return abilityRef.values.Count <= 4 ? MIN_HEAL_DELTA : abilityRef.values[4];
		}

		#endregion

		#region ImmortalWithFriends

		/// <summary>
		/// True when at least one other unit in the room counts as a friend. A sentry gun counts
		/// only if it was alerted and stands on a frontline at or beyond the player's target node;
		/// an AI unit only if its node's frontline is not below the player's. With the player at
		/// frontline 2, an AI unit on 1 is skipped and one on 3 counts. Other kinds of unit count
		/// with no frontline check.
		/// </summary>
		private bool IsImmortalityActive(BaseAIUnit unit)
		{
			if (unit.roomBehaviour == null || unit.roomBehaviour.CurrentRoom == null ||
				unit.roomBehaviour.CurrentRoom.UnitController == null ||
				unit.roomBehaviour.CurrentRoom.UnitController.Units == null) return false;
			var units = unit.roomBehaviour.CurrentRoom.UnitController.Units;
			int friendlyUnits = 0;
			var playerFrontline = GameplayController.PlayerController.Protagonist.travelingBehaviour.TargetNode.Frontline;
			for (int i = 0; i < units.Count; ++i)
			{
				var friend = units[i];
				if (friend == unit) continue;
				if (friend is Zenmetor.ContractKiller3.SentryGun.SentryGun && ((friend as Zenmetor.ContractKiller3.SentryGun.SentryGun).placingBehaviour.CurrentNode.Frontline < playerFrontline ||
					!(friend as Zenmetor.ContractKiller3.SentryGun.SentryGun).WasAlerted)) continue;
				if (friend is BaseAIUnit && (friend as BaseAIUnit).placingBehaviour.CurrentNode.Frontline < playerFrontline) continue;
				++friendlyUnits;
			}
			return friendlyUnits > 0;
		}

		/// <summary>
		/// For each ImmortalWithFriends unit, sets invulnerability from the current friend check.
		/// While alive and protected it sends aiming and shield attention. The pulse plays only
		/// when a vulnerable unit becomes protected, and losing protection resets the shader and
		/// removes the marker.
		/// </summary>
		private void UpdateUnitImmortality()
		{
			foreach (var kvp in _enemiesWithAbilities)
			{
				if (kvp.Value.type != AbilityType.ImmortalWithFriends) continue;

				var unit = kvp.Key;
				var ability = kvp.Value;
				var wasInvulnerable = unit.destructible.IsInvulnerable();

				// adding effect shield
				unit.destructible.SetupInvulnerability(IsImmortalityActive(unit), unit);
				if (unit.destructible.hp > 0)
				{
					if (IsImmortalityActive(unit))
					{
						_messageAiming.Send(unit);
						_messageAttention.Send(unit, AttentionType.Shield, true);
					}
				}

				if (!wasInvulnerable)
				{
					if (IsImmortalityActive(unit))
						ApplyImmortalityWithFriendsAbility(unit, ability.aRef);
				}

				if (!IsImmortalityActive(unit))
				{
					ResetImmortalityEffect(unit.destructible);
					_messageAttention.Send(unit, AttentionType.Shield, false);
				}
			}
		}

		/// <summary>
		/// Called for hits on ImmortalWithFriends units: finds the hit destructible's own record
		/// and plays its pulse; without a matching record of that type the effect is reset.
		/// </summary>
		private void ApplyImmortalityWithFriendsAbility(Zenmetor.Destructible.Destructible destructible)
		{
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0)
			{
				ResetImmortalityEffect(destructible);
				return;
			}
			var record = _enemiesWithAbilities.FirstOrDefault(p => p.Key.destructible == destructible);

			// no record
			if (record.Key == null)
			{
				ResetImmortalityEffect(destructible);
				return;
			}

			var unit = record.Key;
			var ability = record.Value;

			if (ability.type != AbilityType.ImmortalWithFriends)
			{
				ResetImmortalityEffect(destructible);
				return;
			}

			ApplyImmortalityWithFriendsAbility(unit, ability.aRef);
		}


		/// <summary>
		/// Plays the pulse with the unit's values[0] and values[1].
		/// </summary>
		private void ApplyImmortalityWithFriendsAbility(BaseAIUnit unit, AbilityRef abilityRef)
		{
			var effLength = GetImmortalityWithFriendsEffectLength(abilityRef);
			var effMinValue = GetImmortalityWithFriendsEffectMinValue(abilityRef);

			ApplyImmortalityEffect(unit.destructible, effLength, effMinValue);
		}

		private float GetImmortalityWithFriendsEffectLength(AbilityRef abilityRef)
		{
			// Defaults to a 0.5 second pulse with no values configured.
			return abilityRef.values.Count <= 0 ? 0.5f : abilityRef.values[0];
		}

		private float GetImmortalityWithFriendsEffectMinValue(AbilityRef abilityRef)
		{
			// Defaults to a 0.2 minimum when values[1] is missing.
			return abilityRef.values.Count <= 1 ? 0.2f : abilityRef.values[1];
		}

		#endregion

		#region [MessageAllertingShout.ISubscriber implementation]
		/// <summary>
		/// Explosions, shots and alerting shouts all go to the same handler.
		/// </summary>
		public void OnExplosionOccured()
		{ UpdateImmortalityOnLoudSound(); }

		public void OnShotOccured(Weapon weapon)
		{ UpdateImmortalityOnLoudSound(); }

		public void OnAlertingShout()
		{ UpdateImmortalityOnLoudSound(); }

		/// <summary>
		/// Sends an aiming message for the first ImmortalWithFriends unit the table enumerates;
		/// other such units get none.
		/// </summary>
		private void UpdateImmortalityOnLoudSound()
		{
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0) return;
			var record = _enemiesWithAbilities.FirstOrDefault(p => p.Value.type == AbilityType.ImmortalWithFriends);

			// no record
			if (record.Key == null) return;

			var unit = record.Key;
			_messageAiming.Send(unit);
		}
		#endregion

		#region MassiveRocketeer

		/// <summary>
		/// The damage multiplier is applied only when values has an entry, while weapon effects are
		/// replaced with prefab in either case.
		/// </summary>
		private void ApplyMassiveRocketEffect(BaseAIUnit unit, AbilityRef abilityRef)
		{
			if (abilityRef.values != null && abilityRef.values.Count > 0)
				unit.ModifyWeaponsDamage(GetMasssiveRocketDamageMultiplier(abilityRef));

			unit.ModifyWeaponsEffects(abilityRef.prefab);
		}

		private float GetMasssiveRocketDamageMultiplier(AbilityRef abilityRef)
		{ return abilityRef.values[0]; }
		#endregion

		#region Messages

		/// <summary>
		/// Fetched in Start; any send before Start would find these null.
		/// </summary>
		MessageUnitAttention _messageAttention;
		MessageAimingToDestructable _messageAiming;
		MessageEnemyShootToPlayer _messageAlert;

		#endregion

		/// <summary>
		/// The channels are cached before subscribing, so handlers that send messages find them
		/// set.
		/// </summary>
		public void Start()
		{
			_messageAttention = GameMessenger.Get<MessageUnitAttention>();
			_messageAiming = GameMessenger.Get<MessageAimingToDestructable>();
			_messageAlert = GameMessenger.Get<MessageEnemyShootToPlayer>();

			GameMessenger.Get<UnitSpawnedMessage>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
			GameMessenger.Get<MessageExplosionOccured>().Subscribe(this);
			GameMessenger.Get<MessageShotOccured>().Subscribe(this);
			GameMessenger.Get<MessageAllertingShout>().Subscribe(this);
		}

		/// <summary>
		/// Unsubscribes first, so no handler runs while the tables are being cleared.
		/// </summary>
		public void Stop()
		{
			GameMessenger.UnsubscribeFromAll(this);
			ClearHealEffects();
			ClearDisableDroneEffects();
			ClearAngryEffects();
			ClearShielderEffects();
			if (_enemiesWithAbilities != null) _enemiesWithAbilities.Clear();
			_enemiesWithAbilities = null;
			if (_unitsWithActiveImmortalityEffect != null) _unitsWithActiveImmortalityEffect.Clear();
			_unitsWithActiveImmortalityEffect = null;
		}

		/// <summary>
		/// Does nothing unless the unit is registered with an ability of type aType. from and to
		/// are used only by the drone disabler to aim the shot effect; ImmortalWithFriends and
		/// MassiveRocketeer have no case here.
		/// </summary>
		public void ApplyAbility(AbilityType aType, BaseAIUnit unit, UnityEngine.Vector3 from, UnityEngine.Vector3 to)
		{
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0) return;
			GameplayAbility ability;
			if (!_enemiesWithAbilities.TryGetValue(unit, out ability)) return;
			if (ability.type != aType) return;

			switch (ability.type)
			{
				case AbilityType.DroneDisabler:
					DisableDroneAbility(ability, from, to);
					break;
				case AbilityType.FriendsShielder:
					ApplyShieldAbility(unit, ability);
					break;
				case AbilityType.FriendsHealer:
					ApplyHealFriendsAbility(unit, ability);
					break;
				case AbilityType.AngryFriends:
					ApplyAngryAbility(unit, ability);
					break;
			}
		}

		/// <summary>
		/// abilityType is filled from the unit's ActiveAbilityRef even when the result is false,
		/// and stays MassiveRocketeer when the unit has none.
		/// </summary>
		public bool CanApplyActiveAbility(IAIControllable unit, out AbilityType abilityType)
		{
			abilityType = AbilityType.MassiveRocketeer;
			var bunit = unit as BaseAIUnit;
			if (bunit == null)
				return false;

			var ability = bunit.ActiveAbilityRef;
			if (ability == null)
				return false;

			abilityType = ability.type;
			return IsSubstateUnitAbilityActive(bunit);
		}

		#region MessageListener.Subscriber implementation

		/// <summary>
		/// Registers the spawned unit's active ability, if any.
		/// </summary>
		public void OnUnitSpawned(UnitSpawnedMessage.Type type, Unit unit)
		{
			var bUnit = unit as BaseAIUnit;
			if (bUnit == null) return;
			var abRef = bUnit.ActiveAbilityRef;
			if (abRef != null)
				AddAbility(abRef, bUnit);
		}

		/// <summary>
		/// The hit handler is attached to every born unit, with or without an ability; immortality
		/// is then recomputed because a new unit can count as a friend.
		/// </summary>
		public void OnUnitBorn(Unit unit, bool isWarState)
		{
			unit.destructible.receiveDamageEvent += OnReceiveHit;
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0)
				return;
			UpdateUnitImmortality();
		}

		/// <summary>
		/// The hit handler is detached first; the dead unit's ability is removed and immortality
		/// recomputed, since a lost friend can end another unit's protection.
		/// </summary>
		public void OnUnitDied(Unit unit, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.Hitable hitable)
		{
			unit.destructible.receiveDamageEvent -= OnReceiveHit;
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0)
				return;

			RemoveAbility(unit);
			UpdateUnitImmortality();
		}

		/// <summary>
		/// A hit on a protected ImmortalWithFriends unit plays its own pulse; a hit on any other
		/// invulnerable unit plays the shielder's pulse.
		/// </summary>
		private void OnReceiveHit(Zenmetor.Destructible.Destructible destructible, Zenmetor.Destructible.IWeapon weapon, Zenmetor.Destructible.DamageDescription damage, Zenmetor.Destructible.Hitable hitable)
		{
			if (IsAbilityActive(AbilityType.ImmortalWithFriends, destructible))
				ApplyImmortalityWithFriendsAbility(destructible);
			else if (destructible.IsInvulnerable())
				ApplyImmortalityWithShieldAbility(destructible);
		}
		#endregion

		/// <summary>
		/// Only MassiveRocketeer is applied at spawn instead of being registered.
		/// </summary>
		private bool IsAppliableOnStart(AbilityType type)
		{ return type == AbilityType.MassiveRocketeer; }

		/// <summary>
		/// A unit already in the table keeps its first ability and last use time; later
		/// registrations are ignored.
		/// </summary>
		private void AddAbility(AbilityRef abilityRef, BaseAIUnit unit)
		{
			if (IsAppliableOnStart(abilityRef.type))
			{
				ApplyAbility(unit, abilityRef);
				return;
			}
			if (_enemiesWithAbilities == null) _enemiesWithAbilities = new Dictionary<BaseAIUnit, GameplayAbility>();
			if (!_enemiesWithAbilities.ContainsKey(unit))
				_enemiesWithAbilities.Add(unit, new GameplayAbility(abilityRef, UnityEngine.Time.time));
		}

		/// <summary>
		/// Non-AI units and an absent table are ignored.
		/// </summary>
		public void RemoveAbility(Unit unit)
		{
			if (_enemiesWithAbilities == null) return;
			var bUnit = unit as BaseAIUnit;
			if (bUnit == null) return;
			_enemiesWithAbilities.Remove(bUnit);
		}

		private void ApplyAbility(BaseAIUnit unit, AbilityRef abilityRef)
		{
			switch (abilityRef.type)
			{
				case AbilityType.MassiveRocketeer:
					ApplyMassiveRocketEffect(unit, abilityRef);
					break;
			}
		}

		/// <summary>
		/// Dispatches to the Can check for the unit's registered ability; unregistered units and
		/// other types give false.
		/// </summary>
		private bool IsSubstateUnitAbilityActive(BaseAIUnit unit)
		{
			GameplayAbility ability;
			if (_enemiesWithAbilities == null || !_enemiesWithAbilities.TryGetValue(unit, out ability)) return false;

			switch (ability.type)
			{
				case AbilityType.DroneDisabler:
					return CanDisableSupportDrone(unit, ability);
				case AbilityType.FriendsShielder:
					return CanCreateShieldForFriends(unit, ability);
				case AbilityType.FriendsHealer:
					return CanHealFriends(unit, ability);
				case AbilityType.AngryFriends:
					return CanHaveAngryFriends(unit, ability);
			}
			return false;
		}

		/// <summary>
		/// Finds the record by destructible with a linear scan; only ImmortalWithFriends is
		/// evaluated, by its current friend check.
		/// </summary>
		private bool IsAbilityActive(AbilityType aType, Zenmetor.Destructible.Destructible destructible)
		{
			if (_enemiesWithAbilities == null || _enemiesWithAbilities.Count == 0) return false;
			var record = _enemiesWithAbilities.FirstOrDefault(p => p.Key.destructible == destructible);
			if (record.Key == null) return false;

			var unit = record.Key;
			var ability = record.Value;

			if (ability.type != aType) return false;

			switch (ability.type)
			{
				case AbilityType.ImmortalWithFriends: return IsImmortalityActive(unit);
			}
			return false;
		}

		#region effects
		/// <summary>
		/// Running shield pulse per destructible, cancelled before a new pulse starts on it.
		/// </summary>
		private Dictionary<Zenmetor.Destructible.Destructible, IOperation> _unitsWithActiveImmortalityEffect;

		/// <summary>
		/// Does nothing without an immortality curve in the play constants. Collects the materials
		/// of every skinned renderer that has a mesh, cancels any running pulse on the destructible
		/// and starts a new one, whose Finally removes the table entry.
		/// </summary>
		private void ApplyImmortalityEffect(Zenmetor.Destructible.Destructible unit, float length, float effMinValue)
		{
			if (Env.play.playConsts.robotImmortalityCurveRef == null) return;
			if (_unitsWithActiveImmortalityEffect == null)
				_unitsWithActiveImmortalityEffect = new Dictionary<Zenmetor.Destructible.Destructible, IOperation>();

			UnityEngine.SkinnedMeshRenderer[] units = unit.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();

			if (units != null && units.Length > 0)
			{
				var materials = new List<UnityEngine.Material>();
				for (int i = 0; i < units.Length; ++i)
					if (units[i].sharedMesh != null)
						materials.Add(units[i].material);

				IOperation op;
				if (_unitsWithActiveImmortalityEffect.TryGetValue(unit, out op))
					op.Cancel();

				op = UnityOperations.FromRoutine(PlayImmortalityEffect(materials, length, effMinValue), Env.coroutineStarter);
				Transformation.Finally(op, (_) =>
				{
					materials.Clear();
					materials = null;
					if (_unitsWithActiveImmortalityEffect != null)
						_unitsWithActiveImmortalityEffect.Remove(unit);
				});

				_unitsWithActiveImmortalityEffect.Add(unit, op);
			}
		}

		/// <summary>
		/// Each frame sets intensity to effMinValue plus the curve at elapsed / length: with length
		/// 0.5 and minimum 0.2, at 0.25 s it is 0.2 + curve(0.5). With length 0 the loop is
		/// skipped.
		/// </summary>
		private IEnumerator PlayImmortalityEffect(List<UnityEngine.Material> activeMaterials, float length, float effMinValue)
		{
			var startTime = UnityEngine.Time.time;
			var endTime = UnityEngine.Time.time + length;
			var curve = Env.play.playConsts.robotImmortalityCurveRef.Curve;
			while (UnityEngine.Time.time < endTime)
			{
				var shieldIntencity = effMinValue + curve.Evaluate((UnityEngine.Time.time - startTime) / length);
				SetImmortalityEffect(activeMaterials, shieldIntencity);
				yield return new UnityEngine.WaitForEndOfFrame();
			}
			// The pulse ends at the minimum value, which stays on the materials until a reset sets
			// it to zero.
			SetImmortalityEffect(activeMaterials, effMinValue);
			yield break;
		}

		/// <summary>
		/// Cancels any running pulse and sets the shader value of all meshed skinned renderers to
		/// zero.
		/// </summary>
		private void ResetImmortalityEffect(Zenmetor.Destructible.Destructible unit)
		{
			IOperation op;
			if (_unitsWithActiveImmortalityEffect != null && _unitsWithActiveImmortalityEffect.TryGetValue(unit, out op))
				op.Cancel();

			UnityEngine.SkinnedMeshRenderer[] units = unit.GetComponentsInChildren<UnityEngine.SkinnedMeshRenderer>();

			if (units != null && units.Length > 0)
			{
				var materials = new List<UnityEngine.Material>();
				for (int i = 0; i < units.Length; ++i)
					if (units[i].sharedMesh != null)
						materials.Add(units[i].material);

				SetImmortalityEffect(materials, 0);
			}
		}

		/// <summary>
		/// Writes the value to the "_Shield" float of each material.
		/// </summary>
		private void SetImmortalityEffect(List<UnityEngine.Material> activeMaterials, float effValue)
		{
			for (int i = 0; i < activeMaterials.Count; ++i)
				activeMaterials[i].SetFloat("_Shield", effValue);
		}
		#endregion

		/// <summary>
		/// Logger singleton named for this controller.
		/// </summary>
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Gameplay.AbilityController");
			}
		}
	}
}
