using UnityEngine;
using System.Reflection;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// A custom value setter. Sets a named value by its reflection type
  /// Note: it is pretty slow.
  /// </summary>
  public abstract class UIAnimationCustomField<Type> : UIAnimation where Type : struct
  {
    /// <summary>
    /// Optional target to animate
    /// </summary>
    public Component         component;

    /// <summary>
    /// Field that receives set value
    /// </summary>
    public string            field;

    /// <summary>
    /// Source value
    /// </summary>
    public Type              from;

    /// <summary>
    /// Target value
    /// </summary>
    public Type              to;


    /// <summary>
    /// Setups the animation
    /// </summary>
    /// <param name="to">Target animated value</param>
    /// <param name="delay">Delay before start</param>
    /// <param name="duration">Duration of animation</param>
    /// <param name="easingType">Interpolation type</param>
    public UIAnimationCustomField<Type> Setup(Component component, string field, Type from, Type to, float delay, float duration,
      Interpolators.EasingType easingType)
    {
      this.component = component;
      this.field = field;
      this.from = from;
      this.to = to;

      return Setup(delay, duration, easingType) as UIAnimationCustomField<Type>;
    }

    protected override void OnPlay()
    {
      _propertyInfo = null;
      _fieldInfo = null;

      // A property of that name wins over a field of the same name; a missing name updates
      // nothing.
      if (component != null)
      {
        _propertyInfo = component.GetType().GetProperty(field);
        _fieldInfo = component.GetType().GetField(field);
      }
    }

    protected override void OnUpdate(float factor)
    {
      var val = GetValue(from, to, factor);

      if (_propertyInfo != null)
      {
        _propertyInfo.SetValue(component, val, null);
      }
      else if (_fieldInfo != null)
      {
        _fieldInfo.SetValue(component, val);
      }
    }

    /// <summary>
    /// Interpolates value between from and to
    /// </summary>
    protected abstract Type GetValue(Type from, Type to, float factor);

    PropertyInfo _propertyInfo;
    FieldInfo _fieldInfo;
  }
}
