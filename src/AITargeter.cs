/*
 * Turns a target position into a wobbling aim point for an AI shooter. Update stores the aimed-at
 * position and shifts it sideways and up or down by time-based noise that grows with horizontal
 * distance. targeterFunc returns a delegate that reads the latest stored point, so Update should
 * run before each read.
 */
using UnityEngine;
using System;

public class AITargeter {
	private Vector3 _target;
	private float _seed;
	
	public AITargeter() {
		// A random phase added to Time.time, so each instance's noise follows its own curve.
		_seed = UnityEngine.Random.Range (0f, 100f);
	}

	public Func<Vector3> targeterFunc{
		get { return new Func<Vector3>(()=>{ return _target; }); }
	}

	public void Update(Vector3 aimingPosition, Vector3 aiPosition) {
		_target = aimingPosition;
		Vector3 distancePositionsVector = aimingPosition - aiPosition;
		
		// Crossing up with the to-target vector gives a horizontal sideways axis; it does not
		// depend on the vertical offset.
		Vector3 perpendicularVectorDistToVertical = Vector3.Cross(Vector3.up, distancePositionsVector).normalized;
		
		distancePositionsVector.y = 0f;
		
		float distance = distancePositionsVector.magnitude;
		
		// Lerp clamps its fraction to 0..1. For example, at 9 units the fraction is (9-3)/12 =
		// 0.5, giving 0.875 sideways, and from 10 units the vertical noise reaches 3.
		float maxHorizontalNoise = Mathf.Lerp(0.25f, 1.5f, (distance - 3f) / 12f);
		float maxVerticalNoise = Mathf.Lerp(0f, 3f, (distance - 5f) / 5f);
		
		float seededTime = Time.time + _seed;
		float horizontalNoise = maxHorizontalNoise * Mathf.Abs(Mathf.Sin(seededTime*0.5f)) * Mathf.Cos(seededTime);
		// The product of absolute sine and cosine lies in 0..1, so the vertical offset ranges from
		// +0.2 to -0.6 times its maximum.
		float verticalNoise = (maxVerticalNoise * 0.2f) - (0.8f * maxVerticalNoise * Mathf.Abs(Mathf.Cos(seededTime*0.5f)) * Mathf.Abs(Mathf.Sin(seededTime*1.2f)));
		
		//perpendicularVectorDistToVertical perpendicular to distPos
		_target += (perpendicularVectorDistToVertical * horizontalNoise);
		_target += (Vector3.up * verticalNoise);
	}
}
