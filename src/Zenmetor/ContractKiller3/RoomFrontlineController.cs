namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Counts the room's enemies by the frontline or zone of the node each one stands on (or is
	/// going to); units that don't count for the frontline population are left out.
	/// </summary>
	public class RoomFrontlineController
	{
		private readonly RoomUnitController _unitController;

		public RoomFrontlineController(RoomUnitController unitController)
		{
			_unitController = unitController;
		}

		public int EnemiesCountOnFrontline(int frontline)
		{
			int count = 0;
			foreach (var node in OccupiedNodes())
			{
				if (node.Frontline == frontline)
					count++;
			}
			return count;
		}

		public int EnemiesCountOnZone(int zone)
		{
			int count = 0;
			foreach (var node in OccupiedNodes())
			{
				if (node.Zone == zone)
					count++;
			}
			return count;
		}

		private System.Collections.Generic.IEnumerable<UnitNode> OccupiedNodes()
		{
			foreach (var unit in _unitController.Units)
			{
				if (unit == null || !unit.IsCountedForFrontlinePopulation)
					continue;
				var placeable = unit as IActorPlaceable;
				if (placeable == null || placeable.placingBehaviour == null)
					continue;
				var node = placeable.placingBehaviour.TargetNode ?? placeable.placingBehaviour.CurrentNode;
				if (node != null)
					yield return node;
			}
		}
	}
}
