using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// Generic custom property setter for color variables
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Custom Field (Color)")]
  public class UIAnimationCustomFieldColor : UIAnimationCustomField<Color>
  {
    protected override Color GetValue(Color from, Color to, float factor)
    {
      // Linear mix of all four channels; factor 0.25 gives 75% from and 25% to.
      return from * (1 - factor) + to * factor;
    }
  }
}
