/*
 * Cross-fades text using two child items, each instantiated from the prefab. On each change, the
 * second item takes the old text and plays its hide animation, while the first item takes the new
 * text and plays its show animation. Until a prefab name is set, nothing is built and the text is
 * only remembered.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Switch animation implementation.
  /// Class instance contains 2 childs with each own label and animation.
  /// One is visible, other is shows animation duhring animations.
  /// </summary>
  public class SwitchTextAnimation : MonoBehaviour
  {
    SwitchTextItem _firstItem;
    SwitchTextItem _secondItem;
    bool _initialized;
    public string prefab;
    string _text;

    public void SetText (string text)
    {
      _text = text;
      // Text set before initialization is kept in _text and applied from Start.
      if (!Init())
        return;
      // Stops all four animations before replaying, so no earlier switch is still running.
      StopAnimations();
      _secondItem.text.nonLocalizedText = _firstItem.text.nonLocalizedText;
      _secondItem.hide.Play ();
      _firstItem.text.nonLocalizedText = text;
      _firstItem.show.Play ();
    }

    void Start()
    {
      Init();
      SetText(_text);
    }

    bool Init ()
    {
      if (_initialized || string.IsNullOrEmpty (prefab))
        return _initialized;
      _initialized = true;

      var tr = transform;
      _firstItem = Utils.LoadAndInstantiate (prefab).GetComponent<SwitchTextItem>();
      _secondItem = Utils.LoadAndInstantiate (prefab).GetComponent<SwitchTextItem>();
      Utils.PlaceUnderAndApplyLayer(_firstItem.gameObject, tr);
      Utils.PlaceUnderAndApplyLayer(_secondItem.gameObject, tr);
      return true;
    }

    void StopAnimations ()
    {
      _firstItem.show.Stop ();
      _secondItem.show.Stop ();
      _firstItem.hide.Stop ();
      _secondItem.hide.Stop ();
    }
  }
}
