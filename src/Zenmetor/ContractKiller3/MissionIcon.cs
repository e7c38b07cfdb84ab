/*
 * Map icon for a mission, created from the prefab path in a MissionIconRef. SetAvailability tints
 * each configured widget with its available or unavailable color. SetWeaponType shows the weapon
 * type's localized name and an instantiated icon. Update replays the attached auto-play
 * animations, timed by a DoRarely object driven with AnimationsDelay.
 */
using System;
using System.Collections.Generic;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
  public class MissionIcon : UIElement
  {
    [Serializable]
    public class WidgetColor
    {
      public UIWidget Widget;
      public Color UnavailableColor;
      public Color AvailableColor;
    }

    public Transform DistanceIconOffset;
    public Color DistanceIconBGColor;
    
    public Transform StackIconOffset;
    
    public LabelLocalization WeaponTypeLabel;
    public Transform WeaponTypeIconContainer;
    
    /// <summary>
    /// Each entry pairs a widget with the two colors SetAvailability picks between.
    /// </summary>
    public List<WidgetColor> WidgetColors = new List<WidgetColor>();

    public float AnimationsDelay = 5f;
    public bool UseAlternateIconSet = false;
    
    private UIAnimationAutoPlay _animations;
    
    private DoRarely _animationsDoRarely = new DoRarely();

    public static MissionIcon Create(MissionIconRef iconRef)
    {
      return Create<MissionIcon>(iconRef.prefab_path);
    }

    public void SetAvailability(bool isAvailable)
    {
      for (int i=0; i<WidgetColors.Count; ++i)
      {
        WidgetColor e = WidgetColors[i];
        // Null entries are skipped, so empty slots in the list are harmless.
        if (e != null)
          e.Widget.color = isAvailable ? e.AvailableColor : e.UnavailableColor;
      }
    }
    
    /// <summary>
    /// Path of the icon now shown, so a repeated SetWeaponType call with the same path does not
    /// rebuild it.
    /// </summary>
    string _lastIconPath;
    public void SetWeaponType(WeaponType type)
    {
      if (WeaponTypeLabel != null)
        WeaponTypeLabel.nonLocalizedText = UIUtil.GetLocalizedIconName(type);

      if (WeaponTypeIconContainer != null)
      {
        // UseAlternateIconSet chooses between the two icon path lookups for the same weapon type.
        var path = UseAlternateIconSet ? Env.play.GetAlternateWeaponTypeIconPath(type) : Env.play.GetWeaponTypeIconPath(type);
        if (_lastIconPath != path)
        {
          _lastIconPath = path;
          // Old children are destroyed first, so the container holds only the new icon.
          UnityExtensions.DestroyChildren(WeaponTypeIconContainer);
          GameObject go = Utils.LoadAndInstantiate(path);
          
          UIWidget widget = go.GetComponent<UIWidget>();
          if (widget != null)
          {
            // The new icon gets depth 11 and full alpha.
            widget.depth = 11;
            widget.alpha = 1f;
          }
          
          Utils.PlaceUnderAndApplyLayer(go, WeaponTypeIconContainer);
        }
      }
    }
    
    private void Awake()
    {
      _animations = GetComponent<UIAnimationAutoPlay>();
      _animationsDoRarely.Reset();
    }
    
    protected virtual void Update()
    {
      // Nothing plays if the object has no UIAnimationAutoPlay component; Awake resets the
      // DoRarely timer that DoEvery is checked against.
      if (_animations != null && _animationsDoRarely.DoEvery(AnimationsDelay))
        _animations.Play();
    }
  }
}
