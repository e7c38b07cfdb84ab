/*
 * Base behaviour for skill tree node plates. It holds the node reference, the selection and the
 * state, and routes clicks and presses to the owning TreeNodesScreen. Init must run first; it
 * resets the plate to unselected and locked. During a tutorial, clicks are ignored until Update
 * has run five frames after Init.
 */
using Zenmetor.Localization;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Abstract class that serves as a template for every node in the skill tree.
	/// </summary>
	public abstract class TreeNodePlate : UIElement
	{
		private const int FRAMES_BEFORE_INIT_IN_TUTORIAL = 5;
		private int _framesBeforeInit;
		private bool _initialized;

		protected Model.TreeNodeRef _ref;
		private TreeNodesScreen _parent;
		private String _testName;

		public TreeNodePlateState State { get; protected set;	}
		public bool Selected { get; protected set; }

		public Model.TreeNodeRef Ref
		{
			get { return _ref; }
		}

		public virtual void SetSelection(bool selected)
		{
			Selected = selected;
		}

		public virtual void SetState(TreeNodePlateState state)
		{
			State = state;
		}

		public virtual void Init(TreeNodesScreen parent, Model.TreeNodeRef nodeRef)
		{
			_parent = parent;
			_ref = nodeRef;

			SetSelection(false);
			SetState(TreeNodePlateState.LOCKED);

			_initialized = false;
			_framesBeforeInit = 0;
			if (TutorialProps.InProgress)
			{
				_framesBeforeInit = FRAMES_BEFORE_INIT_IN_TUTORIAL;
			}
		}

		protected virtual String GetName(Model.TreeNodeRef nodeRef)
		{
			// Returns the last two characters of the node id, so an id ending in 07 yields 07; an
			// id shorter than two characters makes Substring throw.
			return ((String)nodeRef.id).Substring(((String)nodeRef.id).Length - 2);
		}

		protected virtual void Update()
		{
			// Outside a tutorial the counter starts at zero, so the plate becomes clickable on the
			// first Update.
			if (!_initialized) {
				_framesBeforeInit--;
				if (_framesBeforeInit <= 0) {
					_initialized = true;
				}
			}
		}

        public virtual void OnPlateClicked() {
			if (!_initialized) {
				return;
			}
			_parent.OnPlateClicked(this);
		}

		/// <summary>
		/// Presses and releases are forwarded even before the plate is initialized; only clicks are
		/// gated.
		/// </summary>
		public virtual void OnPlatePress() {
			_parent.OnPlatePressed(this, true);
		}

		public virtual void OnPlateRelease() {
			_parent.OnPlatePressed(this, false);
		}
	}
}
