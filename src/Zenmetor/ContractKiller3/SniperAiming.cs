/*
 * Produces a wandering aim point that settles according to a curve over the aiming time. Each
 * frame, TargetPosition is the targeter's position offset sideways and vertically by layered
 * Perlin noise. That offset is scaled by DeviationBounds and by DeviationCurve evaluated over the
 * aiming progress. StartAiming resets the progress clock and starts the coroutine, which fires the
 * callback once the duration has elapsed. The noise clock keeps accumulating across runs, and a
 * per-instance seed set in Awake keeps instances from moving in step.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class SniperAiming : MonoBehaviour {
        public Transform Origin;
        public Transform DebugGizmo;
        public Vector2 DeviationBounds = new Vector2(1.0f, 1.0f);
        public AnimationCurve DeviationCurve;

        [Range(1, 10)]
        public int NoiseDetails = 1;
        public float BaseFrequency = 1.0f;

        private Func<Vector3> _targeter;
        private float _duration = 4.0f;
        private float _time;
        private float _cumulativeTime;
        private Action _onAimingComplete;
        private float _seed = 0.0f;

        public Vector3 TargetPosition {
            get; private set;
        }

        public void Awake() {
            // Integer overload: the seed is in -1000..999. It offsets the noise row so separate
            // instances sample different noise.
            _seed = UnityEngine.Random.Range(-1000, 1000);
        }

        /// <summary>
        /// A duration of zero or less skips the timed loop, so the callback fires on the
        /// coroutine's first step. Calling this again without StopAiming runs a second coroutine
        /// sharing the same fields.
        /// </summary>
        public void StartAiming(Func<Vector3> targeter, float duration, Action onAimingComplete) {
            if (targeter == null) {
                throw new ArgumentNullException("targeter");
            }
            _time = 0.0f;
            _targeter = targeter;
            _duration = duration;
            _onAimingComplete = onAimingComplete;
            StartCoroutine(TargetCoroutine());
        }

        public void StopAiming() {
            StopAllCoroutines();
        }

        private IEnumerator TargetCoroutine() {
            while (_time < _duration) {
                yield return null;
                UpdateTarget();
                _time += Time.deltaTime;
                _cumulativeTime += Time.deltaTime;
            }
            OnAimingComplete();
            while (_time < _duration) {
                yield return null;
                UpdateTarget();
                _cumulativeTime += Time.deltaTime;
            }
        }

        private void UpdateTarget() {
            float pureDeviationX = SampleNoise(_cumulativeTime, 0.0f + _seed, BaseFrequency, NoiseDetails) * DeviationBounds.x;
            float pureDeviationY = SampleNoise(_cumulativeTime, 1.0f + _seed, BaseFrequency, NoiseDetails) * DeviationBounds.y;

            // Maps progress onto the curve's full key span. For example, with the last key at time
            // 2 and half the duration gone, the curve is evaluated at 1. The curve must have at
            // least one key.
            float lastCurveTimePos = DeviationCurve.keys[DeviationCurve.keys.Length - 1].time;
            Vector2 finalDeviation = new Vector2(pureDeviationX, pureDeviationY) * DeviationCurve.Evaluate((_time * lastCurveTimePos) / _duration);
            Vector3 target = _targeter();
            Vector3 toOrigin = Origin.position - target;
            // Horizontal axis perpendicular to the target-to-origin line, so x deviation is
            // sideways as seen from Origin. If Origin sits straight above the target, this is zero
            // and x deviation vanishes.
            Vector3 toOriginRight = Vector3.Cross(Vector3.up, toOrigin).normalized;

            Vector3 deviation = Vector3.up * finalDeviation.y + toOriginRight * finalDeviation.x;

            TargetPosition = target + deviation;
            if (DebugGizmo != null) {
                DebugGizmo.position = TargetPosition;
            }
        }

        private void OnAimingComplete() {
            if (_onAimingComplete != null) {
                _onAimingComplete();
            }
        }

        /// <summary>
        /// Fractal noise: each octave maps PerlinNoise from 0..1 to -1..1, then halves amplitude
        /// and doubles frequency. Two octaves give roughly -1.5..1.5.
        /// </summary>
        private float SampleNoise(float x, float y, float baseFrequency, int octaves) {
            float accumValue = 0.0f, periodedScale = 1.0f;
            float currentFrequency = baseFrequency;
            int octavesPassed = 0;
            while (octavesPassed < octaves) {
                accumValue += (Mathf.PerlinNoise(x * currentFrequency, y * currentFrequency) * 2.0f - 1.0f) * periodedScale;
                periodedScale *= 0.5f;
                currentFrequency *= 2.0f;
                ++octavesPassed;
            }
            return accumValue;
        }
    }
}
