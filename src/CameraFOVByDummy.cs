using UnityEngine;



public class CameraFOVByDummy : MonoBehaviour
{
	public Camera mainCamera;
	public Transform fovDummy;


	// Update is called once per frame
	private void Update ()
	{
		if ( mainCamera != null && fovDummy != null )
		{
			// Runs every frame while both references are set. A local x of -0.01 gives 0.8
			// radians, about 45.8 degrees.
			mainCamera.fieldOfView = -(80.0f * fovDummy.localPosition.x) * Mathf.Rad2Deg;
		}
	}
}
