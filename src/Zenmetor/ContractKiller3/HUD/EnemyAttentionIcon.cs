/*
 * Shows attention icons over one actor as a stack of active icons, where only the most recently
 * pushed icon is visible. Init binds the actor and pushes the icons whose type matches
 * initialIcon. Attention messages for that actor push or pop icons, and a pop re-shows the new
 * top. Subscribe must be called separately, and Reset clears the binding and the stack without
 * hiding any icons.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.HUD
{
  /// <summary>
  /// Shows attention icon for given unit.
  /// </summary>
  public class EnemyAttentionIcon : MonoBehaviour, Message.ISubscriber, MessageUnitAttention.ISubscriber
  {
    #region Configurable

    /// <summary>
    /// represents icon with with given type.
    /// </summary>
    [System.Serializable]
    public class Icon
    {
      public AttentionType type;
      /// <summary>
      /// icon itself
      /// </summary>
      public GameObject root;
    }
    /// <summary>
    /// List of all possible icons
    /// </summary>
    public List<Icon> icons;
    public AttentionType initialIcon;

    #endregion

    #region Internal vars

    DestructibleActor _actor;
    List<Icon> _activeIcons = new List<Icon> ();
    #endregion

    #region Callbacks

    public void Subscribe ()
    {
      GameMessenger.Get<MessageUnitAttention>().Subscribe(this);
    }

    public void Init (DestructibleActor actor)
    {
      // Rebinding the same actor does nothing, so its current stack is kept.
      if (actor == _actor)
        return;
      _actor = actor;
      if (icons == null)
        return;
      for (int i = 0; i < icons.Count; i++) {
        // Every icon is hidden except those of the initial type, which are pushed.
        var visible = icons [i].type == initialIcon;
        icons[i].root.SetActive (visible);
        if (visible)
          PushIcon(icons[i]);
      }
    }

    public void Reset ()
    {
      _actor = null;
      _activeIcons.Clear ();
    }

    void OnDestroy ()
    {
      GameMessenger.UnsubscribeFromAll (this);
    }
    #endregion

    public void OnUnitAttentionChanged (Zenmetor.Actor.DestructibleActor actor, AttentionType type, bool active) 
    {
      if (actor != _actor)
        return;
      // A type with no configured icon is ignored.
      var icon = icons.Find (i => i.type == type);
      if (icon == null)
        return;
      if(active)
        PushIcon (icon);
      else PopIcon(icon);
    }

    void PushIcon (Icon icon)
    {
      if (_activeIcons.Contains(icon))
        return;
      // Hides every stacked icon so that the new one is the only one visible.
      for(int i = 0; i < _activeIcons.Count; i++) {
        if (_activeIcons[i].root.activeSelf)
          _activeIcons[i].root.SetActive (false);
      }
      _activeIcons.Add (icon);
      if (!icon.root.activeSelf)
        icon.root.SetActive (true);
    }

    void PopIcon (Icon icon)
    {
      if (!_activeIcons.Contains (icon))
        return;
      _activeIcons.Remove (icon);
      if (icon.root.activeSelf)
        icon.root.SetActive (false);
      // Example: with the stack A, B, popping B hides B and re-shows A; popping A instead leaves B
      // visible.
      if (_activeIcons.Count > 0 && !_activeIcons [_activeIcons.Count - 1].root.activeSelf)
        _activeIcons [_activeIcons.Count - 1].root.SetActive (true);
    }
  }
}
