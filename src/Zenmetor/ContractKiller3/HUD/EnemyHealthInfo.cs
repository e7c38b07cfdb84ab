/*
 * A health bar for enemies that colors the bar and its lagging bar before the base initialization
 * runs. Explosive actors get the explosive colors, and units get the human or machine colors
 * depending on IsHuman.
 */
using UnityEngine;

using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.HUD
{
  public class EnemyHealthInfo : UnitHealthInfo
  {
    public Color HumanColor;
    public Color MachineColor;
    public Color ExplosiveColor;

    public Color HumanLaggingColor;
    public Color MachineLaggingColor;
    public Color ExplosiveLaggingColor;

    public override void Init(DestructibleActor actor)
    {
      if (actor is ExplosiveActor)
        InitAsExplosive ();
      else if (actor is Unit)
        InitAsUnit (actor as Unit);
      
      // Actors of any other type keep whatever colors the bar already has.
      base.Init (actor);
    }

    void InitAsExplosive ()
    { 
      // Without a bar the colors are skipped and only the base initialization runs.
      if (Bar != null) {
        Bar.slider.foregroundWidget.color = ExplosiveColor;
        Bar.laggingBar.color = ExplosiveLaggingColor;
      }
    }
    
    void InitAsUnit (Unit unit)
    {
      if (Bar != null) {
        Bar.slider.foregroundWidget.color = (unit.IsHuman) ? HumanColor : MachineColor;
        Bar.laggingBar.color = (unit.IsHuman) ? HumanLaggingColor : MachineLaggingColor;
      }
    }
  }
}
