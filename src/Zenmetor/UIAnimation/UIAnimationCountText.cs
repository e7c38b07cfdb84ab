using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// This animation transits integer value to a new one and formats output
  /// as integer or any other format.
  /// </summary>
  public class UIAnimationCountText : UIAnimation
  {
    /// <summary>
    /// Starting value
    /// </summary>
    public float from = 0;

    /// <summary>
    /// Destination value
    /// </summary>
    public float to = 0;

    /// <summary>
    /// If you want to round "to" and "from" values
    /// </summary>
    public bool round = false;

    /// <summary>
    /// Optional formating of floating value displayed by current animation.
    /// </summary>
    public Func<float, string> formatter;

    /// <summary>
    /// Setup the text counter animation
    /// </summary>
    /// <param name="from">starting value</param>
    /// <param name="to">destination value</param>
    /// <param name="delayBeforeStart">pause before starting</param>
    /// <param name="duration">duration of animation</param>
    /// <param name="easingType">interpolation type</param>
    public UIAnimationCountText Setup(float from, float to, float delayBeforeStart,
      float duration, Interpolators.EasingType easingType)
    {
      // Passing null clears any earlier formatter.
      return Setup(from, to, delayBeforeStart, duration, easingType, null);
    }

    /// <summary>
    /// Setup the text counter animation
    /// </summary>
    /// <param name="from">starting value</param>
    /// <param name="to">destination value</param>
    /// <param name="delayBeforeStart">pause before starting</param>
    /// <param name="duration">duration of animation</param>
    /// <param name="easingType">interpolation type</param>
    /// <param name="formatter">value formatting</param>
    public UIAnimationCountText Setup(float from, float to, float delayBeforeStart,
      float duration, Interpolators.EasingType easingType, Func<float, string> formatter)
    {
      this.from = from;
      this.to = to;
      this.formatter = formatter;
      this.delayBeforeStart = delayBeforeStart;
      // Delay goes to delayBeforeStart directly and zero is passed as the base delay.
      return Setup(0, duration, easingType) as UIAnimationCountText;
    }

    protected override void OnStop()
    {
      base.OnStop();

      // Stopping always writes the final value, so the label shows "to" even when cut short.
      OnUpdate(1);
    }

    private UILabel _label;
    private LabelLocalization _labelLocalization;

    protected override void OnPlay()
    {
      _label = GetComponent<UILabel>();
      _labelLocalization = GetComponent<LabelLocalization>();

      // Clears the text at start so no previous value shows before the first update.
      string originalText = null;

      if (_labelLocalization != null)
      {
        _labelLocalization.nonLocalizedText = originalText;
      }
      else if (_label != null)
      {
        _label.text = originalText;
      }
    }

    protected override void OnUpdate(float factor)
    {
      factor = Mathf.Clamp01(factor);

      float current = Mathf.Lerp(from, to, factor);

      // Rounds the interpolated value, not just the ends; e.g. 0 to 10 at factor 0.46 shows 5.
      if (round) current = Mathf.Round(current);

      string text = null;

      if (formatter != null)
      {
        text = formatter(current);
      }
      else
      {
        // The cast cannot change an already rounded value; the unrounded branch uses
        // current-culture formatting.
        text = round ? ((int) current).ToString() : current.ToString();
      }

      if (_labelLocalization != null)
      {
        _labelLocalization.nonLocalizedText = text;
      }
      else if (_label != null)
      {
        _label.text = text;
      }
    }
  }
}
