/*
 * This component places the object at a scaled copy of OffsetOwner's local position, recomputed in
 * LateUpdate only when that position has changed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ParallaxDrag : MonoBehaviour
    {
        public Transform OffsetOwner;
        public float Ratio;

        private Vector3 _offset = new Vector3();

        private void LateUpdate()
        {
            if (OffsetOwner.transform.localPosition != _offset)
            {
                _offset = OffsetOwner.transform.localPosition;

                float ratio = Ratio;
                // A child already moves with its parent, so one is subtracted from Ratio. For
                // example, Ratio 0.3 becomes -0.7, and the net motion stays 0.3 of the owner's
                // offset.
                if (transform.IsChildOf(OffsetOwner.transform)) --ratio;

                Vector3 newPos = transform.localPosition;
                newPos = OffsetOwner.localPosition * ratio;
                transform.localPosition = newPos;
            }
        }
    }
}
