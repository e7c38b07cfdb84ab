/*
 * Holds one text label with its show and hide animations, used as one of the two halves of a
 * SwitchTextAnimation.
 */
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD
{
  public class SwitchTextItem : MonoBehaviour
  {
    public UIAnimationAutoPlay show;
    public UIAnimationAutoPlay hide;
    public LabelLocalization text;
  }
}
