using System.Linq;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using static Tests.Menus.MenuJobsTests;
using static Tests.Menus.MenuScreensTests;

namespace Tests.Menus
{
    // The dialogs that the menu screens' jobs open on their way, each through clicks on the
    // buttons of its screen and of the dialogs.
    public class MenuDialogsTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }

        // The screen has loaded what it shows: its wait dialog, up from its first frame, is gone.
        static void Loaded()
        {
            Frames.RunUntil(() => false, 1);
            Frames.RunUntil(() => Object.FindObjectOfType<DialogWait>() == null);
        }

        // A level-1 player with a rifle and a sniper rifle that he has not equipped taps the PvP
        // screen's find button: the duel is hard for his health at both ranges, and the dialog
        // that says so is cancelled, which lets him find again. Its attack button then asks him to
        // equip his best weapons: each plate's equip button equips its weapon, the attack button
        // reads "attack" once both are, and it finds the duel: the matchup screen opens, the price
        // paid.
        [Fact]
        public void ADuelIsFoundPastTheHardDuelAndBestWeaponDialogs()
        {
            StartedPastTheTutorial();
            Env.play.rules.gameState.nicknameChanged = true;
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeapon(Store("store_weapon_sniper"), "sc", 300, false);
            ScreensManager menu = MenuScene();
            Click(menu.BottomBoard.PVPButton.gameObject);
            var pvp = Opened<PVPLandingScreen>(menu);
            var inventory = Env.play.rules.gameState.Inventory;
            long sc = inventory.GetCurrencyAmount("sc"), price = Env.play.rules.GetPvpFindPrice();
            GameObject find = pvp.transform.Find("CommonPanel/FindTargetButton").gameObject;
            Loaded();

            Click(find);
            var hard = Shown<PVPIsHardDialog>();
            Assert.Equal(Strings.GetString("LID_HARD"), hard.ShortRangeStatusLabel.nonLocalizedText);
            Assert.Equal(Strings.GetString("LID_HARD"), hard.LongRangeStatusLabel.nonLocalizedText);
            Click(Button(hard, "CancelButton"));
            Frames.RunUntil(() => hard == null);
            Assert.True(hard == null);

            Click(find);
            Click(Button(Shown<PVPIsHardDialog>(), "AttackButton"));
            var best = Shown<EquipBestWeaponDialog>();
            Assert.Equal(Strings.GetString("LID_ATACK_ANYWAY"), best.attackLabel.nonLocalizedText);
            Assert.Equal(new[] { "weapon_rifle", "weapon_sniper", null, null },
                best.weaponPlates.Select(p => p.gameObject.activeSelf ? (string)p.Weapon.id : null));
            Click(Button(best, "WeaponAssault/EquipButton"));
            Assert.Equal("weapon_rifle", (string)Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault).id);
            Assert.Equal(Strings.GetString("LID_ATACK_ANYWAY"), best.attackLabel.nonLocalizedText);
            Click(Button(best, "WeaponSniper/EquipButton"));
            Assert.Equal("weapon_sniper", (string)Env.play.rules.GetEquippedWeaponByType(WeaponType.Sniper).id);
            Assert.Equal(Strings.GetString("LID_ATTACK"), best.attackLabel.nonLocalizedText);

            Click(Button(best, "AttackButton"));
            Opened<PVPMatchupScreen>(menu);
            Assert.Equal(sc - price, inventory.GetCurrencyAmount("sc"));
        }
    }
}
