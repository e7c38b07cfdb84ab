/*
 * Store plate for a robot item that works out a three-way Status (none, owned, equipped) from the
 * robot rules and the inventory. That status then picks the colour set, the status label, the
 * locked or available group and the icon shader. The icon can load before or after Refresh, so the
 * shader is applied in both places.
 */
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class RobotItemPlate : StoreItemPlate
	{
		public enum Status
		{
			None,
			Owned,
			Equipped,
		}

		public GameObject availableGroup;

		public GameObject lockedGroup;

		/// <summary>
		/// Also used as an index into colors and statusLids, so statusLids needs one entry for each
		/// enum value, three in all.
		/// </summary>
		public Status status;

		public ColorizableElements colors;

		public LabelLocalization statusLabel;

		public Shader normalShader;
		public Shader notAvailableShader;

		public string[] statusLids;

		UITexture _iconTexture;
	
		public static RobotItemPlate Create()
		{
			return UIElement.Create<RobotItemPlate>("GUI/Menu/Prefabs/Store/RobotItemPlate");
		}

		[ContextMenu("Refresh")]
		override public void Refresh()
		{
			if (Env.play!=null)
			{
				status = GetItemStatus();
				UpdateContent();
				// Runs after UpdateContent and replaces the stars count that the base
				// UpdateContent set from the entity.
				StarsPlate.SetCount(GetItemLevel());
			}

			colors.ApplyColor(0, (int)status);
			UpdateShader();

			bool showAALocked = (status == Status.None);
			availableGroup.SetActive(!showAALocked);
			lockedGroup.SetActive(showAALocked);

			// The status label is set even when Env.play is missing, using the last stored status.
			statusLabel.nonLocalizedText = Strings.GetString(statusLids[(int)status]);
		}

		protected virtual int GetItemLevel()
		{
			if (Env.play==null || Env.play.rules == null)
			{
				return 0;
			}

			// The evolve level plus one, so a stored level 0 shows as 1. The base UpdateContent
			// calls this override, so the Level label uses the same number.
			return Env.play.rules.GetRobotRules().GetCurEvolveRef((string)Item.Get_item_id()).level + 1;
		}

		public override void IconInit()
		{
			UIUtil.InitItemIconWithStoreItem(Icon, Item, OnIconAvailable);
		}

		private void OnIconAvailable(GameObject icon)
		{
			// Keeps the texture so later Refresh calls can switch its shader; until then
			// UpdateShader does nothing.
			_iconTexture = Icon.Icon.GetComponentInChildren<UITexture>();
			UpdateShader();
		}

		private Status GetItemStatus()
		{
			if (Env.play==null ||Env.play.rules == null)
			{
				// With no rules available, the previous status is kept rather than reset to None.
				return status;
			}

			string id = (string)Item.Get_item_id();

			// Equipped is checked before inventory, so a robot that is both equipped and owned
			// reports Equipped.
			if (Env.play.rules.GetRobotRules().IsEquipped(id))
				return Status.Equipped;

			return Env.play.rules.gameState.Inventory.HasItem(id) ? Status.Owned : Status.None;
		}

		private void UpdateShader()
		{
			if (_iconTexture != null)
				_iconTexture.shader = (status == Status.None ? notAvailableShader : normalShader);
		}
	}
}
