using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps an actor that does not travel (a sentry gun) on one node: placing it there moves it
	/// onto the node and takes the node, the node it leaves is freed, and so is the node when the
	/// unit goes away.
	/// </summary>
	public class NodePlacingBehaviour : Actor.Actor.Behaviour, INodePlacingBehaviour
	{
		public UnitNode CurrentNode { get; private set; }

		public UnitNode TargetNode { get { return CurrentNode; } }

		public void PlaceOnNode(UnitNode node)
		{
			SetOccupied(CurrentNode, false);
			CurrentNode = node;
			SetOccupied(CurrentNode, true);
			if (node != null && actor != null)
			{
				actor.transform.position = node.transform.position;
				actor.transform.rotation = node.transform.rotation;
			}
		}

		public override void OnUnitDeactivate()
		{
			SetOccupied(CurrentNode, false);
			CurrentNode = null;
			base.OnUnitDeactivate();
		}

		public override void Cleanup()
		{
			SetOccupied(CurrentNode, false);
			CurrentNode = null;
			base.Cleanup();
		}

		private static void SetOccupied(UnitNode node, bool occupied)
		{
			var occupiedNode = node as IOccupiedNode;
			if (occupiedNode != null)
				occupiedNode.IsOccupied = occupied;
		}
	}
}
