/*
 * Holds the labels and icon of one trap state sub-plate, which TrapGameplayPlate fills.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapStatePlate : MonoBehaviour 
	{
		public LabelLocalization descriptionLabel;
		public LabelLocalization effectLabel;
		public LabelLocalization levelLabel; 
		public StoreItemIcon itemIcon;
	}
}
