/*
 * Root-motion control split into two independent axes: horizontal XZ movement comes from the
 * animation, a trajectory or a fixed point, and vertical Y from the animation, physics or a
 * trajectory. Each Set method picks the mode for one axis, and ModeXZ and ModeY report the current
 * choices using the two enums below.
 */
using System;
using UnityEngine;

public interface IRootMotion
{
    RootMotionModeXZ ModeXZ { get; }

    RootMotionModeY ModeY { get; }

    Vector3 position { get; }

    Vector3 direction { get; }

    float GetDistanceToTarget();

    void SetXZModeAnimation();

    /// <summary>
    /// Trajectory overloads report completion through an Action&lt;bool&gt;; the others add a
    /// targeter, target direction, time or MatchTargetCurve weighting.
    /// </summary>
    void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished);

    void SetXZModeTrajectory(Vector3[] trajectoryPoints, Func<Vector3> targeter, Action<bool> onFinished);

    void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, bool projectDeltaToTrajectory, Func<Vector3> targeter, float matchRotationDistance, Vector3 targetDirection);

    void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, float time);

    void SetXZModeTrajectory(Vector3[] trajectoryPoints, Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve);

    void SetXZModeTrajectory(Action<bool> onFinished, Vector3 targetDirection, MatchTargetCurve weightCurve);

    void SetXZModeFixedPoint(Vector3 point);

    void SetXZModeFixedPoint(Vector3 point, Quaternion orientation);

    void SetYModeAnimation();

    void SetYModePhysics();

    void SetYModeTrajectory();
}

public enum RootMotionModeXZ
{
    ByAnimation = 0,
    ByTrajectory = 1,
    ByFixedPoint = 2,
}

public enum RootMotionModeY
{
    ByAnimation = 0,
    ByPhysics = 1,
    ByTrajectory = 2,
}
