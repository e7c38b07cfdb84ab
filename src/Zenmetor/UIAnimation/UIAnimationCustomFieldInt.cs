using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// Generic custom property setter for int variables
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Custom Field (int)")]
  public class UIAnimationCustomFieldInt : UIAnimationCustomField<int>
  {
    protected override int GetValue(int from, int to, float factor)
    {
      // Rounds to nearest; e.g. 0 to 3 at factor 0.5 gives 1.5, which RoundToInt makes 2.
      return Mathf.RoundToInt(from*(1 - factor) + to*factor);
    }
  }
}
