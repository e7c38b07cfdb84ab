using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// Generic custom property setter for float variables
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Custom Field (float)")]
  public class UIAnimationCustomFieldFloat : UIAnimationCustomField<float>
  {
    protected override float GetValue(float from, float to, float factor)
    {
      // Factor 0.5 between 2 and 6 gives 4.
      return from * (1 - factor) + to * factor;
    }
  }
}
