/*
 * Base for HUD plate parts shown as action buttons. Showing and hiding are passed to the plate's
 * ActionButtonController. Throw sends the usable-weapon-pressed message for the plate's host, but
 * only while the HUD visibility component reports Visible.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public abstract class ActionButtonPlatePart : UnitPlatePart
	{
		HUDElementVisibility _hudElementVisibility;

		protected virtual void Awake()
		{
			_hudElementVisibility = transform.GetComponent<HUDElementVisibility>();
		}

		public override void Hide()
		{
			plate.ActionButtonController.HidePart(this);
		}

		public void SetVisibility(bool visible)
		{
			// The visibility component is called only when the requested state differs from the
			// GameObject's active flag.
			if (visible != gameObject.activeSelf)
			{
				_hudElementVisibility.SetVisibility(visible);
			}
		}

		public void Throw()
		{
			if (_hudElementVisibility.Status != HUDElementVisibility.VisibilityStatus.Visible)
				return;
			// If the host is not a Unit, the message is sent with null.
			Unit unit = plate.Host as Unit;
			GameMessenger.Get<MessageUsableWeaponPressed>().Send(unit);
		}

		protected override void OnShow()
		{
			plate.ActionButtonController.ShowPart(this);
		}
	}
}
