/*
 * Keeps a stack of open modal dialogs in which the last entry is the active one, shifting depths
 * so that the active dialog and the shared Shadow are drawn in front. Push moves the previous top
 * dialog backwards, and Pop brings it forward again. The shadow comes in when the first dialog
 * opens and goes out when the last one closes. Add, Show, Hide and both remove methods go through
 * this pair, which subclasses can extend.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	// This is the manager class of dialogs. This handles the screen and how the
	// dialogs should be showed and hided. It also handles the opening of any
	// new dialog with animations and the last dialog that was removed, hiding
	// it with animations.
	public class ModalDialogsParent : MonoBehaviour
	{
		/// <summary>
		/// Add shifts each dialog forward by this step, and Awake shifts Shadow back by the same
		/// amount, so the shadow starts behind every dialog.
		/// </summary>
		public const int DIALOG_DEPTH_STEP = 50;
		
		public GameObject Shadow;
		
		// Stores references to dialogs that are currently open
		private List<ModalDialog> _currentDialogs;
	
		private bool _quitting;
	
		public bool AreAny
		{
			get
			{
				return _currentDialogs != null && _currentDialogs.Count > 0;
			}
		}
	
		/// <summary>
		/// Throws when the list is empty, so callers check AreAny first.
		/// </summary>
		public ModalDialog Active
		{
			get
			{
				return _currentDialogs[_currentDialogs.Count - 1];
			}
		}
	
		public void Add(ModalDialog dialog)
		{
			Utils.PlaceUnderAndApplyLayer(dialog.gameObject, transform);
			Utils.Shift(dialog.gameObject, DIALOG_DEPTH_STEP);
			Push(dialog);
		}
	
		public void Show(ModalDialog dialog)
		{
			// Show undoes Hide: Hide popped the dialog and moved it back and inactive, and Show
			// moves it forward and pushes it again.
			Move(dialog.gameObject, Direction.Forward);
			Push(dialog);
		}
	
		public void Hide(ModalDialog dialog)
		{
			Pop(dialog);
			Move(dialog.gameObject, Direction.Backwards);
		}
	
		public void RemoveImmediate(ModalDialog dialog)
		{
			Pop(dialog);
	
			if (dialog != null)
				Destroy(dialog.gameObject);
		}
	
		public void Remove(ModalDialog dialog)
		{
			// The dialog is deactivated at once so it vanishes immediately, while its destruction
			// is deferred to the next frame. During application quit no call is scheduled.
			Pop(dialog);
			dialog.gameObject.SetActive(false);
	
			if (_quitting)
			{
				return;
			}
			
			DelayedCall.ExecuteOnNextFrame(() =>
			{
				if (dialog != null)
				{
					dialog.Destroy();
					
					if (dialog.gameObject != null)
					{
						Destroy(dialog.gameObject);
					}
				}
			});
		}
	
		public void OnShadowClicked()
		{
			if (Active.CloseOnBackgroundTap )
			{
				Remove(Active);
			}
		}
	
		protected virtual void Awake()
		{
			_currentDialogs = new List<ModalDialog>();
			Utils.Shift(Shadow, -DIALOG_DEPTH_STEP);
		}
	
		private void OnDestroy()
		{
			// Each RemoveImmediate pops the active dialog, so the list shrinks by one per pass and
			// the loop ends when it is empty.
			while (AreAny)
			{
				RemoveImmediate(Active);
			}
		}
	
		private void OnApplicationQuit()
		{
			_quitting = true;
		}
	
		protected virtual void Push(ModalDialog dialog)
		{
			if (AreAny)
			{
				Move(Active.gameObject, Direction.Backwards);
			}
			else
			{
				MoveBG(Direction.Forward);
			}
	
			dialog.PlayShowAnimations();
			
			if (dialog.BGType == ModalDialog.BackgroundType.Disabled)
			{
				// A dialog with a Disabled background hides the shadow sprite while it is open,
				// and Pop turns the sprite on again.
				var spr = Shadow.GetComponent<UISprite>();
				if (spr != null)
					spr.enabled = false;
			}
			
			_currentDialogs.Add(dialog);
		}
	
		protected virtual void Pop(ModalDialog dialog)
		{
			if (_currentDialogs.Contains(dialog))
			{
				// Only removing the top dialog changes what is visible. Removing one lower in the
				// stack leaves the others where they are.
				bool hasToReset = dialog == Active;
				_currentDialogs.Remove(dialog);
				
				if (dialog.BGType == ModalDialog.BackgroundType.Disabled)
				{
					var spr = Shadow.GetComponent<UISprite>();
					if (spr != null)
						spr.enabled = true;
				}
	
				if (hasToReset)
				{
					if (AreAny)
					{
						Move(Active.gameObject, Direction.Forward);
					}
					else
					{
						MoveBG(Direction.Backwards);
					}
				}
			}
		}
	
		protected virtual void MoveBG(Direction direction)
		{
			Move(Shadow, direction);
		}
	
		protected enum Direction
		{
			Backwards,
			Forward
		}
	
		protected void Move(GameObject go, Direction direction)
		{
			// Moves by 100, twice DIALOG_DEPTH_STEP, and deactivates anything moved backwards. For
			// example, pushing a second dialog moves the first back by 100 and hides it, and
			// popping the second moves the first forward by 100 and shows it again.
			int shift = 100;
			
			if (direction == Direction.Backwards)
				shift *= -1;
			
			Utils.Shift(go, shift);
			go.SetActive(direction == Direction.Forward);
		}
	}
}
