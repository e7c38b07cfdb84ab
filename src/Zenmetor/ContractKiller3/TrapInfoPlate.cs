/*
 * Plate for one trap in the traps panel. Create instantiates the prefab and sets the trap's icon.
 * Init then sets the level text, status text, colour scheme and transparency. Awake caches the two
 * components that the RequireComponent attributes guarantee.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(ColorizableElements))]
	[RequireComponent(typeof(UIWidget))]

	public class TrapInfoPlate : MonoBehaviour
	{
		private const string PREFAB = "GUI/Menu/Prefabs/TrapInfoPlate";

		public StoreItemIcon icon;
		public LabelLocalization level;
		public LabelLocalization status;

		public float notEquippedAlpha;

		public enum Status
		{
			Active,
			Deactivated,
			NotEquipped
		}

		private ColorizableElements _color;
		private UIWidget _widget;

		public static TrapInfoPlate Create(TrapRef trap)
		{
			var instance = Utils.LoadAndInstantiate(PREFAB).GetComponent<TrapInfoPlate>();
			UIUtil.InitItemIconWithStoreItem(instance.icon, Env.play.GetStoreItemFor(trap));

			return instance;
		}

		public void Init(int level, Status status)
		{
			// The level text is always filled but is hidden below when the level is 0.
			this.level.nonLocalizedText = Strings.GetStringFormat("LID_LEVEL_FORMAT", level);
			this.status.nonLocalizedText = GetLID(status);

			this.level.gameObject.SetActive(level > 0);

			// The status's enum position (Active 0, Deactivated 1, NotEquipped 2) is the colour
			// index passed to ApplyColor.
			_color.ApplyColor(0, (int)status);

			Color widgetColor = _widget.color;
			// Not-equipped plates fade to notEquippedAlpha; the others are fully opaque.
			widgetColor.a = (status != Status.NotEquipped ? 1f : notEquippedAlpha);
			_widget.color = widgetColor;
		}

		private void Awake()
		{
			_color = GetComponent<ColorizableElements>();
			_widget = GetComponent<UIWidget>();
		}

		private string GetLID(Status status)
		{
			switch(status)
			{
			case Status.Active:
				return Strings.GetString("LID_TRAP_STATUS_ACTIVE");
			case Status.Deactivated:
				return Strings.GetString("LID_TRAP_STATUS_DEACTIVED");
			case Status.NotEquipped:
				return Strings.GetString("LID_TRAP_STATUS_NOTEQUIPPED");
			default:
				return string.Empty;
			}
		}
	}
}
