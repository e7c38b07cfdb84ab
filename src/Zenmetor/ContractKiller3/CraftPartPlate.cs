/*
 * Shows one craft part by replacing the icon's children with a freshly loaded icon prefab and
 * filling any label inside it with the part's localized category name. With showNeeded the count
 * label shows the needed amount, red when the inventory holds fewer and green otherwise. Without
 * it, the label shows the held amount in white.
 */
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CraftPartPlate : UIElement
	{
		private const string CountColorRed = "fe0303";
		private const string CountColorGreen = "02fe5e";
		
		public Transform Icon;
		public LabelLocalization CountLabel;

		private CraftPartRef _part;
		
		public static CraftPartPlate Create()
		{
			return UIElement.Create<CraftPartPlate>("GUI/Menu/Prefabs/Store/CraftPartPlate");
		}
		
		public override bool IsCached()
		{
			return false;
		}
		
		public void Init(CraftPartRef part)
		{
			// The single-argument form shows the held count, so the needed value of 0 is never
			// displayed.
			Init(part, 0, false);
		}
		
		public void Init(CraftPartRef part, int needed, bool showNeeded = true)
		{
			_part = part;
			
			Icon.DestroyChildren();
			GameObject IconGO = Utils.LoadAndInstantiate(part.icon_path);
			Utils.PlaceUnder(IconGO, Icon);
			LabelLocalization labelLocalization = IconGO.GetComponentInChildren<LabelLocalization>();
			if (labelLocalization != null)
			{
				labelLocalization.nonLocalizedText = Strings.GetString(part.lid_part_category);
				labelLocalization.fontProvider = ScreensManager.Instance.FontProvider;
				labelLocalization.UpdateLocalization();
			}

			long have = Env.play.rules.gameState.Inventory.GetCountableItemCount((string)part.id);
			if (showNeeded)
			{
				CountLabel.nonLocalizedText = needed.ToString() ;
				CountLabel.label.color = UIUtil.ToNGUIColor(have < needed ? CountColorRed : CountColorGreen);
			}
			else
			{
				CountLabel.nonLocalizedText = have.ToString();
				CountLabel.label.color = Color.white;
			}
		}
	}
}
