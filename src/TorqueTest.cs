/*
 * While boundKey is held, each physics step applies a continuous torque about world up, scaled by
 * magnitude.
 */
using UnityEngine;

public class TorqueTest : MonoBehaviour {

	public KeyCode boundKey;
	public float magnitude = 1f;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void FixedUpdate ()
	{
		if(Input.GetKey(boundKey))
		{
			rigidbody.AddTorque(Vector3.up * magnitude, ForceMode.Force);
		}
	}
}
