// Stands in for the Unity engine (UnityEngine): see README.md.
using System.Collections.Generic;

namespace UnityEngine
{
    // Holds its settings and maps points between world, viewport and screen with a perspective (or
    // orthographic) projection of the fixed-size screen; renders nothing.
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Cameras = new List<Camera>();

        public Camera() { s_Cameras.Add(this); }

        // The first enabled camera tagged MainCamera; as no scene sets that tag here, else the first enabled camera.
        public static Camera main
        {
            get
            {
                s_Cameras.RemoveAll(c => c == null);
                return s_Cameras.Find(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")) ?? s_Cameras.Find(c => c.isActiveAndEnabled);
            }
        }
        // The camera being rendered now: none, as nothing is rendered.
        public static Camera current { get { return null; } }

        public float fieldOfView { get; set; } = 60F;
        public float nearClipPlane { get; set; } = 0.3F;
        public float farClipPlane { get; set; } = 1000F;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool orthographic { get; set; }
        public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
        public float orthographicSize { get; set; } = 5F;
        public Rect rect { get; set; } = new Rect(0F, 0F, 1F, 1F);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// A float here, the rect's share of the screen or target size, where Unity gives whole
        /// pixels as an int.
        /// </summary>
        public float pixelWidth { get { return (targetTexture != null ? targetTexture.width : Screen.width) * rect.width; } }
        public float pixelHeight { get { return (targetTexture != null ? targetTexture.height : Screen.height) * rect.height; } }
        /// <summary>
        /// Only ever derived from the pixel size here, as there is no setter; Unity also lets a
        /// script set the aspect.
        /// </summary>
        public float aspect { get { return pixelHeight > 0F ? pixelWidth / pixelHeight : 1F; } }

        /// <summary>
        /// Always rebuilt from the settings here, as there is no setter; Unity also lets a script
        /// assign a custom projection.
        /// </summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                    return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
                return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
        }
        // Camera space looks down -z, as the engine's does.
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1F, 1F, -1F)); }
        }

        // x, y in [0, 1] across the view; z the distance in front of the camera along its forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5F * Mathf.Deg2Rad);
            if (halfHeight == 0F) return new Vector3(0.5F, 0.5F, local.z);
            return new Vector3(0.5F + 0.5F * local.x / (halfHeight * aspect), 0.5F + 0.5F * local.y / halfHeight, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5F * Mathf.Deg2Rad);
            Vector3 local = new Vector3((position.x - 0.5F) * 2F * halfHeight * aspect, (position.y - 0.5F) * 2F * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth + rect.x * Screen.width, position.y * pixelHeight + rect.y * Screen.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * Screen.width) / pixelWidth, (position.y - rect.y * Screen.height) / pixelHeight, position.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            Vector3 onNear = ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, nearClipPlane));
            if (orthographic) return new Ray(onNear, transform.rotation * Vector3.forward);
            return new Ray(onNear, onNear - transform.position);
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which renders this camera's view when called.
        /// </summary>
        public void Render() { }
    }
}
