using UnityEngine;

namespace Zenmetor.UIAnimation
{
    /// <summary>
    /// Asks the inspector to draw a vector field on one line. It has no effect at runtime.
    /// </summary>
    public class CompactAttribute : PropertyAttribute
    {
    }
}
