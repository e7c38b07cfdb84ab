using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// An animation for UIWidget alpha
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Alpha")]
  public class UIAnimationAlpha : UIAnimation
  {
    /// <summary>
    /// Source alpha value
    /// </summary>
    public float from = 0;

    /// <summary>
    /// Target alpha value
    /// </summary>
    public float to = 1;

    /// <summary>
    /// Also sets the alpha of the widgets below this object
    /// </summary>
    public bool animateChildren = false;

    private UIWidget[] _widgets;

    /// <summary>
    /// Setups the animation, starting from the widget's current alpha
    /// </summary>
    public UIAnimationAlpha Setup(float to, float delay, float duration,
      Interpolators.EasingType easingType)
    {
      UIWidget widget = gameObject.GetComponent<UIWidget>();
      return Setup(widget == null ? from : widget.alpha, to, delay, duration, easingType);
    }

    /// <summary>
    /// Setups the animation
    /// </summary>
    public UIAnimationAlpha Setup(float from, float to, float delay,
      float duration, Interpolators.EasingType easingType)
    {
      this.from = from;
      this.to = to;

      return Setup(delay, duration, easingType) as UIAnimationAlpha;
    }

    protected override void OnPlay()
    {
      // The widgets are gathered at play time, so children added since the last play are
      // animated too.
      _widgets = animateChildren ? gameObject.GetComponentsInChildren<UIWidget>(true) : gameObject.GetComponents<UIWidget>();
    }

    protected override void OnUpdate(float factor)
    {
      float value = Mathf.Clamp01(Mathf.Lerp(from, to, factor));

      if (_widgets != null)
      {
        foreach (UIWidget widget in _widgets)
        {
          widget.alpha = value;
        }
      }
    }
  }
}
