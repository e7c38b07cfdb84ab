/*
 * Sets the attached camera's vertical field of view from a horizontal FOV read from the game
 * rules, converting with the screen aspect ratio. The result is cached in a static field on the
 * first Awake, so later cameras reuse it and Value exposes it; zero means not yet computed.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;


namespace Zenmetor.ContractKiller3
{
	using Zenmetor.ContractKiller3.Model;

	using UnityEngine;


	[RequireComponent(typeof(Camera))]
	public class CameraFOV : MonoBehaviour
	{
        private static float _verticalFOV = 0.0f;
        private const string HFOV_PARAMETER_NAME = "horizontal_fov";

        public static float Value
        {
            get
            {
                return _verticalFOV;
            }
        }

		private void Awake()
        {
            if( _verticalFOV == 0.0f) {
                // get hFov from rules
                var hFOV = RefUtils.GetFloat(Env.play.reference, HFOV_PARAMETER_NAME);

                _verticalFOV = HFOV_to_VFOV(hFOV);
            }

            camera.fieldOfView = _verticalFOV;
        }

        // for reference: http://www.researchgate.net/post/How_can_I_convert_a_horizontal_FOV_to_a_vertical_FOV
        private static float HFOV_to_VFOV(float hFOV)
        {
            // Keeps horizontal coverage fixed with vFOV = 2·atan(tan(hFOV/2)/aspect); for example,
            // 90° at 16:9 gives about 58.7°.
            float aspect = (float)Screen.width/(float)Screen.height;

            const float deg2rad = (2*Mathf.PI)/360;
            float hFOVrad = deg2rad * hFOV;
            float vFOVrad = 2 * Mathf.Atan(Mathf.Tan(hFOVrad / 2) / aspect);
            float vFov = vFOVrad * (180 / Mathf.PI);

            return vFov;       
        }
	}
}
