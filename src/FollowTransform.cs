/*
 * Keeps a UI element over a target transform in each LateUpdate, after the target has moved that
 * frame. With no target camera, the target's x and y are copied as they are. Otherwise the target
 * is projected to screen space by its camera and back into world space by the widget's camera. In
 * both cases the element keeps its own z.
 */
using UnityEngine;

[RequireComponent(typeof(UIRect))]
public class FollowTransform : MonoBehaviour
{
    public Transform target;
    public Camera targetCamera;
    public Camera widgetCamera;
    public bool followScale;

    private Transform _tr;
    private UIWidget _widget;

    public void Reset()
    {
        target = null;
        targetCamera = null;
        widgetCamera = null;
    }

    void Awake()
    {
        _tr = transform;
        _widget = GetComponent<UIWidget>();
    }

    void LateUpdate()
    {
        if (target != null)
        {
            if (targetCamera == null)
            {
                _tr.position = new Vector3(target.position.x, target.position.y, _tr.position.z);
                if (followScale) _tr.localScale = target.localScale;
            }
            else
            {
                Vector3 screenPosition = targetCamera.WorldToScreenPoint(target.position);
                // Found once from this object's layer and then cached in the field.
                if (widgetCamera == null) widgetCamera = NGUITools.FindCameraForLayer(gameObject.layer);

                float widgetZ = _tr.position.z;
                Vector3 worldPosition = widgetCamera.ScreenToWorldPoint(screenPosition);
                worldPosition.z = widgetZ;
                _tr.position = worldPosition;
                if (followScale) _tr.localScale = target.localScale;
            }
        }
    }
}
