/*
 * Queries on a path: stepping along it, nearest points, side tests, tangents, and conversion
 * between arc length and position.
 */
using UnityEngine;

public interface ITrajectoryMover
{
    /// <summary>
    /// Returns the new position and passes the path tangent there back through the out parameter.
    /// </summary>
    Vector3 MoveTo(Vector3 point, float deltaDist, out Vector3 tangent);

    Vector3 GetNearestPoint(Vector3 point);

    bool InstersectSegmentYProjection(Vector3 SegmentStartPoint, Vector3 SegmentEndPoint, ref Vector3 chosenPoint);

    bool PointLeftward(Vector3 point);

    bool PointRightward(Vector3 point);

    Vector3 Tangent(Vector3 point);

    Vector3 Start { get; }

    Vector3 End { get; }

    float Length { get; }

    Vector3 PointAtLength(float length, out Vector3 tangent);

    float LengthAtPoint(Vector3 Point);

    float LengthPointToPoint(Vector3 start, Vector3 end);

    bool Intersect(Plane plane, out Vector3 point);
}
