// Stands in for NGUI (UICamera): see README.md.
using UnityEngine;

/// <summary>
/// Sends the UI's touch events to the objects under the touch. There are no touches here, so no
/// event is sent and the current touch stays empty; the list of UI cameras and the first one's
/// camera are kept for the code that looks them up.
/// </summary>
public class UICamera : MonoBehaviour
{
    /// <summary>One touch (or the mouse): where it is on the screen.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
    }

    /// <summary>Every enabled UI camera, in the order they were enabled.</summary>
    public static BetterList<UICamera> list = new BetterList<UICamera>();

    /// <summary>The camera that sent the event being handled.</summary>
    public static Camera currentCamera;
    public static int currentTouchID = -1;
    public static MouseOrTouch currentTouch;
    public static Vector2 lastTouchPosition = Vector2.zero;

    public bool allowMultiTouch = true;

    /// <summary>The layers whose objects receive this camera's events.</summary>
    public LayerMask eventReceiverMask = -1;

    /// <summary>The UI camera that handles the events: the first one.</summary>
    public static UICamera eventHandler
    {
        get { return list.size > 0 ? list[0] : null; }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera handler = eventHandler;
            return handler != null ? handler.cachedCamera : null;
        }
    }

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
