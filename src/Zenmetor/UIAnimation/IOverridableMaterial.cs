/*
 * Lets code swap a widget's render material and read the material actually drawn.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation {
    public interface IOverridableMaterial {
        Material overrideMaterial { get; set; }
        Material material { get; set; }
        Material dynamicMaterial { get; }
    }
}
