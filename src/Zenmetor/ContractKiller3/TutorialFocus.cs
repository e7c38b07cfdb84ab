/*
 * Highlighting works per item type. FocusOn replaces the previous focus with every active element
 * of that type, and ClearFocus undoes it. SetElements must be called first, since FocusOn reads
 * from those elements.
 */
using System.Collections.Generic;

/// Подсвечивает заданные объекты
namespace Zenmetor.ContractKiller3
{
	public class TutorialFocus : UnityEngine.MonoBehaviour, ITutorialEntity
	{
		private TutorialElements _elements;
		private List<UIWidget> _focusedOn = new List<UIWidget>();

		public TutorialFocus()
		{
		}

		public void SetElements(TutorialElements elements)
		{
			_elements = elements;
		}

		public void FocusOn(TutorialElements.ItemType itemType)
		{
			ClearFocus();

			foreach (var entry in _elements.GetAll(itemType))
			{
				// Inactive elements are passed over and not recorded, so ClearFocus never touches
				// them.
				if (!entry.gameObject.activeInHierarchy) continue;
				UIWidget sprite = entry.GetSprite();	
				FocusOnSprite(sprite);
				_focusedOn.Add(sprite);
			}
		}

		public void ClearFocus()
		{
			foreach (var entry in _focusedOn)
			{
				ClearFocusOnSprite(entry);
			}
			_focusedOn.Clear();
		}

		private void OnDestroy()
		{
			_elements = null;
			_focusedOn.Clear();
			_focusedOn = null;
		}
		
		#region ITutorialEntity
		public void Activate() { }
		public void Deactivate() { }
		#endregion

		private void FocusOnSprite(UIWidget sprite)
		{
			sprite.gameObject.SetActive(true);
			Zenmetor.UIAnimation.UIAnimationPresets.StartTutorialBlinking(sprite);
		}

		private void ClearFocusOnSprite(UIWidget sprite)
		{
			// A sprite destroyed since it was focused compares equal to null in Unity and is
			// skipped. Every other focused sprite is left inactive after clearing.
			if (sprite != null)
			{
				Zenmetor.UIAnimation.UIAnimationPresets.StopTutorialBlinking(sprite, true);
				sprite.gameObject.SetActive(false);
			}
		}
	}
}
