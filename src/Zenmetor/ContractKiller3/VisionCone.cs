/*
 * Tests whether a point lies inside a flat, forward-facing vision area on the XZ plane, limited by
 * a distance and an angle whose edges are shifted outward by a base width. SetVisibleParameters
 * must run first: it precomputes the squared range, the half-angle cosine and the edge slope that
 * IsPointInCone reads. The object's own position and forward direction give the cone's apex and
 * facing; height differences are ignored.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VisionCone : MonoBehaviour
    {
        private const string OBJECT_NAME = @"WatchingTransform";

        private float _visibleDistanceSqr;
        private float _visibleHalfAngleCos;
        private float _accessoryAngleTan;
        private float _visibleBaseWidth;

        private Color _debugMeshColor;
        private float _debugMeshDistance;
        private float _debugMeshAngle;

        public static VisionCone Create()
        {
            // The new object is created with default placement, so the caller sets its parent and
            // pose.
            var obj = new GameObject(OBJECT_NAME);            
            return obj.AddComponent<VisionCone>();
        }

        public void SetVisibleParameters(float distance, float baseWidth, float angle, Color col)
        {
            _visibleHalfAngleCos = Mathf.Cos(0.5f * angle * Mathf.Deg2Rad);
            _visibleDistanceSqr = distance * distance;
            _visibleBaseWidth = 0.5f * baseWidth;
            float visibleAngleSin = Mathf.Sin(0.5f * angle * Mathf.Deg2Rad);
            // Slope of the widened edges. For distance 10, baseWidth 2 and angle 90: cos = sin ≈
            // 0.7071 and 1/10 = 0.1, so 0.7071 / 0.6071 ≈ 1.165.
            _accessoryAngleTan = _visibleHalfAngleCos / (visibleAngleSin - _visibleBaseWidth / distance);

            // For Debug mesh
            _debugMeshColor = col;
            _debugMeshDistance = distance;
            _debugMeshAngle = angle;
        }

        public bool IsPointInCone(Vector3 target)
        { 
            Vector3 dir = target - this.transform.position;
            // Flattening the direction makes the test two-dimensional, so a target above or below
            // still counts.
            dir.y = 0;
            
            // Squared lengths are compared, so no square root is needed.
            if (dir.sqrMagnitude > _visibleDistanceSqr)
            {
                return false;
            }
            
            float cos = 0;
            Vector3 forward = new Vector3(transform.forward.x, 0, transform.forward.z);
            cos = Vector3.Dot(forward.normalized, dir.normalized);

            // A negative cosine means the point is behind the facing.
            if (cos < 0)
            {
                return false;
            }

            // Points outside the pure angle may still lie inside the widened edges. The tests use
            // dir relative to the facing.
            if (cos < _visibleHalfAngleCos)
            {
                Vector3 facing = forward.normalized;
                // localX is the sideways offset and localZ the forward distance in the cone's own
                // frame; facing (0,0,1) gives localX = dir.x and localZ = dir.z.
                float localX = facing.z * dir.x - facing.x * dir.z;
                float localZ = facing.x * dir.x + facing.z * dir.z;
                // Rejects points beyond the right edge. With slope 1.165 and half base 1, point
                // (2, 1) fails because 1.165 > 1, while (2, 1.2) passes.
                if (_accessoryAngleTan * (localX - _visibleBaseWidth) > localZ)
                {
                    return false;
                }
                // Mirror test for the left edge at localX = -half base.
                if (-_accessoryAngleTan * (localX + _visibleBaseWidth) > localZ)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
