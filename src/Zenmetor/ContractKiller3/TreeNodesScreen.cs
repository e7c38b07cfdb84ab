/*
 * Base screen for a tree of node plates. Populate clears the old plates, creates one plate per
 * node reachable from the subclass's roots, sets each plate's position and state from the
 * subclass's queries, and then clears the selection. SetSelection marks at most one plate, raises
 * SelectionChangedEvent and hands the plate, or null, to the subclass. Subclasses supply the
 * roots, the earned and locked tests, and the coordinates.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public abstract partial class TreeNodesScreen : BaseScreen {
		public TreeNodePlate NodePlatePrefab;
		public Transform NodesParent;
		public UIScrollView ScrollView;

		protected List<TreeNodePlate> _plates = new List<TreeNodePlate>();

		public event Action SelectionChangedEvent;

		public void ForEachPlate(Action<TreeNodePlate> action) {
			for (int i = 0; i < _plates.Count; ++i) {
				var plate = _plates[i];
				action(plate);
			}
		}

		public virtual void OnPlateClicked(TreeNodePlate plate) {
			SetSelection(plate);
		}

		public virtual void OnPlatePressed (TreeNodePlate plate, bool pressed) {}

		protected virtual void Populate() {
			ClearAll();
			IEnumerable<TreeNodeRef> nodeRefs = GetRootNodeRefs();
			// NodesParent stays inactive while plates are created and positioned, and is shown
			// once they are all in place.
			NodesParent.gameObject.SetActive(false);
			CreatePlates(nodeRefs);
			UpdatePlates();
			NodesParent.gameObject.SetActive(true);
			// Starts with nothing selected, so the subclass's OnSelectionChanged receives null.
			SetSelection(null);
		}

		protected virtual void ClearAll() {
			foreach (var plate in _plates) {
				DestroyPlate(plate);
			}
			_plates.Clear();
		}

		private void OnDestroy() {
			// Drops every subscriber when the screen is destroyed.
			SelectionChangedEvent = null;
		}
		
		private IReference _reference;
		/// <summary>
		/// Read from Env.play.reference on first access and cached afterwards.
		/// </summary>
		protected IReference Reference {
			get {
				if (_reference == null) {
					_reference = Env.play.reference;
				}
				return _reference;
			}
		}

		protected virtual TreeNodePlate CreatePlate(TreeNodeRef nodeRef) {
			// Instantiates the NodePlatePrefab field directly; GetNodePlatePrefab is not used
			// here.
			var plate = Instantiate(NodePlatePrefab) as TreeNodePlate;
			Utils.PlaceUnder(plate.gameObject, this.NodesParent);
			plate.Init(this, nodeRef);
			_plates.Add(plate);
			return plate;
		}

		/// <summary>
		/// One plate for each node reached from the roots through their children; a node with
		/// several parents gets one plate.
		/// </summary>
		protected virtual void CreatePlates(IEnumerable<TreeNodeRef> refs) {
			var visited = new HashSet<TreeNodeRef>();
			var queue = new Queue<TreeNodeRef>(refs);
			while (queue.Count > 0) {
				var nodeRef = queue.Dequeue();
				// The visited set also stops cycles in Children from looping forever.
				if (!visited.Add(nodeRef)) {
					continue;
				}
				CreatePlate(nodeRef);
				foreach (var child in nodeRef.Children) {
					queue.Enqueue(child);
				}
			}
		}

		protected virtual void DestroyPlate(TreeNodePlate plate) {
			Destroy(plate.gameObject);
		}

		public abstract IEnumerable<TreeNodeRef> GetRootNodeRefs();

		protected virtual GameObject GetNodePlatePrefab() {
			return NodePlatePrefab.gameObject;
		}

		protected void SetSelection(TreeNodePlate selectedPlate) {
			foreach (var plate in _plates) {
				// Passing null leaves every plate unselected.
				plate.SetSelection((plate == selectedPlate));
			}
			SelectionChangedEvent.InvokeEvent();
			OnSelectionChanged(selectedPlate);
		}

		protected abstract void OnSelectionChanged(TreeNodePlate selectedPlate);

		protected virtual void UpdatePlate(TreeNodePlate plate) {
			plate.transform.localPosition = GetNodeCoords(plate.Ref);
			// Earned is tested before locked, so a ref that is both is shown as earned.
			if (IsRefEarned(plate.Ref.id)) {
				plate.SetState(TreeNodePlateState.EARNED);
			} else if (IsRefLocked(plate.Ref.id)) {
				plate.SetState(TreeNodePlateState.LOCKED);
			} else {
				plate.SetState(TreeNodePlateState.AVAILABLE);
			}
		}

		protected virtual void UpdatePlates() {
			foreach (var plate in _plates) {
				UpdatePlate(plate);
			}
		}

		protected abstract bool IsRefEarned(string id);
		protected abstract bool IsRefLocked(string id);

		protected abstract UnityEngine.Vector3 GetNodeCoords(TreeNodeRef nodeRef);
	}
}
