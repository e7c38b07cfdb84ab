/*
 * Sizes a camera's viewport to the screen area a widget covers under the main UI camera, and moves
 * the camera to the widget. Enabling refreshes the widget's anchors. The viewport then updates
 * once in the next LateUpdate or, with updateOnNextFrame, on each of 100 frames after a one-frame
 * wait.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof(UIWidget))]
    public class CustomCameraViewport : MonoBehaviour
    {
        public UICamera targetCamera;
        public bool updateOnNextFrame = false;

        private UIWidget _widget;
        private bool _update;

        void Awake()
        {
            _widget = GetComponent<UIWidget>();
        }

        void OnEnable()
        {
            _widget.ResetAnchors();
            _widget.UpdateAnchors();
            _update = true;
            if (updateOnNextFrame) StartCoroutine(UpdateViewportCoroutine());
        }

        private IEnumerator UpdateViewportCoroutine()
        {
            yield return null;
            for (var i = 0; i < 100; i++)
            {
                UpdateViewport();
                yield return null;
            }
        }

        void LateUpdate()
        {
            // The flag clears after one update, so in this mode the viewport is set only once per
            // enable.
            if (!_update || updateOnNextFrame) return;
            UpdateViewport();
        }

        void UpdateViewport()
        {
            var widget = GetComponent<UIWidget>();
            widget.MarkAsChanged();
            Vector3[] corners = widget.worldCorners;
            targetCamera.transform.position = transform.position;
            Rect normalizedRect = GetCameraRect(corners);
            // Orthographic size is set to the rectangle's viewport height, so a widget spanning
            // the full screen height gives 1.
            if (targetCamera.camera.isOrthoGraphic) targetCamera.camera.orthographicSize = normalizedRect.height;
            targetCamera.camera.rect = normalizedRect;
            _update = false;
        }

        Rect GetCameraRect(Vector3[] widgetWorldCorners)
        {
            Rect rect = new Rect();
            for (int j = 0; j < widgetWorldCorners.Length; j++)
            {
                // Overwrites the given array with viewport coordinates from 0 to 1. Corner 0 is
                // bottom-left and corner 2 is top-right, so a widget covering the middle half
                // horizontally gives x 0.25 and width 0.5.
                widgetWorldCorners[j] = UICamera.mainCamera.camera.WorldToViewportPoint(widgetWorldCorners[j]);
            }
            rect.min = widgetWorldCorners[0];
            rect.max = widgetWorldCorners[2];
            return rect;
        }
    }
}
