/*
 * Base component for scripted-sequence parts: Init caches the nearest Room and Environment on this
 * object or an ancestor, Release drops them, and static helpers search direct children or the
 * parent chain.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SS {

public class Element : MonoBehaviour {

	private Zenmetor.ContractKiller3.Room _room;
	private Environment _environment;

	public virtual void Init() {
		_room = FindInParent<Zenmetor.ContractKiller3.Room>(transform);
		_environment = FindInParent<Environment>(transform);
	}

	public virtual void Release() {
		_room = null;
		_environment = null;
	}

	public bool HasRoom() {
		return _room != null;
	}

	protected Zenmetor.ContractKiller3.Room Room {
		get { return _room; }
	}
	protected Environment Environment {
		get { return _environment; }
	}

	/// <summary>
	/// Searches direct children only; with none matching, indexing the empty list throws.
	/// </summary>
	public static T GetChildOfType<T>(Transform objectTransform) where T : Component {
		var children = GetChildrenOfType<T>(objectTransform);
		return children[0];
	}

	public static List<T> GetChildrenOfType<T>(Transform objectTransform) where T : Component {
		var children = new List<T>();
		foreach (Transform child in objectTransform) {
			var childOfType = child.GetComponent<T>();
			if (childOfType != null) {
				children.Add(childOfType);
			}
		}
		return children;
	}

	/// <summary>
	/// Starts at t itself, so a component on the same object wins over ancestors.
	/// </summary>
	public static T FindInParent<T> (Transform t) where T : Component {
		while (t != null) {
			var comp = t.GetComponent<T>();
			if (comp != null) 
				return comp;
			t = t.parent;
		}
		return null;
	}

}

}
