/*
 * Menu cheat menu type that adds nothing to its CheatsMenu base.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class MenuCheatsMenu : CheatsMenu
    {
    }
}
