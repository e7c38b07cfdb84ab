/*
 * Measures and walks a path of straight legs through the given points. The constructor stores the
 * running length at each point. Every lookup by position first projects the position onto its
 * nearest leg to get a length, and PointAtLength turns a length back into a point and leg
 * direction. At least one point is needed.
 */
using UnityEngine;

/// <summary>
/// A path made of straight legs through the given points. Lengths are measured along the path
/// from its start; a point off the path is taken at its nearest point on it. Left and right are
/// seen looking along the path, on the ground (XZ) plane.
/// </summary>
public class PolylineMover : ITrajectoryMover
{
    private readonly Vector3[] _points;
    private readonly float[] _lengths;

    public PolylineMover(Vector3[] points)
    {
        _points = points;
        // These are running lengths: for points (0,0,0), (3,0,0) and (3,0,4) this gives 0, 3 and
        // 7.
        _lengths = new float[points.Length];
        for (int i = 1; i < points.Length; i++)
            _lengths[i] = _lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
    }

    public Vector3 Start { get { return _points[0]; } }

    public Vector3 End { get { return _points[_points.Length - 1]; } }

    public float Length { get { return _lengths[_lengths.Length - 1]; } }

    public Vector3 PointAtLength(float length, out Vector3 tangent)
    {
        // Lengths out of range land on the ends, so moves stop at the start or the end.
        length = Mathf.Clamp(length, 0f, Length);
        int segment = 0;
        // Picks the first leg whose end lies at or past length, so at a joint the earlier leg is
        // kept. With the points above, length 3 stays on leg 0, and length 5 moves to leg 1,
        // giving (3,0,2).
        while (segment < _points.Length - 2 && _lengths[segment + 1] < length)
            segment++;
        tangent = SegmentDirection(segment);
        // A single point has no leg: the tangent is zero and the point itself is returned.
        if (_points.Length < 2)
            return _points[0];
        return _points[segment] + tangent * (length - _lengths[segment]);
    }

    public float LengthAtPoint(Vector3 point)
    {
        float length;
        Nearest(point, out length);
        return length;
    }

    public float LengthPointToPoint(Vector3 start, Vector3 end)
    {
        // Negative when end projects before start.
        return LengthAtPoint(end) - LengthAtPoint(start);
    }

    public Vector3 GetNearestPoint(Vector3 point)
    {
        float length;
        return Nearest(point, out length);
    }

    public Vector3 MoveTo(Vector3 point, float deltaDist, out Vector3 tangent)
    {
        return PointAtLength(LengthAtPoint(point) + deltaDist, out tangent);
    }

    public Vector3 Tangent(Vector3 point)
    {
        Vector3 tangent;
        PointAtLength(LengthAtPoint(point), out tangent);
        return tangent;
    }

    public bool PointLeftward(Vector3 point)
    {
        return Side(point) < 0f;
    }

    public bool PointRightward(Vector3 point)
    {
        return Side(point) > 0f;
    }

    /// <summary>
    /// The first leg (from the start) that the segment crosses when both are seen from above
    /// gives the crossing point on the path.
    /// </summary>
    public bool InstersectSegmentYProjection(Vector3 SegmentStartPoint, Vector3 SegmentEndPoint, ref Vector3 chosenPoint)
    {
        for (int i = 0; i < _points.Length - 1; i++)
        {
            Vector3 a = _points[i];
            Vector3 b = _points[i + 1];
            // Only x and z are used: a is the leg's direction and s the segment's direction on the
            // ground plane.
            float ax = b.x - a.x, az = b.z - a.z;
            float sx = SegmentEndPoint.x - SegmentStartPoint.x, sz = SegmentEndPoint.z - SegmentStartPoint.z;
            float denominator = ax * sz - az * sx;
            // Parallel or zero-length pieces have no single crossing and are skipped.
            if (Mathf.Abs(denominator) < 1e-6f)
                continue;
            float dx = SegmentStartPoint.x - a.x, dz = SegmentStartPoint.z - a.z;
            // t is the fraction along the leg and u the fraction along the segment; both must lie
            // in 0..1 for the pieces to meet.
            float t = (dx * sz - dz * sx) / denominator;
            float u = (dx * az - dz * ax) / denominator;
            if (t >= 0f && t <= 1f && u >= 0f && u <= 1f)
            {
                // The point takes the leg's height, not the segment's. chosenPoint is left
                // unchanged when nothing crosses.
                chosenPoint = Vector3.Lerp(a, b, t);
                return true;
            }
        }
        return false;
    }

    public bool Intersect(Plane plane, out Vector3 point)
    {
        for (int i = 0; i < _points.Length - 1; i++)
        {
            float da = Vector3.Dot(plane.normal, _points[i]) + plane.distance;
            float db = Vector3.Dot(plane.normal, _points[i + 1]) + plane.distance;
            // da and db are the signed distances of the leg's ends from the plane. A zero or a
            // sign change means the leg touches or crosses the plane.
            if (da == 0f || da * db < 0f || db == 0f)
            {
                // This is the fraction where the distance reaches zero; for example, da 2 and db
                // -1 give 2/3. With both ends on the plane it gives the leg start.
                float t = da == db ? 0f : da / (da - db);
                point = Vector3.Lerp(_points[i], _points[i + 1], t);
                return true;
            }
        }
        point = Vector3.zero;
        return false;
    }

    private Vector3 SegmentDirection(int segment)
    {
        if (_points.Length < 2)
            return Vector3.zero;
        return (_points[segment + 1] - _points[segment]).normalized;
    }

    private Vector3 Nearest(Vector3 point, out float length)
    {
        Vector3 best = _points[0];
        length = 0f;
        float bestDistance = float.MaxValue;
        for (int i = 0; i < _points.Length - 1; i++)
        {
            Vector3 a = _points[i];
            Vector3 ab = _points[i + 1] - a;
            float segmentLength = ab.magnitude;
            // Projects point onto the leg, clamped to its ends. For example, (5,0,1) against leg 1
            // of the path above gives along 1 and candidate (3,0,1), at length 4.
            float along = segmentLength > 0f ? Mathf.Clamp(Vector3.Dot(point - a, ab / segmentLength), 0f, segmentLength) : 0f;
            Vector3 candidate = segmentLength > 0f ? a + ab / segmentLength * along : a;
            float distance = (point - candidate).sqrMagnitude;
            // Strict less-than keeps the earliest leg on ties.
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = candidate;
                length = _lengths[i] + along;
            }
        }
        return best;
    }

    /// <summary>
    /// Negative on the left of the path, positive on its right.
    /// </summary>
    private float Side(Vector3 point)
    {
        Vector3 nearest = GetNearestPoint(point);
        Vector3 tangent = Tangent(point);
        // The y of the cross product is positive when the offset points right of the tangent; for
        // example, tangent (0,0,1) and offset (1,0,0) give 1. A point on the path gives 0 and
        // counts as neither side.
        return Vector3.Cross(tangent, point - nearest).y;
    }
}
