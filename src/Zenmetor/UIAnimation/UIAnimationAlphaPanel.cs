using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// An animation for UIPanel alpha
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Alpha Panel")]
  public class UIAnimationAlphaPanel : UIAnimation
  {
    /// <summary>
    /// Source alpha value
    /// </summary>
    public float from = 0;

    /// <summary>
    /// Multiplies the original alpha by the animated value
    /// </summary>
    public bool multiplyOriginal = false;

    /// <summary>
    /// Target alpha value
    /// </summary>
    public float to = 1;

    private UIPanel _panel;
    /// <summary>
    /// Animating target
    /// </summary>
    public UIPanel panel
    {
      get
      {
        if (_panel == null)
        {
          _panel = gameObject.GetComponent<UIPanel>();
        }
        return _panel;
      }
    }

    private float _original;

    /// <summary>
    /// Setups the animation
    /// </summary>
    /// <param name="to">Target alpha value</param>
    /// <param name="delay">Delay before start</param>
    /// <param name="duration">Duration of animation</param>
    /// <param name="easingType">Interpolation type</param>
    public UIAnimationAlphaPanel Setup(float to, float delay, float duration,
      Interpolators.EasingType easingType)
    {
      // Starts from the panel's current alpha when a panel exists, otherwise from the stored from
      // value.
      return Setup(panel == null ? from : panel.alpha, to, delay, duration, easingType);
    }

    /// <summary>
    /// Setups the animation
    /// </summary>
    /// <param name="from">Source alpha value</param>
    /// <param name="to">Target alpha value</param>
    /// <param name="delay">Delay before start</param>
    /// <param name="duration">Duration of animation</param>
    /// <param name="easingType">Interpolation type</param>
    public UIAnimationAlphaPanel Setup(float from, float to, float delay,
      float duration, Interpolators.EasingType easingType)
    {
      this.from = from;
      this.to = to;

      return Setup(delay, duration, easingType) as UIAnimationAlphaPanel;
    }

    protected override void OnPlay()
    {
      if (panel != null)
      {
        // The alpha at play time is captured as the base for multiplyOriginal.
        _original = panel.alpha;
      }
    }

    protected override void OnUpdate(float factor)
    {
      // Clamped to 0..1 even if from, to or factor leave that range; e.g. from 0, to 2, factor
      // 0.75 gives 1.
      float value = Mathf.Clamp01(Mathf.Lerp(from, to, factor));

      // Reads the cached field, so it relies on OnPlay having called the panel getter first.
      if (_panel != null)
      {
        _panel.alpha = multiplyOriginal ? _original*value : value;
      }
    }
  }
}
