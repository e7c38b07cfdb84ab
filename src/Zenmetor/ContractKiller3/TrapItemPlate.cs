/*
 * Store list plate for a trap, created from a fixed prefab path. On each content update it shows
 * the upgraded marker when the trap is evolving, keeps the owned marker hidden, and resets the
 * glow and border colours to their regular values. Its level comes from the rules' trap level.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapItemPlate : StoreItemPlate
	{
		public GameObject Owned;
		public GameObject Upgraded;

		/// <summary>
		/// Fixed in code, while Glow2's colour is a public field the inspector can override.
		/// </summary>
		private readonly Color Glow1ColorRegular = UIUtil.ColorRGBA255(0, 255, 255, 84);

		public UISprite Glow1;

		public Color Glow2ColorRegular = UIUtil.ColorRGBA255(0, 200, 255, 140);

		public UISprite Glow2;

		public UIButton BorderButton;

		public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);

		public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 0, 255);

		public Color UnequippablePowerColor;

		public LabelLocalization AdditionalInfo;

		public static TrapItemPlate Create()
		{
			return UIElement.Create<TrapItemPlate>("GUI/Menu/Prefabs/Store/TrapItemPlate");
		}

		public override void IconInit()
		{
			UIUtil.InitItemIconWithStoreItem(Icon, Item, null);
		}

		protected override void UpdateContent()
		{
			base.UpdateContent();
			// The "as" cast yields null for a non-trap item, and that null is passed on to
			// HasTrapEvolving.
			var t = Item.item as TrapRef;
			bool upgraded = Env.play.HasTrapEvolving(t);
			Upgraded.SetActive(upgraded);
			Owned.SetActive(false);

			Glow1.color = Glow1ColorRegular;
			Glow2.color = Glow2ColorRegular;
			BorderButton.defaultColor = BorderButtonColorRegular;
		}

		protected override int GetItemLevel()
		{
			var t = Item.item as TrapRef;
			return Env.play.rules.GetTrapLevel(t);
		}
	}
}
