using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The units and explosives of a room. Units spawned here come from the level's pool, stand on
	/// their node in this room and are counted until they are destructed.
	/// </summary>
	public class RoomUnitController
	{
		public List<Unit> Units { get; private set; }

		public List<ExplosiveActor> Explosives { get; private set; }

		private readonly Room _room;

		public RoomUnitController(Room room)
		{
			_room = room;
			Units = new List<Unit>();
			Explosives = new List<ExplosiveActor>(room.GetComponentsInChildren<ExplosiveActor>(true));
		}

		/// <summary>
		/// The corpses lying in this room.
		/// </summary>
		public IEnumerable<GameObject> Corpses
		{
			get
			{
				foreach (var corpse in Object.FindObjectsOfType<CorpseActor>())
				{
					if (corpse.gameObject.activeInHierarchy && corpse.roomBehaviour != null && corpse.roomBehaviour.CurrentRoom == _room)
						yield return corpse.gameObject;
				}
			}
		}

		public List<Unit> GetAllActiveUnits()
		{
			return Units.FindAll(unit => unit != null && unit.isActive);
		}

		public List<Unit> GetUnitsInRadius(Vector3 position, float radius)
		{
			return Units.FindAll(unit => unit != null && unit.isActive && (unit.transform.position - position).sqrMagnitude <= radius * radius);
		}

		/// <summary>
		/// The units and the explosives not yet blown up, within the radius.
		/// </summary>
		public List<DestructibleActor> GetActorsInRadius(Vector3 position, float radius)
		{
			var actors = new List<DestructibleActor>();
			actors.AddRange(GetUnitsInRadius(position, radius).ConvertAll(unit => (DestructibleActor)unit));
			foreach (var explosive in Explosives)
			{
				if (explosive != null && !explosive.Exploded && (explosive.transform.position - position).sqrMagnitude <= radius * radius)
					actors.Add(explosive);
			}
			return actors;
		}

		/// <summary>
		/// Spawns a unit of the mission's elite level, activated and announced.
		/// </summary>
		public Unit SpawnUnitOnNode(string unitId, UnitNode node, bool warState)
		{
			return SpawnUnitOnNode(unitId, node, warState, true, false, false, false);
		}

		/// <summary>
		/// With overriden, the unit is elite as given rather than as the mission says; with
		/// canUseAbility, it takes the ability the mission gives its kind.
		/// </summary>
		public Unit SpawnUnitOnNode(string unitId, UnitNode node, bool warState, bool activate, bool overriden, bool elite, bool canUseAbility)
		{
			var pool = Level.Instance.UnitsPool;
			var unit = overriden ? pool.GetUnit(unitId, elite) : pool.GetUnit(unitId);
			if (canUseAbility)
				unit.UpdateAbility();
			return Place(unit, node, warState, activate);
		}

		/// <summary>
		/// Spawns a unit built from the given prefabs (a player's look in a duel).
		/// </summary>
		public Unit SpawnUnitOnNode(string unitId, UnitNode node, bool warState, bool activate, string carcassPrefab, string skinPrefab, string weaponPrefab)
		{
			var pool = (UnitsPoolSimple)Level.Instance.UnitsPool;
			return Place(pool.GetUnit(unitId, carcassPrefab, skinPrefab, weaponPrefab), node, warState, activate);
		}

		private Unit Place(Unit unit, UnitNode node, bool warState, bool activate)
		{
			unit.transform.position = node.transform.position;
			unit.transform.rotation = node.transform.rotation;
			unit.roomBehaviour.SetRoom(_room);
			var placeable = unit as IActorPlaceable;
			if (placeable != null)
				placeable.placingBehaviour.PlaceOnNode(node);

			Units.Add(unit);
			unit.destructedEvent += OnUnitDestructed;

			if (activate)
			{
				unit.Activate();
				GameMessenger.Get<MessageUnitBorn>().Send(unit, warState);
			}
			return unit;
		}

		private void OnUnitDestructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			actor.destructedEvent -= OnUnitDestructed;
			Units.Remove(actor as Unit);
		}
	}
}
