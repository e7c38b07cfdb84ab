/*
 * Holds a localized message label and an icon sprite, both assigned in the editor.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SubscriptionBenefitPlate : UIElement
	{
		public LabelLocalization message;
		public UISprite icon;
	}
}
