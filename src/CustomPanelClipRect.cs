/*
 * Fits an NGUI panel's clip region to the area a widget covers on screen when the panel is drawn
 * by a different camera than the main UI camera. UpdatePoints projects each widget corner to
 * screen space with the main UI camera. It then casts a ray from that screen point through the
 * panel's camera and stores where the ray hits the panel plane, in panel-local space.
 * UpdatePanelRect turns those four points into a clip rectangle. The points are recomputed from
 * Apply, during a short startup coroutine, and for editor gizmos.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class CustomPanelClipRect : MonoBehaviour
{
    public UIPanel targetPanel;

    private UIWidget _rectWidget;
    private Camera _panelCamera;

    private UIScrollView _scroll;

    /// <summary>
    /// Corners on the panel camera's near clip plane; they are read only by the green gizmo
    /// outline.
    /// </summary>
    private Vector3[] worldCorners = new Vector3[4];
    private Vector3[] intersectionPoints = new Vector3[4];
    /// <summary>
    /// Hit points in the panel's local space, which the clip rectangle is built from.
    /// </summary>
    private Vector3[] clipRectPoints = new Vector3[4];

    public void Apply()
    {
        UpdatePanelRect();
    }

    void Awake()
    {
        _scroll = targetPanel.GetComponent<UIScrollView>();
    }

    void Start()
    {
        StartCoroutine(UpdateViewportCoroutine());
    }

    /// <summary>
    /// Waits one frame, then refits the clip region and resets the scroll view on each of the next
    /// ten frames, so layout that settles late is still picked up.
    /// </summary>
    private IEnumerator UpdateViewportCoroutine()
    {
        yield return null;
        for (var i = 0; i < 10; i++)
        {
            UpdatePanelRect();
            if (_scroll != null) _scroll.ResetPosition();
            yield return null;
        }
    }

    private void UpdatePoints()
    {
        if (_rectWidget == null) _rectWidget = GetComponent<UIWidget>();
        var cameraPlane = new Plane(-targetPanel.transform.forward, targetPanel.transform.position);
        _panelCamera = NGUITools.FindCameraForLayer(targetPanel.gameObject.layer);
        // Without a camera for the panel layer, the point arrays keep their previous values.
        if (_panelCamera == null) return;
        Vector3[] rectWidgetWorldCorners = _rectWidget.worldCorners;

        float corrPanelZ = UICamera.mainCamera.transform.position.z;

        for (int i = 0; i < rectWidgetWorldCorners.Length; i++)
        {
            Vector3 corner = rectWidgetWorldCorners[i];
            corner.z -= corrPanelZ;
            Vector3 screenPosition = UICamera.mainCamera.WorldToScreenPoint(corner);
            Ray ray = _panelCamera.ScreenPointToRay(screenPosition);

            float distance;
            // A ray that misses the plane ends the pass early, and the corners after it keep
            // values from an earlier call.
            if (cameraPlane.Raycast(ray, out distance))
                intersectionPoints[i] = ray.GetPoint(distance);
            else
                return;

            screenPosition.z = _panelCamera.nearClipPlane;
            Vector3 worldPosition = _panelCamera.ScreenToWorldPoint(screenPosition);
            worldCorners[i] = worldPosition;

            clipRectPoints[i] = targetPanel.transform.InverseTransformPoint(intersectionPoints[i]);
        }
    }

    [ContextMenu("Update panel rect")]
    void UpdatePanelRect()
    {
        UpdatePoints();

        // found min max
        Vector3 minVector = new Vector3();
        Vector3 maxVector = new Vector3();

        // NGUI corners run bottom-left, top-left, top-right, bottom-right, so the inner edges give
        // the largest axis-aligned rectangle inside the projected quad. For points (-10,-5),
        // (-9,6), (11,5), (10,-4) this yields x from -9 to 10, y from -4 to 5, and a region with
        // centre (0.5,0.5) and size 19 by 9.
        minVector.y = Mathf.Max(clipRectPoints[0].y, clipRectPoints[3].y);
        maxVector.y = Mathf.Min(clipRectPoints[1].y, clipRectPoints[2].y);
        minVector.x = Math.Max(clipRectPoints[0].x, clipRectPoints[1].x);
        maxVector.x = Math.Min(clipRectPoints[3].x, clipRectPoints[2].x);
        Rect rect = new Rect(minVector.x, minVector.y, maxVector.x - minVector.x, maxVector.y - minVector.y);
        var targetRect = new Vector4(rect.center.x, rect.center.y, rect.size.x, rect.size.y);
        // Zeroing the offset makes the region's centre relative to the panel's own origin.
        targetPanel.clipOffset = Vector2.zero;
        targetPanel.baseClipRegion = targetRect;
    }

    void OnDrawGizmos()
    {
        if (targetPanel == null) return;
        UpdatePoints();
        Gizmos.color = Color.green;
        Gizmos.DrawLine(worldCorners[0], worldCorners[1]);
        Gizmos.DrawLine(worldCorners[0], worldCorners[3]);
        Gizmos.DrawLine(worldCorners[1], worldCorners[2]);
        Gizmos.DrawLine(worldCorners[2], worldCorners[3]);

        Gizmos.color = Color.red;
        Gizmos.DrawLine(intersectionPoints[0], intersectionPoints[1]);
        Gizmos.DrawLine(intersectionPoints[0], intersectionPoints[3]);
        Gizmos.DrawLine(intersectionPoints[1], intersectionPoints[2]);
        Gizmos.DrawLine(intersectionPoints[2], intersectionPoints[3]);
    }
}
