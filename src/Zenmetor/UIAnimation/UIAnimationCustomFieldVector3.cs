using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// Generic custom property setter for Vector3 variables
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Custom Field (Vector3)")]
  public class UIAnimationCustomFieldVector3 : UIAnimationCustomField<Vector3>
  {
    protected override Vector3 GetValue(Vector3 from, Vector3 to, float factor)
    {
      // Componentwise linear mix, unclamped if factor leaves 0..1.
      return from*(1 - factor) + to*factor;
    }
  }
}
