/*
 * HUD cheat menu with label references for room, set, quality, mission and network queue, an
 * endless-mode bot button, and its own CheatsWeapon.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class HUDCheatsMenu : CheatsMenu
    {
        private const string RESOURCE_PATH = "GUI/Cheats/Prefabs/HUDCheatsMenu";

        public LabelLocalization CurrentRoom;
        public LabelLocalization CurrentSet;
        public LabelLocalization CurrentQuality;
        public LabelLocalization CurrentMission;
        public LabelLocalization NetflowQueue;
        public UnityEngine.GameObject EndlessModeBotButton;

        private CheatsWeapon _weapon = new CheatsWeapon();
    }
}
