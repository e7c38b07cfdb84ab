using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// Animates widget color
  /// </summary>
  [AddComponentMenu("NGUI/Animation/Color")]
  public class UIAnimationColor : UIAnimation
  {
    /// <summary>
    /// Optional widget to animate.
    /// If not set tries to use widget at this GameObject
    /// </summary>
    public GameObject target;
    
    /// <summary>
    /// Start color value
    /// </summary>
    public Color from = Color.white;

    /// <summary>
    /// End color
    /// </summary>
    public Color to = Color.white;

    /// <summary>
    /// Restore original color on stop
    /// </summary>
    public bool restoreOriginalColor;
    
    private Color _originalColor;
    private UIWidget _widget;

    /// <summary>
    /// Setups the animation
    /// </summary>
    /// <param name="from">Source color value</param>
    /// <param name="to">Destination color value</param>
    /// <param name="delay">Delay before animation start seconds</param>
    /// <param name="duration">Duration of animation in seconds</param>
    /// <param name="easingType">Easing mode</param>
    public UIAnimationColor Setup(Color from, Color to, float delay, float duration, 
      Interpolators.EasingType easingType)
    {
      this.from = from;
      this.to = to;

      return Setup(delay, duration, easingType) as UIAnimationColor;
    }

    protected override void OnPlay()
    {
      // The widget is resolved at each play; a target is searched through its children, otherwise
      // only this object.
      _widget = target != null ? 
        target.GetComponentInChildren<UIWidget>() : 
        gameObject.GetComponent<UIWidget>();

      if (_widget != null)
      {
        _originalColor = _widget.color;
      }
    }

    protected override void OnUpdate(float factor)
    {
      if (_widget == null)
        return;

      // When the widget crosses the near-invisible threshold in either direction, hasChanged is
      // set on its transform.
      var prev = _widget.finalAlpha > 0.001f;
      
      _widget.color = Color.Lerp(from, to, factor);

      var post = _widget.finalAlpha > 0.001f;

      if (prev != post)
        _widget.cachedTransform.hasChanged = true;
    }

    protected override void OnStop()
    {
      if (_widget != null && restoreOriginalColor)
      {
        _widget.color = _originalColor;
      }
    }
  }
}
