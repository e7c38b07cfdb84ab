/*
 * Applies a mission's gameplay effects to units as they spawn. Start turns the mission's player
 * and enemy effect lists into lookup tables by effect type. Before that, it applies and drops the
 * player effects that act once at the start, so they never reach the table. It then listens for
 * spawn messages until Stop. Each spawn uses the player table for the player and its drone and the
 * enemy table for everything else; Mult effects scale the base effect of the same kind.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SupportDrone;

namespace Zenmetor.ContractKiller3
{
	public class GameplayEffectsController : Message.ISubscriber,
		UnitSpawnedMessage.ISubscriber
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Gameplay.EffectsController");
			}
		}

		#region Lifecycle

		/// <summary>
		/// Each effect type maps to one effect. A table stays null when the mission has no list for
		/// that side.
		/// </summary>
		Dictionary<GameplayEffectType, GameplayEffect> _enemySpawnEffects;
		Dictionary<GameplayEffectType, GameplayEffect> _playerSpawnEffects;

		/// <summary>
		/// Must run after GameplayController has created its timer, since a start effect may
		/// shorten it.
		/// </summary>
		public void Start()
		{
			List<GameplayEffect> effectsList = null;
			if (PrototypeGame.Mission.playerEffects != null)
			{
				effectsList = new List<GameplayEffect>(PrototypeGame.Mission.playerEffects);
				HandleStartEffects(effectsList);
				// ToDictionary throws ArgumentException if two remaining effects share a type.
				_playerSpawnEffects = effectsList.ToDictionary(eff => eff.conf.type);
			}

			if (PrototypeGame.Mission.enemyEffects != null)
			{
				effectsList = new List<GameplayEffect>(PrototypeGame.Mission.enemyEffects);
				_enemySpawnEffects = effectsList.ToDictionary(eff => eff.conf.type);
			}

			GameMessenger.Get<UnitSpawnedMessage>().Subscribe(this);
		}

		public void Stop()
		{
			GameMessenger.Get<UnitSpawnedMessage>().Unsubscribe(this);
		}

		#endregion

		#region Actor spawned handler

		public void OnUnitSpawned(UnitSpawnedMessage.Type type, Unit unit)
		{
			// True for the player and the player's drone; those spawns read player effects, and
			// all other spawns read enemy effects.
			var started = type == UnitSpawnedMessage.Type.Player || type == UnitSpawnedMessage.Type.PlayerDrone;
			var activeList = started ? _playerSpawnEffects : _enemySpawnEffects;
			if (activeList == null || activeList.Count == 0)
				return;

			GameplayEffect effect = null;
			GameplayEffect modifier = null;

			// Bosses and the player get HP, damage and permanent health effects. A boss drawing on
			// the enemy table receives enemy bonuses.
			if (type == UnitSpawnedMessage.Type.Boss || type == UnitSpawnedMessage.Type.Player)
			{
				if (activeList.TryGetValue(GameplayEffectType.BonusTotalHP, out effect))
				{
					var multiplier = 1f;
					if (activeList.TryGetValue(GameplayEffectType.MultForBonusTotalHP, out modifier))
						multiplier = modifier.value;

					// With a bonus of 0.2 and a multiplier of 1.5, total HP is multiplied by 1 +
					// 0.3 = 1.3.
					unit.destructible.totalHP *= (1f + effect.value * multiplier);
					GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
				}

				if (activeList.TryGetValue(GameplayEffectType.BonusWeaponDamage, out effect))
				{
					var multiplier = 1f;
					if (activeList.TryGetValue(GameplayEffectType.MultForBonusWeaponDamage, out modifier))
						multiplier = modifier.value;

					unit.ModifyWeaponsDamage(1f + effect.value * multiplier);
				}

				if (activeList.TryGetValue(GameplayEffectType.PermanentHealthChange, out effect))
				{
					unit.destructible.blockedHP = effect.value;

					GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
					GameMessenger.Get<GameplayEffectAppliedMessage>().Send(effect);
				}
			}

			// Both kinds of drone are cast to SupportDrone, so these spawn types must carry such a
			// unit.
			if (type == UnitSpawnedMessage.Type.BossDrone || type == UnitSpawnedMessage.Type.PlayerDrone)
			{
				var multiplier = 1f;
				if (activeList.TryGetValue(GameplayEffectType.MultForBetterDrone, out modifier))
					multiplier = modifier.value;
				if (activeList.TryGetValue(GameplayEffectType.BetterDrone, out effect))
					foreach (var weapon in ((SupportDrone.SupportDrone)unit).weapons)
						weapon.ApplyBonusEffect(effect.value * multiplier);
			}

			if (started && type == UnitSpawnedMessage.Type.Player)
			{
				// Damage is a fraction of max HP: max HP 200 with a value of 0.25 deals 50
				// unavoidable damage.
				if (activeList.TryGetValue(GameplayEffectType.OneTimeHealthChange, out effect))
				{
					unit.destructible.ReceiveUnavoidableDamage(unit.destructible.maxHP * effect.value);

					GameMessenger.Get<MessageUnitHealthChanged>().Send(unit);
					GameMessenger.Get<GameplayEffectAppliedMessage>().Send(effect);
				}
			}

			// The drone is deactivated on the next frame and reactivated after the effect's value
			// in seconds, unless the wait reports an exception. The wait is tied to the
			// protagonist's game object.
			if (type == UnitSpawnedMessage.Type.PlayerDrone && activeList.TryGetValue(GameplayEffectType.DroneRestriction, out effect))
			{
				DelayedCall.ExecuteOnNextFrame(unit.Deactivate);

				var waitOp = new WaitForSecondsOperation(effect.value, GameplayController.PlayerController.Protagonist.gameObject);
				waitOp.finished += () =>
				{
					if (waitOp.exception == null)
						unit.Activate();
				};

				GameMessenger.Get<GameplayEffectAppliedMessage>().Send(effect);
			}
		}

		#endregion

		/// <summary>
		/// Walks the list backwards so that RemoveAt(i) shifts only entries already visited.
		/// Applied effects are announced and removed; all others stay for the spawn tables.
		/// </summary>
		private void HandleStartEffects(List<GameplayEffect> effects)
		{
			if (effects == null)
				return;

			for (var i = effects.Count - 1; i >= 0; --i)
			{
				var eff = effects[i];

				var apply = true;

				switch (eff.conf.type)
				{
					case GameplayEffectType.TimeDecrease:
						GameplayController.UpdateTimerByValue((int)-eff.value);
						break;
					case GameplayEffectType.BetterMedkit:
						var multiplier = 1f;
						// The multiplier is not removed and ends up in the spawn table. A bonus of
						// 0.5 with a multiplier of 2 sends 1.0.
						var modifier = effects.Find(e => e.conf.type == GameplayEffectType.MultForBetterMedkit);
						if (modifier != null)
							multiplier = modifier.value;

						GameMessenger.Get<MessageMedkitBonusEffect>().Send(eff.value * multiplier);
						break;
					default:
						apply = false;
						break;
				}

				if (apply)
				{
					GameMessenger.Get<GameplayEffectAppliedMessage>().Send(eff);
					effects.RemoveAt(i);
				}
			}
		}
	}
}
