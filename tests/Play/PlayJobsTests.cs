using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Services;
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

        // A mission ends as its gameplay scene ends it: the scene's controller holds the objective
        // that the finish and its result dialog read (scenes are not written, so it is made here).
        internal static void EndInScene(Action finish)
        {
            var scene = new GameObject("gameplay");
            typeof(GameplayController).GetField("_objectiveController", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(scene.AddComponent<GameplayController>(), scene.AddComponent<ObjectiveController>());
            finish();
            UnityEngine.Object.DestroyImmediate(scene);
        }

        // The player taps on past the result dialog, and the mission's end puts up the loading screen
        // (the one that led into the mission is taken down first, as the mission's scene load does).
        internal static void TapPastTheResult<T>() where T : ModalDialogContent
        {
            LoadingScreen.HideImmediately();
            UnityEngine.Object.FindObjectOfType<T>().SendMessage("OnNextTapped");
            Frames.RunUntil(() => LoadingScreen.Present, 100);
            Assert.True(LoadingScreen.Present);
            Assert.Null(UnityEngine.Object.FindObjectOfType<T>());
        }

        // A player past the main tutorial: its last step is set and the game saved, and the program
        // started again on that game, so the tutorial takes the player into no mission while a job
        // runs frames.
        internal static void StartedPastTheTutorial()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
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
    
        // A repeatable mission is started and won: it pays its reward and waits out its reset
        // timer, which the campaign's timer panel buys off by unlocking the mission set.
        [Fact]
        public void AMissionIsPlayedForItsRewardAndItsSetUnlocked()
        {
            Started.Program();
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Ref<MissionRef>("Mission_003"));
            Env.play.StartMission("Mission_003");
            Assert.Equal("Mission_003", Rules.gameState.ActiveMissionID);
            EndInScene(() => Env.play.FinishMission(new MissionResult { win = true }));

            Assert.False(Env.flags.Has(EnvFlags.GameplayRunning));
            Assert.Equal(1100, Amount("sc"));
            Assert.Equal(20, Rules.GetPlayerExpNew(Rules.GetPlayerLevel(), Rules.GetPlayerLevelPercent()));
            Assert.True(Rules.IsMissionLockedByTimer("Mission_003", DateTime.UtcNow));
            Env.play.UnlockRepeatableMissionsSet("store_set_repeatable_01", "hc", false);
            Assert.False(Rules.IsMissionLockedByTimer("Mission_003", DateTime.UtcNow));
            Assert.Equal(45, Amount("hc"));
            TapPastTheResult<ResultPVEDialog>();
        }

        // A PvP opponent is found for the search price, the duel takes an energy bar, which an
        // energy item gives back, and the won duel pays its victory points.
        [Fact]
        public void APvPDuelIsFoundStartedAndFinished()
        {
            StartedPastTheTutorial();
            Cmd_findOpponent.Response found = null;
            Env.play.TryToFindOpponent((currency, price, conversion) =>
                Env.play.FindOpponent(null, currency, price, conversion, response => found = response), null);
            Frames.RunUntil(() => found != null, 100);
            Assert.Equal(found.duelData.opponentId, Rules.gameState.ActiveDuelData.opponentId);
            Assert.Equal(1000 - 50, Amount("sc"));

            bool started = false;
            Env.play.StartDuel(null, false, () => started = true);
            Frames.RunUntil(() => started, 100);
            // The duel's scene (its bosses) is not built; its objective is the boss kill of every duel.
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Ref<MissionRef>("Mission_001"));
            Assert.Equal(4, Rules.gameState.PlayerData.EnergyBars);
            Env.play.BuyCountable(Store("store_one_energy_recharger"), "hc", 5, false);
            Env.play.ConsumeEnergyItem(CountableItemType.one_energy_recharger);
            Assert.Equal(5, Rules.gameState.PlayerData.EnergyBars);
            Assert.Equal(0, Inventory.GetCountableItemCount("one_energy_recharger"));

            EndInScene(() => Env.play.FinishDuel(new MissionResult { win = true }));
            Frames.RunUntil(() => !Env.flags.Has(EnvFlags.GameplayRunning), 200);
            Assert.Equal(10, Rules.gameState.pvpWinPoints);
            TapPastTheResult<ResultPVPDialog>();
        }

        // Items are worked on from the store's screens: a drone weapon is crafted from bought parts
        // and equipped, a second one is fused into it; traps won from a mystery box are evolved.
        [Fact]
        public void ItemsAreCraftedEquippedFusedWonAndEvolved()
        {
            StartedPastTheTutorial();
            for (int i = 0; i < 3; i++)
                Env.play.BuyCountable(Store("store_part_drone_gun"), "hc", 5, false);
            Env.play.CraftItem(Store("store_drone_gun"));
            Assert.Equal(0, Inventory.GetCountableItemCount("part_drone_gun"));
            Assert.Contains(Inventory.GetSupportDroneWeapons(), w => w.Id == "drone_gun");

            Env.play.BuyArmor(Store("store_armor_light"), "sc", 300, false);
            Env.play.EquipItem("armor_light");
            Assert.Equal("armor_light", Inventory.GetEquippedArmor().Id);

            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            Env.play.BuyWeapon(Store("store_drone_rocket"), "hc", 30, false);
            var rocket = Inventory.GetSupportDroneWeapons().Find(w => w.Id == "drone_rocket");
            int fused = Env.play.FuseToItem(Ref<EntityRef>("drone_rocket"), rocket.Inventory_index,
                new List<FuseItemData> { new FuseItemData { id = "drone_rocket", count = 1, inventoryIndex = rocket.Inventory_index } }, "sc", false);
            Assert.Equal(5, Inventory.GetSupportDroneWeaponXp(fused));

            List<KeyValuePair<string, Action>> rewards = null;
            Env.play.BuyAndOpenMysteryBox(Store("box_traps"), "hc", 10, false, won => rewards = won);
            Frames.RunUntil(() => rewards != null, 100);
            rewards.ForEach(reward => reward.Value());
            var trap = Ref<TrapRef>("trap_slow");
            Assert.Equal(2, Inventory.GetTrapCount(trap));
            Env.play.EvolveTrap(Store("store_trap_slow"), "sc", 100, false);
            Assert.Equal(2, Env.play.GetTrapLevel("trap_slow"));
            Assert.Equal(0, Inventory.GetTrapCount(trap));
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
            Assert.Equal("", Inventory.GetEquippedBodySkin());
            Assert.False(Rules.IsMissionAvailable("Mission_002", DateTime.UtcNow));
            Assert.True(Rules.IsMissionAvailable("Mission_001", DateTime.UtcNow));
        }
    }
}
