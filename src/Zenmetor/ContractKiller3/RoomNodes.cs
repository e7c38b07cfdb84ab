using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The nodes of a room: those of the node set chosen for the mission, or all the room's nodes
	/// when it has no sets. Each node knows the room it belongs to.
	/// </summary>
	public class RoomNodes
	{
		public string SetName { get; private set; }

		private readonly List<UnitNode> _nodes = new List<UnitNode>();

		public RoomNodes(GameObject room, string setName)
		{
			SetName = setName;
			UnitNodesSet chosenSet = null;
			foreach (var set in room.GetComponentsInChildren<UnitNodesSet>(true))
			{
				bool chosen = !string.IsNullOrEmpty(setName) && set.name == setName;
				if (chosen)
					chosenSet = set;
				else if (!string.IsNullOrEmpty(setName))
					set.gameObject.SetActive(false);
			}

			if (chosenSet != null)
			{
				chosenSet.gameObject.SetActive(true);
				_nodes.AddRange(chosenSet.CollectNodes());
				foreach (var node in room.GetComponentsInChildren<UnitNode>(true))
				{
					if (node.GetComponentInParent<UnitNodesSet>() == null && !_nodes.Contains(node))
						_nodes.Add(node);
				}
			}
			else
			{
				_nodes.AddRange(room.GetComponentsInChildren<UnitNode>(true));
			}

			foreach (var node in _nodes)
				node.SetParentRoom(room);
		}

		public UnitNode Get(INodeSpecification specification)
		{
			return _nodes.Find(specification.IsSatisfied);
		}

		public List<UnitNode> GetAll(INodeSpecification specification)
		{
			return _nodes.FindAll(specification.IsSatisfied);
		}

		public List<UnitNode> GetAllNodes()
		{
			return new List<UnitNode>(_nodes);
		}

		public List<UnitNode> GetAllNodesOfType<T>() where T : UnitNode
		{
			return _nodes.FindAll(node => node is T);
		}
	}
}
