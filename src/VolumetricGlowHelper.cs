/*
 * Each render, hands the glow material an inverse view-projection matrix built from the current
 * camera.
 */
using UnityEngine;
 
[ExecuteInEditMode]
class VolumetricGlowHelper : MonoBehaviour
{
	internal Material glowMeshMaterial;
	
	void OnWillRenderObject() 
	{
        Camera cam = Camera.current;
		glowMeshMaterial.SetMatrix("UNITY_MATRIX_I_VP", cam.cameraToWorldMatrix * GL.GetGPUProjectionMatrix(cam.projectionMatrix, false).inverse);
	}
}
