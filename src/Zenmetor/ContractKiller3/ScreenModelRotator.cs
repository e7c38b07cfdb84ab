/*
 * Rotates a screen's 3D model around the vertical axis as the user drags horizontally, and keeps
 * it coasting after release. OnPress and OnDrag record the drag direction and speed. While nothing
 * is pressed, Update eases that speed toward zero and keeps turning RotationPivot in the last
 * direction. RefreshModel swaps the displayed model, placing either a named inner pivot or the
 * whole instance under RotationPivot.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Helper class, that allows to rotate related to screen model.
    /// Use <see cref="ModelRotationPivotName"/>, to set up what object to rotate.
    /// Use <see cref="DragRotateSpeedY"/> and <see cref="DragRotateSpeedX"/>, to set up.
    /// </summary>
    public class ScreenModelRotator : MonoBehaviour
    {
        /// <summary>
        /// Name of the pivot inside the model prefab when spinning will be applied.
        /// </summary>
        public string ModelRotationPivotName = "ModelParent";
        public float DragRotateSpeedY = 1.0f;
        /// <summary>
        /// Multiplies the horizontal drag delta before clamping.
        /// </summary>
        public float DragRotateSpeedX = 1.0f;
        /// <summary>
        /// Caps rotation per drag event at MaxDragRotateSpeedX * deltaTime degrees; at 60 fps that
        /// is 12 / 60 = 0.2 degrees.
        /// </summary>
        public float MaxDragRotateSpeedX = 12.0f;
        public Transform RotationPivot;

        private float _stopAcceleration;
        private bool _pressed;
        private float _lastRotateSpeed;
        private float _lastTouchSign;
        private float _lastTouchTime;

        private void Awake()
        {
            // Decay rate comes from reference data and defaults to 5; larger values stop the
            // coasting sooner.
            _stopAcceleration = RefUtils.GetFloatOrDefault(Env.play.reference, "model_rotation_stop_acceleration_speed", 5.0f);
            _pressed = false;
            // The speed starts at 0, so Update applies no rotation until a drag has set it.
            _lastTouchSign = -1f;
            _lastRotateSpeed = 0;
        }

        private void Update()
        {
            if (!_pressed)
            {
                // Each frame the speed moves toward 0 by the fraction stopAcceleration *
                // deltaTime, which Lerp clamps to 1. With 5 and a deltaTime of 0.02 the fraction
                // is 0.1, so 90% of the speed is kept each frame.
                _lastRotateSpeed = Mathf.Lerp(_lastRotateSpeed, 0f, _stopAcceleration * Time.deltaTime);
                float rotateDelta = _lastTouchSign * _lastRotateSpeed * Time.deltaTime;
                RotationPivot.Rotate(Vector3.up, rotateDelta);
            }
        }

        public void RefreshModel(string modelPath)
        {
            // Old children are destroyed and the rotation reset before loading, so each new model
            // starts from the identity rotation.
            Clear();
            ResetRotation();
            var modelGO = Utils.LoadAndInstantiate(modelPath);

            Utils.PlaceUnder(GetModelRotationPivot(modelGO), RotationPivot);

            // If only an inner pivot was moved, destroy the leftover container
            if (modelGO.transform.parent != RotationPivot)
            {
                Destroy(modelGO);
            }
        }

        public void ResetRotation()
        {
            RotationPivot.localRotation = Quaternion.identity;
        }

        public void Clear()
        {
            RotationPivot.DestroyChildren();
        }

        /// <summary>
        /// A press zeroes the coasting speed, which stops any spin, and starts the timer OnDrag
        /// uses to measure speed.
        /// </summary>
        private void OnPress(bool isPressed)
        {
            _pressed = isPressed;

            if (_pressed)
            {
                _lastTouchTime = Time.time;
                _lastRotateSpeed = 0;
            }
        }

        private void OnDrag(Vector2 delta)
        {
            // A positive x delta gives sign -1. Mathf.Sign returns 1 for zero, so a zero delta
            // also gives -1.
            _lastTouchSign = -Mathf.Sign(delta.x);
            float deltaX = Mathf.Abs(delta.x * DragRotateSpeedX);

            deltaX = Mathf.Clamp(deltaX, 0f, MaxDragRotateSpeedX * Time.deltaTime);
            RotationPivot.Rotate(Vector3.up, _lastTouchSign * deltaX);

            // If the resulting rotation contains NaN, it is reset to identity.
            if (Utils.ContainsNaN(RotationPivot.rotation))
            {
                ResetRotation();
            }
            // Speed is degrees turned divided by seconds since the last press or drag, clamped to
            // 0..100. For example, 0.2 degrees over 0.016 s gives 12.5, which Update then decays.
            _lastRotateSpeed = Mathf.Clamp(deltaX / ( Time.time - _lastTouchTime ), 0, 100);
            _lastTouchTime = Time.time;
        }

        /// <summary>
        /// Returns the named descendant when the name is set and found, otherwise the whole
        /// instance.
        /// </summary>
        private GameObject GetModelRotationPivot(GameObject modelGO)
        {
            if (!string.IsNullOrEmpty(ModelRotationPivotName))
            {
                Transform target = Utils.FindChildTransform(modelGO.transform, ModelRotationPivotName);
                if (target != null)
                {
                    return target.gameObject;
                }
            }

            return modelGO;
        }
    }
}
