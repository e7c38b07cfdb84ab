using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
  /// <summary>
  /// Static helper class for UIAnimationAutoPlay
  /// </summary>
  public static class UIAnimationAutoPlayUtil
  {
    /// <summary>
    /// One shared list is cleared on every call, so a returned result is overwritten by the next
    /// call.
    /// </summary>
    static readonly UIAnimationList _animations = new UIAnimationList(16);

    /// <summary>
    /// Finds animations from UIAnimationAutoPlay by its ids
    /// </summary>
    /// <param name="player">animation player</param>
    /// <param name="include">id part to search</param>
    public static UIAnimationList GetAnimationsFiltered(this UIAnimationAutoPlay player, string include)
    {
      if (player == null)
        throw new ArgumentNullException("player");

      _animations.Clear();

      foreach (Zenmetor.UIAnimation.UIAnimation anim in player.collectedAnimations)
        if (anim != null && anim.id.Contains(include))
          _animations.Add(anim);

      return _animations;
    }

    /// <summary>
    /// Play animations by filtering its ids
    /// </summary>
    /// <param name="filter">id part to play</param>
    public static void PlayAnimationsFiltered(this UIAnimationAutoPlay player, string filter)
    {
      if(player == null)
        throw new ArgumentNullException("player");

      // Empty filter is rejected here, unlike GetAnimationsFiltered.
      if(string.IsNullOrEmpty(filter))
        throw new ArgumentNullException("filter", "is empty");

      for (var i = 0; i < player.collectedAnimations.Count; i++)
      {
        var anim = player.collectedAnimations[i];
        if (anim != null && anim.id.Contains(filter))
          anim.Play();
      }
    }
  }
}
