using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Services;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Play
{
    // The game's rules through Env.play on the started program, each job called as its menu calls it.
    public class PlayJobsTests : System.IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        static PlayRules Rules { get { return Env.play.rules; } }
        static InventoryData Inventory { get { return Rules.gameState.Inventory; } }
        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }
        static long Amount(string currency) { return Rules.GetCurrencyRules().GetCurrencyAmount(currency); }
        static T Ref<T>(string id) where T : EntityRef { return Env.play.reference.Get<T>(id); }

        // The level that the fight's start asked for loads into its gameplay, and the fight ends from
        // it after the seconds the player takes over it: the boss is shot dead, or the player. In a
        // contextual tutorial's mission (hint) the HUD's scene holds the tutorial's layer, and the
        // tutorial's intro that the start shows is tapped past.
        internal static void EndTheLoadedLevel(bool win, bool hint = false, int seconds = 2)
        {
            MissionEndTests.HUDHoldsItsTutorialLayer |= hint;
            MissionEndTests.Loaded();
            // The room's scene holds a checkpoint at its start node, which puts the player (and the
            // support drone beside it) in the room.
            GameMessenger.Get<MessageCheckPointTriggered>().Send();
            if (hint)
            {
                StoryDialog intro = null;
                Frames.RunUntil(() => (intro = UnityEngine.Object.FindObjectOfType<StoryDialog>()) != null && intro.IsVisible());
                Menus.MenuScreensTests.Click(intro.transform.Find("Button").gameObject);
            }
            Frames.RunUntil(() => false, seconds * 30);
            var boss = UnityEngine.Object.FindObjectOfType<BaseAIUnit>(); // a duel's or a boss mission's
            Unit enemy = boss != null ? boss : ObjectiveSuccessTests.Enemy(win ? "drone_boss" : "drone_minion");
            if (win) MissionEndTests.ShotDead(enemy);
            else MissionEndTests.Hit(GameplayController.PlayerController.Protagonist, 100000f, enemy);
        }

        // A campaign mission is played as the briefing's fight button starts it.
        internal static ResultPVEDialog Play(string missionId, bool win, bool hint = false, int seconds = 2)
        {
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Ref<MissionRef>(missionId));
            PrototypeGame.Start();
            EndTheLoadedLevel(win, hint, seconds);
            return MissionEndTests.Ended<ResultPVEDialog>();
        }

        // The player taps on past the last dialog of the mission's end, on its button at that path:
        // it puts up the loading screen and the gameplay loads the menu, whose screens take the
        // loading screen down. Whether a won duel's share was offered on the way.
        internal static bool TapOnToTheMenu<T>(string button) where T : ModalDialogContent
        {
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(UnityEngine.Object.FindObjectOfType<T>(), button));
            bool shared = CancelTheShare();
            Frames.RunUntil(() => Application.loadedLevelName == "Menu");
            Assert.Equal("Menu", Application.loadedLevelName);
            Assert.True(LoadingScreen.Present);
            Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
            LoadingScreen.HideImmediately();
            return shared;
        }

        // The player continues past the level-up dialog, which then offers the new level's share; the
        // player cancels it, and the gameplay loads the menu.
        internal static void PastTheLevelUp()
        {
            Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(UnityEngine.Object.FindObjectOfType<LevelUpDialog>(), "ContinueButton"));
            Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog share = null;
            Frames.RunUntil(() => (share = UnityEngine.Object.FindObjectOfType<Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog>()) != null);
            Assert.Equal("LID_SHARE_LEVEL_TITLE", share.Title.nonLocalizedText);
            Menus.MenuScreensTests.Click(share.transform.Find("ButtonCancel").gameObject);
            Frames.RunUntil(() => Application.loadedLevelName == "Menu");
            Assert.Equal("Menu", Application.loadedLevelName);
            Assert.True(share == null);
            LoadingScreen.HideImmediately();
        }

        // A won duel's result, tapped past, offers the win's share (the player's share preference
        // is on until he turns it off): the player cancels it, and the gameplay loads the menu.
        // Whether it was offered.
        internal static bool CancelTheShare()
        {
            Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog share = null;
            Frames.RunUntil(() => Application.loadedLevelName == "Menu" || (share = UnityEngine.Object.FindObjectOfType<Zenmetor.ContractKiller3.Facebook.FacebookShareStoryDialog>()) != null);
            if (share != null) Menus.MenuScreensTests.Click(share.transform.Find("ButtonCancel").gameObject);
            return share != null;
        }

        internal static bool TapPastTheResult<T>() where T : ModalDialogContent
        {
            return TapOnToTheMenu<T>("ClaimButton");
        }

        // A player past the main tutorial: its last step is set and the game saved, and the program
        // started again on that game, so the tutorial takes the player into no mission while a job
        // runs frames; the start loads the menu, whose screens take any loading screen down.
        internal static void StartedPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            LoadingScreen.HideImmediately();
        }

        // Each kind of store item is bought as its store plate buys it: the price is taken and the
        // item is in the inventory, and the offline server keeps the state in its save file.
        [Fact]
        public void BuyingEachKindOfItemPaysAndAddsIt()
        {
            Started.Program();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyArmor(Store("store_armor_light"), "sc", 300, false);
            Env.play.BuyBodySkin(Store("store_skin_agent"), "sc", 100, false);
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Env.play.BuyCountable(Store("store_medkit"), "sc", 50, false);
            Env.play.BuyItemPack(Ref<ItemPackRef>("pack_starter"), "hc", 12, false);
            Env.play.BuyBaseUnitSet(Store("store_base_set_02"), "sc", 100, false);

            Assert.Equal(1000 - 200 - 300 - 100 - 50 + 500 - 100, Amount("sc"));
            Assert.Equal(50 - 30 - 12, Amount("hc"));
            Assert.True(Inventory.HasWeapon("weapon_rifle"));
            Assert.True(Inventory.HasArmor("armor_light"));
            Assert.True(Inventory.HasBodySkin("skin_agent"));
            Assert.Contains(Inventory.GetSupportDroneWeapons(), w => w.Id == "drone_rocket");
            Assert.Equal(3, Inventory.GetCountableItemCount("medkit"));
            Assert.Equal(1, Inventory.GetCountableItemCount("energy_small"));
            Assert.True(Inventory.HasUnitSet("base_set_02"));
            string saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "offline_progress.json"));
            Assert.Contains("base_set_02", saved);
        }
    
        // A new game's first missions are played to their results and back to the menu: the first
        // is won, the next lost; each result names its boss with its icon and pays its reward. The
        // second asks for a stronger assault than the starter: it is played again once one is bought and equipped.
        [Fact]
        public void TheFirstMissionsArePlayedToTheirResultsAndBackToTheMenu()
        {
            StartedPastTheTutorial();
            ResultPVEDialog won = Play("Mission_001", true);
            Assert.Equal(1, won.IconParent.childCount);
            Assert.True(won.Eliminated.activeSelf);
            Assert.Equal(1100, Amount("sc"));
            TapPastTheResult<ResultPVEDialog>();

            ResultPVEDialog lost = Play("Mission_002", false);
            Assert.Equal(1, lost.IconParent.childCount);
            Assert.True(lost.NotEliminated.activeSelf);
            Assert.Equal(1110, Amount("sc"));
            Assert.Equal(25, Rules.GetPlayerExpNew(Rules.GetPlayerLevel(), Rules.GetPlayerLevelPercent()));
            TapPastTheResult<ResultPVEDialog>();
            Assert.False(Rules.IsMissionAvailable("Mission_002", DateTime.UtcNow));
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.EquipItem("weapon_rifle");
            Assert.True(Rules.IsMissionAvailable("Mission_002", DateTime.UtcNow));
        }

        // A mission whose xp passes the next level row levels the player up: past the result the
        // level-up dialog shows the new level, its health gain and its reward, which is paid, and
        // the menu's load follows its continue button and the level's share that it offers.
        [Fact]
        public void AMissionThatLevelsThePlayerUpShowsTheLevelUpDialog()
        {
            PlayedToLevelTwo();
            Assert.Equal(2, Rules.GetPlayerLevel());
            LevelUpDialog levelUp = UnityEngine.Object.FindObjectOfType<LevelUpDialog>();
            Assert.Equal("1", levelUp.LevelPrevLabel.nonLocalizedText);
            Assert.Equal("+20", levelUp.HealthRewardText.nonLocalizedText);
            Assert.Equal(1, levelUp.OneRewardPlatesPositions[0].childCount);
            Assert.Equal(1, levelUp.animatedObject.transform.childCount);
            Assert.Equal(55, Amount("hc"));
            PastTheLevelUp();
        }

        // A repeatable mission is won: it pays its reward and waits out its reset timer, which
        // the campaign's timer panel buys off by unlocking the mission set.
        [Fact]
        public void AMissionIsPlayedForItsRewardAndItsSetUnlocked()
        {
            StartedPastTheTutorial();
            Play("Mission_003", true);
            Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));
            Assert.Equal(1100, Amount("sc"));
            Assert.True(Rules.IsMissionLockedByTimer("Mission_003", DateTime.UtcNow));
            Env.play.UnlockRepeatableMissionsSet("store_set_repeatable_01", "hc", false);
            Assert.False(Rules.IsMissionLockedByTimer("Mission_003", DateTime.UtcNow));
            Assert.Equal(45, Amount("hc"));
            TapPastTheResult<ResultPVEDialog>();
        }

        // A duel's opponent is found as the player finds one: the bottom board's PvP tab opens the PvP
        // screen; the popups that the menu puts up are closed by their close (or continue) buttons,
        // and the screen's find button searches, for the price the search takes at the player's
        // level. A duel hard for the player's weapons (as a level-1 player's are) brings the dialog
        // that says so, answered with its attack button; then the matchup screen opens on the found
        // duel. The player has chosen his nickname.
        internal static PVPMatchupScreen FindOpponent(ScreensManager menu, bool hard)
        {
            Rules.gameState.nicknameChanged = true;
            Menus.MenuScreensTests.Click(menu.BottomBoard.PVPButton.gameObject);
            var pvp = Menus.MenuScreensTests.Opened<PVPLandingScreen>(menu);
            Frames.RunUntil(() => false, 1); // its panels are set up on its first frame
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogWait>() == null);
            for (ModalDialogContent popup; (popup = UnityEngine.Object.FindObjectsOfType<ModalDialogContent>().FirstOrDefault(d => d.IsVisible() && !(d is DialogWait))) != null; Frames.RunUntil(() => popup == null))
                Menus.MenuScreensTests.Click((popup.transform.Find("CloseButton") ?? popup.transform.Find("Button") ?? popup.transform.Find("buttons/ContinueButton")).gameObject);
            Menus.MenuScreensTests.Click(pvp.transform.Find("CommonPanel/FindTargetButton").gameObject);
            if (hard)
                Menus.MenuScreensTests.Click(Menus.MenuJobsTests.Button(Menus.MenuJobsTests.Shown<PVPIsHardDialog>(), "AttackButton"));
            var matchup = Menus.MenuScreensTests.Opened<PVPMatchupScreen>(menu);
            Assert.NotNull(Rules.gameState.ActiveDuelData);
            return matchup;
        }

        // The matchup screen's attack button starts the duel, and the screen's fight start builds the
        // duel's own mission from the found opponent and starts it.
        internal static void Attack(PVPMatchupScreen matchup)
        {
            Menus.MenuScreensTests.Click(matchup.AttackButton);
        }

        // The first two missions won take a new game to level 2, past its level-up dialog; the
        // second, the support drone mission, pays the support drone and its drone guns, which
        // its reward dialog shows before the claim button takes the player on.
        internal static void PlayedToLevelTwo()
        {
            StartedPastTheTutorial();
            Play("Mission_001", true);
            TapPastTheResult<ResultPVEDialog>();
            PastTheSupportDroneMissionsRewards(Play("Mission_002", true));
        }

        // The support drone mission's result, claimed, shows its reward dialog, which lays out two
        // plates: the drone and its three drone guns; its claim button leads on to the level-up
        // dialog.
        internal static void PastTheSupportDroneMissionsRewards(ResultPVEDialog result)
        {
            Menus.MenuScreensTests.Click(result.ClaimButton);
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<MissionRewardDialog>() != null);
            var rewards = UnityEngine.Object.FindObjectOfType<MissionRewardDialog>().Reward;
            Assert.True(rewards.TwoItems.activeSelf);
            var plates = rewards.GetComponentsInChildren<EventRewardConsumableItemPlate>();
            Assert.Equal(new[] { "LID_SUPPORT_DRONE_1 X 1", "LID_DRONE_GUN X 3" }, plates.Select(p => p.Name.nonLocalizedText + " " + p.Amount.nonLocalizedText));
            Menus.MenuScreensTests.Click(UnityEngine.Object.FindObjectOfType<MissionRewardDialog>().transform.Find("ClaimButton").gameObject);
            Frames.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpDialog>() != null);
        }

        // At level 2 duels are searched for from the PvP screen at that level's prices, the second
        // search in a row (the matchup screen's find button) dearer; the matchup screen's attack
        // button plays each found duel on its own mission, with the duel's bosses, and it is won:
        // the bullet camera follows the closing shot, the duel's win sequence plays to its end, it pays its victory points and its result shows
        // its plates, the second duel won in a row its win streak too. A duel takes an energy bar, which an energy item gives back.
        [Fact]
        public void DuelsAreFoundAtLevelTwoAndWonInARowOnTheirOwnMissions()
        {
            Menus.MenuScreensTests.NoDialogsLeft();
            PlayedToLevelTwo();
            PastTheLevelUp();
            // The player has been through the support drone tutorial that the menu starts first (tests/Tutorials).
            Rules.gameState.SupportDroneTutorialCompleted = true;
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            LoadingScreen.HideImmediately();
            long sc = Amount("sc");
            PVPMatchupScreen matchup = FindOpponent(Menus.MenuScreensTests.MenuScene(), false);
            Frames.RunUntil(() => false, 1); // its find button takes clicks from its first frame on
            Menus.MenuScreensTests.Click(matchup.FindNewTargetButton.GetComponentInChildren<StoreBuyButton>().gameObject);
            Frames.RunUntil(() => Amount("sc") == sc - 60 - 80 && UnityEngine.Object.FindObjectOfType<DialogWait>() == null, 100);
            Assert.Equal(sc - 60 - 80, Amount("sc"));

            for (int won = 1; won <= 2; won++)
            {
                if (won == 2)
                {
                    sc = Amount("sc");
                    matchup = FindOpponent(Menus.MenuScreensTests.MenuScene(), false);
                    Assert.Equal(sc - 60, Amount("sc"));
                }
                Attack(matchup);
                EndTheLoadedLevel(true);
                Assert.True(PrototypeGame.Mission.IsPVP);
                Assert.Equal(new[] { "sniper_boss_pvp", "assault_boss_pvp" }, PrototypeGame.Mission.pvpBossData.boss_minds);
                var win = MissionEndTests.Plays(typeof(BulletCamera), typeof(PVPWinInRoomSequence));
                ResultPVPDialog result = MissionEndTests.Ended<ResultPVPDialog>();
                Assert.Equal(new[] { FinalSequence.CompleteStatus.Complete, FinalSequence.CompleteStatus.Complete }, win);
                Assert.Equal(10 * won, Rules.gameState.pvpWinPoints);
                Assert.Equal(2 + won, result.RewardPlatePositions.FindAll(plate => plate.childCount > 0).Count);
                TapPastTheResult<ResultPVPDialog>();
            }
            Assert.Equal(3, Rules.gameState.PlayerData.EnergyBars);
            Env.play.BuyCountable(Store("store_one_energy_recharger"), "hc", 5, false);
            Env.play.ConsumeEnergyItem(CountableItemType.one_energy_recharger);
            Assert.Equal(4, Rules.gameState.PlayerData.EnergyBars);
            Assert.Equal(0, Inventory.GetCountableItemCount("one_energy_recharger"));
        }

        // Items are worked on from the store's screens: the support drone and its drone guns are
        // won with the support drone mission, one more drone gun is crafted from bought parts, a
        // rocket is bought, and both weapons go into the drone's slots as the drone store's equip
        // button puts them; a second rocket is fused into the equipped one. Armor is equipped, and
        // traps won from a mystery box are evolved.
        [Fact]
        public void ItemsAreCraftedEquippedFusedWonAndEvolved()
        {
            PlayedToLevelTwo();
            PastTheLevelUp();
            Assert.True(Inventory.HasSupportDrone("Support_drone_1"));
            Assert.Equal(3, Inventory.GetSupportDroneWeapons().Find(w => w.Id == "drone_gun").Count);
            for (int i = 0; i < 3; i++)
                Env.play.BuyCountable(Store("store_part_drone_gun"), "hc", 5, false);
            Env.play.CraftItem(Store("store_drone_gun"));
            Assert.Equal(0, Inventory.GetCountableItemCount("part_drone_gun"));
            Assert.Equal(4, Inventory.GetSupportDroneWeapons().Find(w => w.Id == "drone_gun").Count);
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            foreach (var weapon in Inventory.GetSupportDroneWeapons())
                if (Env.store.CanItemBeEquipped(weapon.Id, weapon.Inventory_index))
                    Env.play.EquipItem(weapon.Id, weapon.Inventory_index);
            Assert.Equal(new[] { "drone_gun", "drone_rocket" }, Rules.GetEquippedSupportDroneWeaponsData().ConvertAll(w => w.Id));
            int gun = Rules.GetEquippedSupportDroneWeaponDataByType(DroneWeaponType.minigun).Inventory_index; // holds no rocket
            Assert.False(Inventory.HasItem("drone_rocket", gun) || Inventory.IsItemEquipped("drone_rocket", gun));

            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            var rocket = Rules.GetEquippedSupportDroneWeaponDataByType(DroneWeaponType.rocket_launcher);
            int fused = Env.play.FuseToItem(Ref<EntityRef>("drone_rocket"), rocket.Inventory_index,
                new List<FuseItemData> { new FuseItemData { id = "drone_rocket", count = 1, inventoryIndex = rocket.Inventory_index } }, "sc", false);
            Assert.Equal(5, Inventory.GetSupportDroneWeaponXp(fused));
            Assert.Equal(2, Rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(Ref<EntityRef>("drone_rocket"), fused).level);
            Env.play.BuyArmor(Store("store_armor_light"), "sc", 300, false);
            Env.play.EquipItem("armor_light");
            Assert.Equal("armor_light", Inventory.GetEquippedArmor().Id);

            var trap = Ref<TrapRef>("trap_slow");
            for (int box = 0; box < 10 && Inventory.GetTrapCount(trap) < 2; box++) // its two traps are drawn from the slowing trap and the mine
            {
                Rules.GetCurrencyRules().AddCurrency("hc", 10);
                List<KeyValuePair<string, Action>> rewards = null;
                Env.play.BuyAndOpenMysteryBox(Store("box_traps"), "hc", 10, false, won => rewards = won);
                Frames.RunUntil(() => rewards != null, 100);
                rewards.ForEach(reward => reward.Value());
            }
            int held = Inventory.GetTrapCount(trap);
            Assert.True(held >= 2);
            Env.play.EvolveTrap(Store("store_trap_slow"), "sc", 100, false);
            Assert.Equal(2, Env.play.GetTrapLevel("trap_slow"));
            Assert.Equal(held - 2, Inventory.GetTrapCount(trap));
        }

        // A weapon and the base are upgraded from their upgrade screens; both upgrades have no
        // timer, so they are in force at once.
        [Fact]
        public void AWeaponAndTheBaseAreUpgraded()
        {
            StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyWeaponUpgrade(Ref<PlayerWeaponRef>("weapon_rifle"), Ref<WeaponUpgradeRef>("rifle_damage_1"),
                Store("store_rifle_damage_1"), "sc", 100, false, null);
            Env.play.BuyBaseUpgrade(Store("store_base_vault_cap_1"), "sc", 100, false, null);
            Frames.RunUntil(() => Rules.IsUpgradePurchaised("base_set_01", "base_vault_cap_1"), 100);

            Assert.True(Rules.IsUpgradePurchaised("weapon_rifle", "rifle_damage_1"));
            Assert.True(Rules.IsUpgradePurchaised("base_set_01", "base_vault_cap_1"));
            Assert.Equal(600, Amount("sc"));
        }

        // The player's account: the saved tutorial step is found again on the next start and no
        // tutorial runs; the step is set, the nickname changed, a region unlocked early and the
        // supply gathered over an hour collected into the vault.
        [Fact]
        public void TheTutorialStepNicknameRegionAndSupplyChange()
        {
            StartedPastTheTutorial();
            Assert.Null(Env.tutorial);
            Env.play.SetTutorialStep(TutorialData.Step.Complete, true);
            Assert.Equal(TutorialData.Step.Complete, TutorialProps.CurrentStep);

            Cmd_changeNickname.Response renamed = null;
            Env.play.ChangeNickname("Agent", response => renamed = response);
            Frames.RunUntil(() => renamed != null, 100);
            Assert.Equal("Agent", Rules.gameState.nickname);

            var chapter = Ref<ChapterRef>("chapter_02");
            Assert.True(Rules.IsPromoEarlyUnlockActive(DateTime.UtcNow, chapter));
            Env.play.BuyRegionUnlock(Store("store_unlock_chapter_02"), "hc", 20, false);
            Assert.True(Amount("hc") == 30, "after region hc=" + Amount("hc"));
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Assert.False(Rules.IsPromoEarlyUnlockActive(DateTime.UtcNow, chapter));

            Rules.gameState.PlayerData.LastTimeOfCollectSupply = DateTime.UtcNow.AddHours(-1);
            float collected = -1;
            Env.play.CollectSupply(count => collected = count);
            Frames.RunUntil(() => collected >= 0, 100);
            Assert.Equal(10, Amount("tc"));
            Assert.Equal(10, collected);
        }
    
        // The rules refuse what the player may not have. The offline server checks each purchase
        // against the reference price, the player's money and level and what is owned; the store
        // does not craft without the parts, an item not owned is not equipped, and a mission
        // waits for the one before it.
        [Fact]
        public void TheRulesRefuseWhatThePlayerMayNotHave()
        {
            Started.Program();
            Func<string, string, long, bool> serverAccepts = (id, currency, price) => Env.store.CanBeBought(
                id, Store(id).item.id, Store(id).item.id, currency, price, DateTime.UtcNow, Env.play.GetTierCoeffForItem(id));
            Assert.True(serverAccepts("store_weapon_rifle", "sc", 200));
            Assert.False(serverAccepts("store_weapon_rifle", "sc", 150));
            Assert.False(serverAccepts("store_skin_elite", "hc", 10));
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            Env.play.BuyRegionUnlock(Store("store_unlock_chapter_02"), "hc", 20, false);
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Assert.False(serverAccepts("store_weapon_rifle", "sc", 200));
            Assert.False(serverAccepts("store_unlock_chapter_02", "hc", 20));
            Assert.False(serverAccepts("store_drone_rocket", "hc", 30));

            Env.play.CraftItem(Store("store_drone_gun"));
            Assert.DoesNotContain(Inventory.GetSupportDroneWeapons(), w => w.Id == "drone_gun");
            Env.play.EquipItem("skin_elite");
            Assert.Equal("skin_default", Inventory.GetEquippedBodySkin());
            Assert.False(Rules.IsMissionAvailable("Mission_002", DateTime.UtcNow));
            Assert.True(Rules.IsMissionAvailable("Mission_001", DateTime.UtcNow));
        }
    }
}
