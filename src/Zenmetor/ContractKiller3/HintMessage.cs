/*
 * Drives one on-screen message box through show and hide clips on its Animation component, while
 * the label and background alpha follow the animated _alpha field. Calling Show while the box is
 * active plays the hide clip and keeps the new text in _newMessage. OnHideAnimationCompleted then
 * either shows that text or deactivates the object. With AutoHide set, Update counts ShowTime down
 * in unscaled time once no clip is playing. Clip speeds are divided by timeScale, so the
 * transitions run at real-time speed when the game is slowed.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  [RequireComponent(typeof(Animation))]
  public class HintMessage : MonoBehaviour
  {
    private const string ANIM_SHOW = "HintMessageShow";
    private const string ANIM_HIDE = "HintMessageHide";

    public LabelLocalization Label;
    public UISprite Background;
    public bool AutoHide;
    public float ShowTime;

    [HideInInspector]
    public float _alpha; //used for animations

    private float _backgroundInitialAlpha;
    private float _activeTime;

    private UILabel _uiLabel;
    private Animation _anim;

    private string _newMessage;
    
    /// <summary>
    /// ShowLocalized ignores repeated calls for the same element; HideImmediate clears it, so the
    /// same element can show again later.
    /// </summary>
    private object _activeElement;

    public void ShowLocalized(string messageId, object activeElement)
    {
      if (_activeElement != activeElement)
      {
        _activeElement = activeElement;
        Show(Localization.Strings.GetString(messageId));            
      }
    }
    
    public void Show(string message)
    {
      if (!gameObject.activeSelf)
      { StartShowSequence(message); }
      else
      { HideAndShowNew(message); }
    }

    public void Hide()
    {
      // While the hide clip plays, further Hide calls neither restart it nor drop a pending
      // message. Otherwise, clearing _newMessage makes the hide end in deactivation.
      if (!_anim.IsPlaying(ANIM_HIDE))
      {
        _newMessage = null;
        StartHideSequence();
      }
    }

    public void HideAndShowNew(string message)
    {
      _newMessage = message;
      StartHideSequence();
    }
    
    public void HideImmediate()
    {
      _anim.Stop();
      gameObject.SetActive(false);
      _activeElement = null;
    }

    void Awake()
    {
      _anim = GetComponent<Animation>();
      _uiLabel = Label.GetComponent<UILabel>();
      _backgroundInitialAlpha = Background.alpha;
      _alpha = 0f;

      AdjustAlpha();
    }

    void Update()
    {
      if (_anim.isPlaying)
      {
        AdjustAlpha();
        AdjustAnimationsSpeed();
      }
      else if (AutoHide)
      {
        // Dividing by timeScale gives real elapsed time. Example: with timeScale 0.5 and deltaTime
        // 0.01, 0.02 s is subtracted. When time is paused the countdown freezes.
        if (Time.timeScale > float.Epsilon)
        { _activeTime -= Time.deltaTime / Time.timeScale; }
        // Once the hide clip starts, _anim.isPlaying takes the branch above, so Hide is not called
        // again each frame.
        if (_activeTime <= 0)
        { Hide(); }
      }
    }

    public void OnHideAnimationCompleted()
    {
      if (_newMessage != null)
      { StartShowSequence(_newMessage); }
      else
      { HideImmediate(); }
    }

    private void StartShowSequence(string message)
    {
      Debug.Log(message);
      Label.nonLocalizedText = message;
      gameObject.SetActive(true);
      _anim.Play(ANIM_SHOW);
      _activeTime = ShowTime;
    }

    private void StartHideSequence()
    {
      _anim.Play(ANIM_HIDE);
    }
    
    private void AdjustAlpha()
    {
      _uiLabel.alpha = _alpha;
      // The background is scaled by its authored alpha, so at _alpha 1 it returns to its original
      // opacity rather than full opacity.
      Background.alpha = _alpha * _backgroundInitialAlpha;
    }

    private void AdjustAnimationsSpeed()
    {
      if (Time.timeScale > float.Epsilon)
      {
        // Example: timeScale 0.25 gives speed 4, which keeps both clips at their real-time length.
        _anim[ANIM_HIDE].speed = 1 / Time.timeScale;
        _anim[ANIM_SHOW].speed = 1 / Time.timeScale;
      }
    }
  }
}
