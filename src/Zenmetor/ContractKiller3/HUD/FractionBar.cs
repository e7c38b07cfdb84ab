using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Health bar with numeric fraction to the right
  /// </summary>
  public class FractionBar : MonoBehaviour
  {
    public UILaggingSlider Bar;
    public LabelLocalization Fraction;

    /// <summary>
    /// The numeric fraction is hidden from the start, yet it is still updated.
    /// </summary>
    void Awake ()
    {
      Fraction.gameObject.SetActive (false);
    }

    public void SetValue (float cur, float max)
    {
      if (Bar != null)
        Bar.value = cur / max;
      // Current health below 1 shows as 1, so a living unit never reads 0. max must be non-zero
      // for the bar ratio.
      Fraction.nonLocalizedText = string.Format ("{0:0}/{1:0}", cur >= 1 ? cur : 1, max);
    }
  }
}
