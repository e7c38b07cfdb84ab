/*
 * Once on Awake, stretches the attached UIPanel's clip region width and/or height to the values
 * from Utils.GetWidth and Utils.GetHeight, leaving the other fields unchanged.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIPanel))]
    public class ClipRangeStretcher : MonoBehaviour
    {
        public bool Horizontal;
        public bool Vertical;

        void Awake()
        {
            UIPanel panel = GetComponent<UIPanel>();

            Vector4 region = panel.baseClipRegion;
            if (Horizontal)
                region.z = Utils.GetWidth();
            if (Vertical)
                region.w = Utils.GetHeight();

            panel.baseClipRegion = region;
        }
    }
}
