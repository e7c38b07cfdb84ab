/*
 * A kill-info message with a second label. When the secondary text is empty it uses layout
 * position 1 and centers the primary label; otherwise it uses position 0 with the primary label
 * pivoted right.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Kill Info msg for Ednless mode with 2 labels.
  /// </summary>
  public class EndlessModeHudMsg : HUDKillInfoMessage
  {
    public LabelLocalization secondaryLabel;

    public UIPositionsSwitcher posSwitcher;
    
    public void Init(string primaryMsg, string secondaryMsg)
    {
      bool empty = string.IsNullOrEmpty (secondaryMsg);
      Init(primaryMsg);
      secondaryLabel.nonLocalizedText = secondaryMsg;
      posSwitcher.SetPositionNumber (empty ? 1 : 0);
      var label = Label.GetComponent<UILabel>();
      var tr = label.transform;
      // The position is read before the pivot change and written back afterwards, so the transform
      // keeps the same local position across the switch.
      var pos = tr.localPosition;
      label.pivot = empty ? UIWidget.Pivot.Center : UIWidget.Pivot.Right;
      tr.localPosition = pos;
    }
  }
}
