using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The look of an upgrade node in one of its states (available, earned, locked): a prefab of
	/// its own under the node plate, showing whether the node is selected.
	/// </summary>
	public class UpgradeNodePlateView : UIElement
	{
		public GameObject selectedState;
		public GameObject normalState;

		public void Init(UpgradeNodePlate plate)
		{
			SetSelected(plate.Selected);
		}

		public void SetSelected(bool selected)
		{
			if (selectedState != null)
				selectedState.SetActive(selected);
			if (normalState != null)
				normalState.SetActive(!selected);
		}
	}
}
