/*
 * Base class for HUD plates that follow a world point. On each LateUpdate the subclass supplies a
 * world position, which is mapped into the plates UI camera and scaled by depth and by the player
 * camera's field of view. A null position, or a point the camera cannot see, gives zero scale. The
 * tuning ranges are read from the reference in Awake; Init and Reset only toggle the object.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
    public abstract class WorldPlate : MonoBehaviour
    {
        float _minDistance;
        float _maxDistance;
        float _minDistanceMultiplyer;
        float _maxDistanceMultiplyer;
        float _minFov;
        float _maxFov;
        float _minFovMultiplyer;
        float _maxFovMultiplyer;

        /// <summary>
        /// Return null to collapse the plate for this frame.
        /// </summary>
        protected abstract Vector3? GetWorldPosition();

        protected virtual void OnLateUpdate(bool visible) {}

        protected virtual void Awake()
        {
            _minDistance              = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance");
            _maxDistance              = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance");
            _minDistanceMultiplyer    = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_distance_multiplyer");
            _maxDistanceMultiplyer    = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_distance_multiplyer");

            _minFov                   = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov");
            _maxFov                   = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov");
            _minFovMultiplyer         = RefUtils.GetFloat(Env.play.reference, "unit_plate_min_fov_multiplyer");
            _maxFovMultiplyer         = RefUtils.GetFloat(Env.play.reference, "unit_plate_max_fov_multiplyer");
        }

        protected virtual void LateUpdate()
        {
            Camera platesUICamera    = HUDController.PlatesUICamera;
            Vector3? pos3d           = GetWorldPosition();
            if (pos3d != null)
            {
                float depth;
                bool  seesPosition;
                var pos              = Utils.TransformCoordFromMainCameraSpace(platesUICamera, pos3d.Value, out depth, out seesPosition);
                var defaultFov       = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;

                transform.position   = pos;
                // When the point is not seen, a scale of 0 hides the plate while its position is
                // still updated.
                float scale          = (!seesPosition ? 0 : GetScale(depth, defaultFov));
                transform.localScale = scale * Vector3.one;
            }
            else
            {
                transform.localScale = Vector3.zero;
            }

            OnLateUpdate(true);
        }

        void OnDestroy() {}

        public virtual void Init()
        {
            gameObject.SetActive(true);
        }

        public virtual void Reset()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Product of two multipliers, each lerped by where its value lies in its range. For
        /// example, a distance range of 10–30, a distance of 20 and multipliers 1 and 0.5 give d =
        /// 0.5 and a factor of 0.75. Mathf.Lerp clamps d, so beyond the max distance the factor
        /// stays at the max multiplier.
        /// </summary>
        float GetScale(float distance, float fov)
        {
            float scale = 1.0f;

            float d     = NormalizeValue(_minDistance, _maxDistance, distance);
            scale *= Mathf.Lerp(_minDistanceMultiplyer, _maxDistanceMultiplyer, d);

            float f     = NormalizeValue(_minFov, _maxFov, fov);
            scale *= Mathf.Lerp(_minFovMultiplyer, _maxFovMultiplyer, f);

            return scale;
        }

        /// <summary>
        /// Gives 0 at min and 1 at max, and values outside 0..1 outside the range. The Lerp calls
        /// in GetScale clamp those.
        /// </summary>
        static float NormalizeValue(float min, float max, float val)
        {
            return (val - min) / (max - min);
        }
    }
}
