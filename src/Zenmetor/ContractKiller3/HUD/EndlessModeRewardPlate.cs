/*
 * A single reward slot, instantiated from a resources prefab, that shows a store item icon and an
 * "x" amount label. Once the icon is built, it is scaled to fit using the overflow widget.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Looks like a item store item icon, uses it internally.
  /// </summary>
  public class EndlessModeRewardPlate : MonoBehaviour
  {
    const string PREFAB = "GUI/HUD/Prefabs/EndlessModeRewardPlate";

    public StoreItemIcon icon;
    public LabelLocalization countLabel;
    public UIWidgetOverflow overflow;

    public static EndlessModeRewardPlate Create ()
    {
      return Utils.LoadAndInstantiate(PREFAB).GetComponent<EndlessModeRewardPlate>();
    }

    public void Init (StoreItemRef item)
    {
      UIUtil.InitItemIconWithStoreItem (icon, item, CheckSize);
      countLabel.nonLocalizedText = string.Format ("x{0}", UIUtil.ToShortString (item.Get_amount()));
    }
    /// <summary>
    /// Lets the overflow widget compute a shrink scale on the loaded icon at unit scale. That scale
    /// is then moved onto the icon root, and the shrink widget is reset to 1.
    /// </summary>
    void CheckSize (GameObject go)
    {
      overflow.FindWidget (go);
      var iconTr = overflow.shrinkWidget.transform;
      iconTr.SetLocalScale (1f);
      overflow.Overflow ();
      var scale = iconTr.localScale;
      iconTr.SetLocalScale(1f);
      icon.transform.localScale = scale;
    }
  }
}
