using UnityEngine;

/// <summary>
/// A movement taken from an animation (an asset under Resources/MatchTargeting): how far it
/// carries the root and how much it turns it, with the share of each over the normalized time.
/// </summary>
public class MatchTargetCurve : ScriptableObject
{
	public float timeLength;

	public float requiredDistanceToCover;

	public float requiredRotationAngle;

	public AnimationCurve curveTransition;

	public AnimationCurve curveRotation;
}
