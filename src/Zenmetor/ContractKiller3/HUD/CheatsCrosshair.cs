/*
 * Subclass of PlayerFiringCrosshair that adds no members.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD {
public class CheatsCrosshair : PlayerFiringCrosshair {}
}
