using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
  /// <summary>
  /// This component collects nested animations and plays them 
  /// according to settings.
  /// </summary>
  public class UIAnimationAutoPlay : MonoBehaviour
  {
    /// <summary>
    /// Filled by Rescan in Awake.
    /// </summary>
    private UIAnimationList _animations = new UIAnimationList(0);

    /// <summary>
    /// List of all found animations to be played
    /// </summary>
    public UIAnimationList collectedAnimations
    {
      get { return _animations; }
    }

    /// <summary>
    /// If true seeks for children animations.
    /// </summary>
    public bool seekChildrens = false;

    /// <summary>
    /// Searches inactive game objects recursively ?
    /// </summary>
    public bool includeInactive = false;

      /// <summary>
    /// Animations to be played with this component.
    /// You can attach animations to various elements and catch them with this component.
    /// </summary>
    [HideInInspector]
    public UIAnimation[] animations = new UIAnimation[0];

    /// <summary>
    /// List of game objects that be seeked for animations if
    /// seekChildrens is set true.
    /// </summary>
    [HideInInspector]
    public GameObject[] gameObjects = new GameObject[0];

    /// <summary>
    /// Animations are filtered by id. If filter is left empty
    /// all found animations will be played.
    /// </summary>
    public string filterById = string.Empty;

    /// <summary>
    /// Do you want to automatically play after enable ?
    /// </summary>
    public bool playOnEnable = false;

    /// <summary>
    /// Do you want to restart playing if we are already playing ?
    /// </summary>
    public bool restartIfPlaying = false;

    /// <summary>
    /// Do you want to play on activate ?
    /// When hiding widget this event doesnt called.
    /// </summary>
    public bool playOnActivate = false;

    /// <summary>
    /// Do you want to stop animations on disable ?
    /// </summary>
    public bool stopOnDisable = false;

    private void Awake()
    {
      Rescan();
    }

    /// <summary>
    /// Rescans animations
    /// </summary>
    [ContextMenu("Rescan")]
    public void Rescan()
    {
      // Explicit animations are added unfiltered; filterById applies only to those found on
      // gameObjects.
      _animations = new UIAnimationList(animations);

      foreach (GameObject obj in gameObjects)
      {        
        if (obj == null)
          continue;

        IEnumerable<UIAnimation> anims = seekChildrens ? 
          obj.GetComponentsInChildren<UIAnimation>(includeInactive) : 
          obj.GetComponents<UIAnimation>();

        foreach (UIAnimation uiAnim in anims)
        {
          if (uiAnim == null)
            continue;

          if (!string.IsNullOrEmpty(filterById))
          {
            // Substring match, so a filter of "show" also matches "showAll".
            if (uiAnim.id == null || !uiAnim.id.Contains(filterById))
              continue;
          }
          
          _animations.Add(uiAnim);
        }
      }
    }

    private void OnEnable()
    {
      if (playOnEnable)
      {
        Play();
      }
    }

    /// <summary>
    /// OnActivate is a message method, so it needs a caller to send it.
    /// </summary>
    private void OnActivate()
    {
      if (playOnActivate)
      {
        Play();
      }
    }

    private void OnDisable()
    {
      if (stopOnDisable)
      {
        Stop();
      }
    }

    /// <summary>
    /// Stops playing animations
    /// </summary>
    public void Stop()
    {
      _animations.Stop();
    }

    /// <summary>
    /// Pauses animations
    /// </summary>
    public void Pause()
    {
      _animations.Pause();
    }
    
    /// <summary>
    /// Resumes all paused animations
    /// </summary>
    public void Resume()
    {
      _animations.Resume();
    }
    
    /// <summary>
    /// Returns true if any animations is playing
    /// </summary>
    public bool IsPlaying()
    {
      return _animations.IsPlaying();
    }

    /// <summary>
    /// Resets the animation to a first value
    /// </summary>
    public void Reset()
    {
      _animations.Stop();
      _animations.Play();
      _animations.Pause();
    }
    
    /// <summary>
    /// Plays the animation
    /// </summary>
    public void Play()
    {
      // Without restartIfPlaying, Play on running animations is left to UIAnimationList.
      if (restartIfPlaying)
      {
        _animations.Stop();
      }
      _animations.Play();
    }
  }
}
