/*
 * Scales zoomTarget from a PinchGesture on the same object. After each change it shifts the scroll
 * view so the world point at the middle of the panel's left edge stays over the same content.
 * Start wires the gesture: on start, any SpringPanel is disabled and the scroll view stops taking
 * drags; on stop, the scroll view is enabled again. zoomChanged fires only when the clamped scale
 * really changes.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(PinchGesture))]
[RequireComponent(typeof(UIScrollView))]
public class UIScrollPinchZoom : MonoBehaviour {
    public GameObject zoomTarget;
    /// <summary>
    /// x is the smallest and y the largest scale allowed on each axis.
    /// </summary>
    public Vector2 zoomMinMaxConstraints;

    public event Action<Vector3> zoomChanged;

    /// <summary>
    /// For example, a delta of 0.4 times 0.5 adds 0.2 to scale x and y.
    /// </summary>
    public float sensivity = 0.5f;

    private Transform _targetTr;
    private Transform _scrollTr;
    private UIScrollView _scroll;
    private PinchGesture _gesture;

    private void Start() {
        _scroll = GetComponent<UIScrollView>();
        _scrollTr = _scroll.transform;

        _gesture = GetComponent<PinchGesture>();
        _gesture.enabled = false;
        _gesture.valueChanged = AdjustZoomByDelta;
        _gesture.started = delegate {
            SpringPanel spring = _scroll.panel.
                                    gameObject.GetComponent<SpringPanel>();
            if (spring != null) {
                spring.enabled = false;
            }

            _scroll.enabled = false;
            _scroll.Press(false);
        };
        _gesture.stopped = delegate {
            _scroll.enabled = true;
            _scroll.Press(false);
        };

        _targetTr = zoomTarget.transform;
    }

    private void Update() {
        if (_scroll.isDragging) {
            _gesture.enabled = true;

            // The gesture stays enabled only if enabling it left it started; otherwise it is off
            // again in the same frame.
            _gesture.enabled = _gesture.isStarted;
        }
    }

    private void AdjustZoomByDelta(float delta) {
        Vector3 beforePinchScale = _targetTr.localScale;
        delta *= sensivity;
        Vector3 pinchDiff = new Vector3(delta, delta, 0f);
        Vector3 targetScale = beforePinchScale + pinchDiff;
        targetScale.x = Mathf.Clamp(targetScale.x, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);
		targetScale.y = Mathf.Clamp(targetScale.y, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);
        // z takes the clamped x value, so it follows x.
        targetScale.z = Mathf.Clamp(targetScale.x, zoomMinMaxConstraints.x, zoomMinMaxConstraints.y);

        Vector3 upperLeftCorner = _scroll.panel.worldCorners[1];
        Vector3 bottomLeftCorner = _scroll.panel.worldCorners[0];
        Vector3 leftCenterPos = upperLeftCorner + (bottomLeftCorner - upperLeftCorner) * 0.5f;

        // Taken before the scale changes. Mapping it back afterwards shows where that content
        // point moved, and the scroll view is moved by the opposite amount.
        Vector3 localCenterPos = _targetTr.InverseTransformPoint(leftCenterPos);

        // At a limit the clamp leaves the scale unchanged, so no event fires.
        var wasZoomed = targetScale != _targetTr.localScale;
        _targetTr.localScale = targetScale;

        Vector3 scaleDependentPanelCenterPos = _targetTr.TransformPoint(localCenterPos);
        Vector3 scrollViewPanelMoveDelta = _scrollTr.parent.InverseTransformPoint(scaleDependentPanelCenterPos) -
                                           _scrollTr.parent.InverseTransformPoint(leftCenterPos);

        _scroll.MoveRelative(scrollViewPanelMoveDelta * (-1));
        
        if (wasZoomed) {
            zoomChanged.InvokeEvent(targetScale);
        }
    }
}
