/*
 * Models a directed graph of scene nodes. Each link is a ScriptableObject made by a generic
 * factory and kept in the source node's serialized list. Static helpers add, remove, query and
 * prune links on that list. Connect adds only to the source node's list, so a two-way connection
 * needs two calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3{

public class UnitNode : MonoBehaviour {

	public bool IsVisible = true;
	public int Frontline;
	public int Zone;
	public bool IsTransitional;

	[SerializeField]
	private List<UnitNodeLink> _links = new List<UnitNodeLink>();
	private GameObject _room;
	
	public List<UnitNodeLink> Links { get { return _links; } }
	public GameObject ParentRoom { get { return _room; } }

	public virtual bool isCover { get { return false; } }

	/// <summary>
	/// Connect calls this on the source node, so an override there decides which link subclass is
	/// created.
	/// </summary>
	protected virtual UnitNodeLink CreateLink(UnitNode node) {
		return CreateLink<UnitNodeLink>(node);
	}

	public void SetParentRoom(GameObject room) {
		_room = room;
	}

	public static void Connect(UnitNode nodeFrom, UnitNode nodeTo) {
		nodeFrom._links.Add(nodeFrom.CreateLink(nodeTo));
	}

	public static void Disconnect(UnitNode nodeFrom, UnitNode node) {
		// Connect never checks for an existing link, so duplicates can exist; this removes every
		// one of them.
		nodeFrom._links.RemoveAll(link => link.LinkedNode == node);
	}

	public static void ClearAllLinks(UnitNode node) {
		node._links.Clear();
	}

	public static bool IsNodesLinked(UnitNode nodeFrom, UnitNode nodeTo) {
		// Find returns the first matching link or null.
		return nodeFrom._links.Find(link => link.LinkedNode == nodeTo) != null;
	}

	public static void DeleteNullLinks(UnitNode node) {
		// Null entries are removed first so that the next lambda never reads LinkedNode from a
		// null link.
		node._links.RemoveAll(link => link == null);
		node._links.RemoveAll(link => link.LinkedNode == null);
	}

	public static NodeLinkType CreateLink<NodeLinkType> (UnitNode node) where NodeLinkType : UnitNodeLink {
		var link = ScriptableObject.CreateInstance<NodeLinkType>();
		link.Init(node);
		return link;
	}
}


[Serializable]
public class UnitNodeLink : ScriptableObject {

	[SerializeField]
	private UnitNode _linkedNode;
	[SerializeField]
	private bool _useNavMesh = true;

	/// <summary>
	/// Instances are made with ScriptableObject.CreateInstance and then bound to a target through
	/// Init.
	/// </summary>
	protected UnitNodeLink() {}

	public UnitNode LinkedNode { get { return _linkedNode; } }
	public bool UseNavMesh {
		get { return _useNavMesh; }
		set { _useNavMesh = value; }
	}

	public void Init(UnitNode node) {
		_linkedNode = node;
	}
}

}//Zenmetor.ContractKiller3
