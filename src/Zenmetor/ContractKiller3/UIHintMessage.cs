/*
 * Hint line that plays its auto-play animation for each message. A message that arrives while the
 * animation plays waits until the longest animation completes. Show before Start only stores the
 * text; Start then plays it or deactivates the object.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
  [RequireComponent(typeof(UIAnimationAutoPlay))]
  public class UIHintMessage : MonoBehaviour
  {
    public LabelLocalization label;

    private UIAnimationAutoPlay _anim;
    private string _msg;
    /// <summary>
    /// Set when Show arrives during playback; OnMsgHidden then plays again with the latest _msg.
    /// </summary>
    private bool _playOnHide;

    public void Show(string msg)
    {
      if (string.IsNullOrEmpty(msg))
        return;

      _msg = msg;

      // _anim is assigned only in Start; a message stored before then is played by Start.
      if (_anim == null)
        return;
      
      if (!_anim.IsPlaying())
        Play();
      else
        _playOnHide = true;
    }

    void Start()
    {
      // The handler is hooked to the longest collected animation, so it runs once the whole show
      // and hide sequence is done.
      _anim = GetComponent<UIAnimationAutoPlay>();

      // Hide hint msg when close animation is finished
      _anim.collectedAnimations.GetLongest().onComplete += OnMsgHidden;
      
      if (!string.IsNullOrEmpty(_msg))
        Play();
      else
        gameObject.SetActive(false);
    }

    private void OnMsgHidden()
    {
      // Only the latest text is shown, because each Show overwrites _msg before this runs.
      if (_playOnHide)
        Play();
      else 
        gameObject.SetActive(false);
    }

    private void Play()
    {
      gameObject.SetActive(true);
      _playOnHide = false;
      label.nonLocalizedText = _msg;
      _anim.Play();
    }
  }
}
