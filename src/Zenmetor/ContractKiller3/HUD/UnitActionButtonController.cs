using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Shows at most one action button part at a time. A new part waits in _nextPart until the
	/// active one has turned inactive.
	/// </summary>
	public class UnitActionButtonController : MonoBehaviour
	{
		private ActionButtonPlatePart _activePart;
		private ActionButtonPlatePart _nextPart;
		private bool _hidingActivePart;

		private void Update()
		{
			if (_activePart == null)
			{
				return;
			}

			// Hiding finishes when the part's GameObject goes inactive, and only then is the
			// queued part shown.
			if (!_activePart.gameObject.activeSelf)
			{
				_activePart = _nextPart;
				_nextPart = null;
				if (_activePart != null)
				{
					ShowActivePart();
				}
			}
		}

		public void ShowPart(ActionButtonPlatePart part)
		{
			// A repeat request for the active or queued part is ignored, so a pending switch is
			// not restarted; an active part that is hiding is queued to be shown again.
			if (_activePart == part || _nextPart == part)
			{
				if (_activePart == part && _hidingActivePart)
				{
					_nextPart = part;
				}
				return;
			}

			if (_activePart == null)
			{
				_activePart = part;
				ShowActivePart();
			}
			else
			{
				_nextPart = part;
				HideActivePart();
			}
		}

		/// <summary>
		/// Hides whichever part is active, whatever part is passed, and drops any queued one.
		/// </summary>
		public void HidePart(ActionButtonPlatePart part)
		{
			if (_activePart == null)
			{
				return;
			}
			_nextPart = null;
			HideActivePart();
		}

		private void ShowActivePart()
		{
			_hidingActivePart = false;
			_activePart.SetVisibility(true);
		}

		private void HideActivePart()
		{
			_hidingActivePart = true;
			_activePart.SetVisibility(false);
		}
	}
}
