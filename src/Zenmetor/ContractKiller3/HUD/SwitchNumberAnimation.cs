/*
 * Displays a non-negative integer as a row of per-digit text animations, optionally with thousands
 * separators, and only the digits that change replay their switch animation. Digits are stored
 * least significant first. Digit objects are created on demand from right to left under an inner
 * anchor, which is then shifted so the number aligns by horizontalAnchor.
 */
using UnityEngine;

using System.Collections.Generic;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD
{
  public class SwitchNumberAnimation : MonoBehaviour
  {
    #region Configurable

    public int reserveDigits;
    public string switchTextAnimationPrefab;

    public int digitWidth;
    /// <summary>
    /// separator will be written with this width.
    /// </summary>
    public float separatorWidthFactor = 0.5f;
    /// <summary>
    /// number will be aligned horizontally,
    /// so 0 means left edge, 1 means right edge
    /// </summary>
    public float horizontalAnchor;
    public string thousandsSeparator;
    #endregion

    #region Internal vars

    /// <summary>
    /// The value -1 makes the first SetValue differ, and as an old value it yields a single entry,
    /// so every new digit is marked as changed.
    /// </summary>
    int _currentValue = -1;
    Transform _anchorTr;
    readonly List<SwitchTextAnimation> _animations = new List<SwitchTextAnimation> ();
    readonly List<SwitchTextAnimation> _separators = new List<SwitchTextAnimation> ();
    /// <summary>
    /// The X position for the next created element, which decreases as elements are added to the
    /// left.
    /// </summary>
    float _nextDigitX;

    #endregion

    #region Unity callbacks

    void Awake ()
    {
      var anchor = new GameObject ("Anchor");
      _anchorTr = anchor.transform;
      Utils.PlaceUnderAndApplyLayer (anchor, transform);
      EnsureEnoughAnimations (reserveDigits);
      foreach (var animation in _animations)
        animation.gameObject.SetActive (false);
      foreach (var separator in _separators)
        separator.gameObject.SetActive (false);
    }
    #endregion

    #region Public Methods

    public void SetValue (int number)
    {
      if (number == _currentValue)
        return;
      var digits = GetDigits (number);
      var oldDigits = GetDigits (_currentValue);
      EnsureEnoughAnimations (digits.Count);
      var changedDigits = GetChangedDigits (oldDigits, digits);
      foreach (var i in changedDigits)
        if (i < digits.Count)
          _animations[i].SetText(digits[i].ToString());

      _currentValue = number;
    }
    #endregion

    /// <summary>
    /// Zero and single digits return one entry; for example, 305 becomes 5, 0, 3.
    /// </summary>
    List<int> GetDigits (int num)
    {
      var result = new List<int> ();
      if(num < 10)
        {
          result.Add(num);
          return result;
        }
      while(num > 0) 
      {
        result.Add (num % 10);
        num /= 10;
      }
      return result;
    }

    /// <summary>
    /// Returns the positions whose digits differ, plus any positions present in only one list; for
    /// example, 305 to 315 gives index 1.
    /// </summary>
    List<int> GetChangedDigits (List<int> oldDigits, List<int> newDigits)
    {
      var result = new List<int> ();
      int count = Mathf.Max (oldDigits.Count, newDigits.Count);
      for(int i = 0; i < count; i++) 
      {
        if(i >= oldDigits.Count || i >= newDigits.Count) 
        {
          result.Add(i);
        } 
        else
          if(oldDigits [i] != newDigits [i])
          result.Add (i);
      }
      return result;
    }

    void EnsureEnoughAnimations (int requiredCount)
    {
      if (requiredCount > _animations.Count) {
        int toCreateCount = requiredCount - _animations.Count;
        // i counts every element created so far, both digits and separators, and decides where
        // separators go.
        int i = _animations.Count + _separators.Count;
        float currentX = 0;
        for (int k = 0; k < toCreateCount; k++, i++) {
          var animation = new GameObject ("SwitchNumberAnimation");
          var animationScript = animation.AddComponent<SwitchTextAnimation> ();
          animationScript.prefab = switchTextAnimationPrefab;
          Utils.PlaceUnderAndApplyLayer (animation, _anchorTr);
          
          // With a separator set, every fourth element (i = 3, 7, ...) becomes a separator, and k
          // is decremented so it does not use up a digit; 1234 is laid out as 4, 3, 2, separator,
          // 1.
          if (string.IsNullOrEmpty (thousandsSeparator) || i == 0 || (i + 1) % 4 != 0) {
            _animations.Add (animationScript);
            currentX = digitWidth;
          }
          else if (i > 0) {
            animationScript.SetText (thousandsSeparator);
            _separators.Add (animationScript);
            k--;
            currentX = digitWidth * separatorWidthFactor;
          }
          // The first element stays at the anchor origin, and each later one is centered half its
          // width to the left of the running edge.
          if (i > 0)
            animation.transform.SetLocalX (_nextDigitX - currentX * 0.5f);
          _nextDigitX -= currentX * (i > 0 ? 1f : 0.5f);
        }
      }
      for (int i = 0; i < _animations.Count; i++)
        _animations[i].gameObject.SetActive (i < requiredCount);
      
      // The number of separators needed between groups of three; for example, 7 digits gives
      // ceil(7/3) - 1 = 2.
      int separatorCount = (int)Mathf.Ceil(requiredCount / 3f) - 1;
      for (int i = 0; i < _separators.Count; i++)
        _separators[i].gameObject.SetActive (i < separatorCount);
      
      // Shifts the anchor by the row's span times (1 - horizontalAnchor): with 0 the leftmost
      // digit lands at the parent origin, and with 1 the ones digit does.
      _anchorTr.SetLocalX ((digitWidth * (requiredCount - 1) + separatorCount * digitWidth * separatorWidthFactor) * (1f - horizontalAnchor));
    }
  }
}
