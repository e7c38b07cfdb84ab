/*
 * Shows one localized hint label next to a given NGUI widget, placed above or below it, and shifts
 * it sideways so its background stays on screen. ShowHint stops the animation of any hint already
 * tracked, creates the prefab under the target widget's transform, and then calls Init, which sets
 * the text and position and starts the animation. Start ties the animation's finish to
 * RemoveAndClearInstance, which removes the element and clears the static reference. Update stops
 * the animation as soon as the container has moved from where Init left it, so the hint ends when
 * its target moves. Only the latest hint is held in the static field.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  public class HintForUIElement : UIElement
  {
    public enum Place
    {
      Top,
      Bottom
    }

    private const string HINT_PREFAB = "GUI/Common/Prefabs/HintForUIElement";
    /// <summary>
    /// Holds the latest hint that ShowHint created; RemoveAndClearInstance sets it back to null.
    /// </summary>
    private static HintForUIElement _instance;

    public UIWidget container;
    public LabelLocalization hint;
    public UIAnimation.UIAnimation player;
    public UIWidget bg;

    /// <summary>
    /// Set at the end of Init, after the label is placed, so Update measures any movement from the
    /// final layout.
    /// </summary>
    private Vector3 _initialPosition;

    private void Start()
    {
      player.onFinish = RemoveAndClearInstance;
    }

    private void Update()
    {
      float sqr = (_initialPosition - container.cachedTransform.position).sqrMagnitude;
      
      // The threshold is a squared distance, so a move of 0.1 world units or more stops the
      // animation.
      if (sqr >= 0.01f)        
        player.Stop();
    }

    private void RemoveAndClearInstance()
    {
      if (IsActive())
        Remove();
      
      _instance = null;
    }

    /// <summary>
    /// With bot false the label goes above the widget; voffset is the gap in local units between
    /// the widget edge and the label.
    /// </summary>
    public static void ShowHint(UIWidget widget, string hintLid, bool bot = false, int voffset = 20)
    {
      if (widget == null)  // cannot show hint to NULL element
        return;
      
      // The older hint is only stopped here; its own finish handler does the removal.
      if (_instance != null)
        _instance.player.Stop();
      
      var instance = CreateNGUI<HintForUIElement>(HINT_PREFAB, widget.cachedTransform);
      if (instance == null)
        return;

      _instance = instance;
      // Init runs after _instance is assigned, so the new hint is already tracked while it lays
      // itself out.
      _instance.Init(widget, hintLid, bot, voffset);
    }

    // Returns null on failure or the clickable widget
    public static UIWidget AddHintHelper(MonoBehaviour host, string callbackName)
    {
      var collider = host.GetComponentInChildren<Collider>();
      if (collider == null)
        return null;

      var eventTrigger = collider.GetComponent<UIEventTrigger>();
      if (eventTrigger == null)
        return null;

      var widget = collider.GetComponent<UIWidget>();
      if (widget == null)
        return null;

      eventTrigger.onClick.Add(new EventDelegate(host, callbackName));

      return widget;
    }

    private void Init(UIWidget element, string hintLid, bool bot, int voffset)
    {
      hint.nonLocalizedText = Zenmetor.Localization.Strings.GetString(hintLid);
      
      // Calculate positioning - always outside of element bounds
      Vector3[] corners = element.localCorners;
      Vector3 offset = Vector3.zero;

      switch (bot ? Place.Bottom : Place.Top)
      {
        case Place.Top:
          hint.label.pivot = UIWidget.Pivot.Bottom;
          // The top edge is the larger y of the first two local corners. Example: a widget 40 high
          // with a centered pivot has corner y values -20 and 20, so with voffset 20 the label
          // sits at y = 40 with a Bottom pivot and grows upward.
          float topLimit = Mathf.Max(corners[0].y, corners[1].y);
          offset += (topLimit + voffset) * Vector3.up;

          break;

        case Place.Bottom:
          hint.label.pivot = UIWidget.Pivot.Top;
          // The bottom edge is the smaller y of the same two corners, and the Top pivot makes the
          // label hang downward from it.
          float bottomLimit = Mathf.Min(corners[0].y, corners[1].y);
          offset += (bottomLimit - voffset) * Vector3.up;

          break;
      }

      hint.label.cachedTransform.localPosition = offset;

      // Calculate adjustment if label is out of screen borders. Adjust manually as label reside in no container
      Vector3[] bgCorners = container.worldCorners;
      Camera cam = UICamera.currentCamera;

      // World corners 0 and 3 lie on the same horizontal edge, so their screen x values give the
      // background's left and right extent in pixels.
      float bgXMin = cam.WorldToScreenPoint(bgCorners[0]).x;
      float bgXMax = cam.WorldToScreenPoint(bgCorners[3]).x;

      float leftClip  = bgXMin - 0;
      float rightClip = Screen.width - bgXMax;

      // Screen pixels per local unit of the container. Example: a container 200 units wide that
      // covers 100 pixels gives 0.5.
      float cornerToLocal = (bgXMax - bgXMin)/container.width;

      float adjX = 0;

      // Example: with bgXMin = -30 and cornerToLocal = 0.5, leftClip is -30 and adjX becomes 60,
      // which moves the label right. With rightClip = -20, adjX becomes -40, which moves it left.
      // The cast truncates to whole units, and the left edge is checked first.
      if (leftClip < 0)
        adjX =  -(int) (leftClip/cornerToLocal);
      else if (rightClip < 0)
        adjX =  (int) (rightClip/cornerToLocal);

      if (adjX != 0)
        hint.label.cachedTransform.localPosition += adjX*Vector3.right;

      _initialPosition = container.cachedTransform.position;
      
      player.Play();
    }
  }
}
