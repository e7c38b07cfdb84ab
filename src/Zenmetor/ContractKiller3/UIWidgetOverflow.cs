using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Keeps an icon inside this object's widget: Overflow scales the found widget down, keeping
	/// its proportions, until it fits; an icon that already fits is left at its scale.
	/// </summary>
	public class UIWidgetOverflow : MonoBehaviour
	{
		public UIWidget shrinkWidget;

		public void FindWidget(GameObject go)
		{
			shrinkWidget = go == null ? null : go.GetComponentInChildren<UIWidget>();
		}

		public void Overflow()
		{
			UIWidget bounds = GetComponent<UIWidget>();
			if (shrinkWidget == null || bounds == null || shrinkWidget.width <= 0 || shrinkWidget.height <= 0)
			{
				return;
			}
			Vector3 scale = shrinkWidget.transform.localScale;
			float factor = Mathf.Min(bounds.width / (shrinkWidget.width * scale.x), bounds.height / (shrinkWidget.height * scale.y));
			if (factor < 1f)
			{
				shrinkWidget.transform.localScale = scale * factor;
			}
		}
	}
}
