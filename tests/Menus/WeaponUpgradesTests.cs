using System.Linq;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using static Tests.Menus.MenuScreensTests;
using static Tests.Menus.MenuJobsTests;

namespace Tests.Menus
{
    // Each weapon's upgrades screen, by taps, the stats tabs of the store's weapon page, and the
    // evolved rifle's robot shield distortion in a fight.
    public class WeaponUpgradesTests : System.IDisposable
    {
        public void Dispose()
        {
            LeaveTheMenu();
        }

        static StoreItemRef Store(string id) { return Env.play.reference.Get<StoreItemRef>(id); }

        // The weapon's upgrades screen opened by the button's tap, with nothing thrown.
        static UpgradesScreen OpenedBy(ScreensManager menu, UnityEngine.GameObject button, string weaponId)
        {
            UpgradesScreen screen = MenuScreensTests.OpenedBy<UpgradesScreen>(menu, button);
            Assert.Equal(weaponId, screen.GetUpgradeableItemId());
            return screen;
        }

        // The upgrades screen of the starter weapon of that type, opened by its landing plate's
        // upgrade button; its upgrade bought there for its store row's price, and the back button
        // back to the landing.
        internal static void BoughtFromItsLandingPlate(WeaponType type, string weaponId, string upgradeId, System.Action<UpgradesScreen> before = null)
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var plate = (WeaponPlate)((LandingScreen)menu.GetCurrentScreen()).WeaponPanel.GetPlateForType(type);
            var screen = OpenedBy(menu, plate.UpgradeButton, weaponId);
            before?.Invoke(screen);
            var currencies = Env.play.rules.GetCurrencyRules();
            long sc = currencies.GetCurrencyAmount("sc");
            string log = Logged(() => BuyOnTheUpgradesScreen(screen, upgradeId), () => Env.play.rules.IsUpgradePurchaised(weaponId, upgradeId));
            Assert.True(Env.play.rules.IsUpgradePurchaised(weaponId, upgradeId));
            Assert.Equal(sc - Store("store_" + upgradeId).mainPrice, currencies.GetCurrencyAmount("sc"));
            log += Logged(() => Click(menu.TopBoard.BackButton), () => menu.GetCurrentScreen() is LandingScreen && menu.IsSwitchEnabled);
            Assert.IsType<LandingScreen>(menu.GetCurrentScreen());
            Assert.False(log.Contains("Exception"), log);
        }

        // The starter assault's upgrade, first tapped with too little soft currency: the offer to
        // pay the lack in hard currency is closed, and nothing is bought or paid.
        [Fact]
        public void TheStarterAssaultsUpgradeIsBoughtFromItsLandingPlate()
        {
            BoughtFromItsLandingPlate(WeaponType.Assault, "weapon_assault_starter", "assault_starter_damage_1", screen =>
            {
                var currencies = Env.play.rules.GetCurrencyRules();
                long sc = currencies.GetCurrencyAmount("sc");
                currencies.ConsumeCurrency("sc", sc - 50);
                BuyOnTheUpgradesScreen(screen, "assault_starter_damage_1");
                var offer = Shown<CurrencyConversionDialog>();
                Click(Button(offer, "CloseButton"));
                Frames.RunUntil(() => offer == null);
                Assert.False(Env.play.rules.IsUpgradePurchaised("weapon_assault_starter", "assault_starter_damage_1"));
                Assert.Equal(50, currencies.GetCurrencyAmount("sc"));
                currencies.AddCurrency("sc", sc - 50);
            });
        }

        [Fact]
        public void TheStarterSnipersUpgradeIsBoughtFromItsLandingPlate()
        {
            BoughtFromItsLandingPlate(WeaponType.Sniper, "weapon_sniper_starter", "sniper_starter_damage_1");
        }

        // A bought carbine's upgrades screen opens from its store page.
        [Fact]
        public void TheCarbinesUpgradesOpenFromItsStorePage()
        {
            StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_carbine"), "sc", 400, false);
            ScreensManager menu = MenuScene();
            var store = StoreScreenTests.WeaponPage(menu, "store_weapon_carbine");
            var screen = OpenedBy(menu, Button(store.GetCurrentStoreScreenContent(), "UpgradeButton"), "weapon_carbine");
            Frames.RunUntil(() => !screen.IsAnimating);
            Assert.NotNull(screen.GetPlateForUpgradeId("carbine_damage_1"));
        }

        // The rifle's robot shield stats, from its row (basic 10, evolved 30) and its template's
        // (10% critical chance, 1.5 critical damage, 15% distortion): before its evolution its page
        // has no stats tabs and its shots hand the basic damage to a robot's shield; evolved by taps
        // on its upgrades screen, the result dialog shows the new values, and with the evolve power
        // of rifle_damage_2 its page's Elite tab shows them, its Regular tab its damage, fire rate,
        // clip and reload again. rifle_damage_2 takes rifle_damage_1's place (its row stands one level
        // deeper): the Regular tab shows its damage, and tier 1 shows rifle_damage_1 bought, its plate
        // offering no buy.
        [Fact]
        public void TheWeaponPagesTabsShowTheEliteAndRegularStats()
        {
            StartedPastTheTutorial();
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            ScreensManager menu = MenuScene();
            var store = StoreScreenTests.WeaponPage(menu, "store_weapon_rifle");
            var page = (StoreScreenContentWeapon)store.GetCurrentStoreScreenContent();
            Assert.False(page.TabControl.gameObject.activeInHierarchy);
            Assert.Equal(10, Env.player.GetWeapon("weapon_rifle").robot_shield_damage);
            var screen = OpenedBy(menu, Button(page, "UpgradeButton"), "weapon_rifle");
            EvolutionResultDialog result = null;
            string log = Logged(() => result = Tests.Modes.EliteModeTests.Evolved(screen));
            Assert.Equal("30 10% 1.5 -15%", string.Join(" ", new[] { result.NewRobotShieldDamageValue, result.NewRobotShieldCritChanceValue,
                result.NewRobotShieldCritDamageValue, result.NewRobotShieldDistortionValue }.Select(l => l.nonLocalizedText)));
            log += Logged(() => Click(Button(result, "CloseButton")), () => result == null);
            log += Logged(() => BuyOnTheUpgradesScreen(screen, "rifle_damage_2"), () => Env.play.rules.IsUpgradePurchaised("weapon_rifle", "rifle_damage_2"));
            Assert.True(Env.play.rules.IsUpgradePurchaised("weapon_rifle", "rifle_damage_2"));
            log += Logged(() => Click(screen.currentUpgradesView.PrevTierButton.gameObject), () => !screen.IsAnimating);
            Assert.Equal(1, screen.GetVisibleTier());
            Assert.Equal(TreeNodePlateState.EARNED, screen.GetPlateForUpgradeId("rifle_damage_1").State);
            var buy = screen.currentUpgradesView.UpgradeInfoPlate.GetComponent<UIPanel>(); // its buy buttons' panel
            log += Logged(() => Click(screen.GetPlateForUpgradeId("rifle_damage_1").gameObject), () => buy.alpha == 0);
            Assert.Equal(0f, buy.alpha);
            log += Logged(() => Click(menu.TopBoard.BackButton), () => menu.GetCurrentScreen() is StoreScreen && menu.IsSwitchEnabled);
            page = (StoreScreenContentWeapon)store.GetCurrentStoreScreenContent();
            log += Logged(() => Click(Button(page.TabControl, "Elite")));
            Assert.Equal("weapon_parameter_robot_shield_damage=30 weapon_parameter_robot_shield_critical_chance=10% "
                + "weapon_parameter_robot_shield_critical_damage=1.5 weapon_parameter_robot_shield_distortion=-15%",
                string.Join(" ", page.Parameters.Select(p => p.Type + "=" + p.Value.nonLocalizedText)));
            log += Logged(() => Click(Button(page.TabControl, "Regular")));
            Assert.Equal("weapon_parameter_damage=30"
                + " weapon_parameter_fire_rate=300 weapon_parameter_clip_size=30 weapon_parameter_reload_time=2",
                string.Join(" ", page.Parameters.Select(p => p.Type + "=" + p.Value.nonLocalizedText)));
            Assert.Same(page.TabControl.Items[0], page.TabControl.SelectedItem); // the Regular tab, which the page opens on next
            Assert.False(log.Contains("Exception"), log);
        }

        // A two-star rifle evolved by the buys of its upgrades screen: the starter assault, a tier
        // below it, takes its own evolved robot shield damage (20), at its first ask after the
        // evolution as at the next. In a new session whose state holds no evolved rifle (another
        // account's; here the one saved before the evolution), it takes its basic one (8) again.
        [Fact]
        public void ALowerTierWeaponTakesItsOwnEvolvedShieldDamageBesideAnEvolvedOne()
        {
            StartedPastTheTutorial();
            var rifle = Env.play.reference.Get<PlayerWeaponRef>("weapon_rifle");
            rifle.stars = 2;
            Env.play.BuyWeapon(Store("store_weapon_rifle"), "sc", 200, false);
            ((Services.CGSOffline)Env.cgs).SaveOfflineGame();
            byte[] unevolved = Services.StorageManager.Read("offline_progress.json");
            foreach (string upgrade in new[] { "rifle_damage_1", "rifle_evolution_1" })
            {
                Env.play.BuyWeaponUpgrade(rifle, Env.play.reference.Get<WeaponUpgradeRef>(upgrade), Store("store_" + upgrade), "sc", Store("store_" + upgrade).mainPrice, false, null);
                Frames.RunUntil(() => Env.play.rules.IsUpgradePurchaised("weapon_rifle", upgrade), 100);
            }
            System.Func<float> shield = () => Env.player.GetWeapon("weapon_assault_starter").robot_shield_damage;
            Assert.Equal((20f, 20f), (shield(), shield()));
            Services.StorageManager.Write("offline_progress.json", unevolved);
            Env.SoftRestart();
            Frames.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted));
            Assert.False(Env.play.rules.IsWeaponEvolved("weapon_rifle"));
            Assert.Equal((8f, 8f), (shield(), shield()));
        }

        // The evolved rifle's distortion (template_rifle's 15, -15% on its page) slows a robot
        // shield's recovery in the fight with the invasion's robot guard. Hit by the player's
        // evolved rifle, it recovers at 10 * (1 - 0.15 * robot_shield_distortion_coef_n 0.5); hit
        // next by his sniper, not evolved, at 10 again.
        [Fact]
        public void TheEvolvedRiflesDistortionSlowsARobotShieldsRecovery()
        {
            float rifle = 0, sniper = 0;
            string log = FoughtTheInvasionsGuard((player, guard) =>
            {
                rifle = RecoveryAfterTheHit(player.WeaponController.CurrentWeapon, guard.destructible);
                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.SwitchWeapon, true); // the HUD's swap button
                Frames.RunUntil(() => player.WeaponController.CurrentWeapon.type == WeaponType.Sniper);
                sniper = RecoveryAfterTheHit(player.WeaponController.CurrentWeapon, guard.destructible);
            });
            Assert.Equal(10f * (1f - 0.15f * 0.5f), rifle, 2);
            Assert.Equal(10f, sniper, 2);
            Assert.False(log.Contains("Exception"), log);
        }

        // The evolved rifle's own shots (25 damage with rifle_damage_1, 30 to a robot shield, 10%
        // bleeding through it), five a second, at the invasion's robot guard (500 hp, shield 40)
        // break its shield and kill it within one clip (30): it dies as the game's units do, back
        // in the mission's pool. While its shield holds (at first, and again as it comes back 3 s
        // after the hit that broke it), a hit takes the bleed-through share of the rifle's damage
        // times template_rifle's human_multiplier (1) off its hp; once it is down, that whole damage.
        [Fact]
        public void TheEvolvedRiflesShotsBreakARobotGuardsShieldAndKillIt()
        {
            var hits = new System.Collections.Generic.List<(float shield, float hp, float drop)>();
            BaseAIUnit unit = null;
            Destructible body = null;
            PlayerWeaponDescriptor rifle = null;
            string log = FoughtTheInvasionsGuard((player, guard) =>
            {
                unit = guard;
                body = guard.destructible;
                rifle = Env.player.GetWeapon("weapon_rifle");
                PlayerWeapon weapon = player.WeaponController.CurrentWeapon;
                for (int shot = 0; shot < rifle.clip_size && !body.isDestructed; shot++)
                {
                    float shield = body.RobotShieldCur, hp = body.hp;
                    Play.WeaponDamageTests.Shot(weapon, body, 10f, body.transform.position);
                    hits.Add((shield, hp, hp - body.hp));
                    Frames.RunUntil(() => false, 6); // a fifth of a second, as its fire rate (300 rounds a minute) reads
                }
            });
            Assert.Equal(0f, body.hp);
            Assert.True(body.isDestructed);
            Assert.False(unit.isActive || unit.gameObject.activeSelf); // back in the mission's pool
            float damage = rifle.damage_value * rifle.human_multiplier;
            Assert.Equal("25 0.1", damage + " " + rifle.robot_shield_bleed_through);
            Assert.Contains(hits, hit => hit.shield > 0f);
            Assert.Contains(hits, hit => hit.shield == 0f);
            foreach (var hit in hits)
                Assert.Equal(System.Math.Min(hit.hp, hit.shield > 0f ? damage * rifle.robot_shield_bleed_through : damage), hit.drop, 3);
            Assert.False(log.Contains("Exception"), log);
        }

        // The rifle bought on its store page (which equips it) and evolved by taps, the free invasion
        // started and its room's script spawning its robot guard (guard_guardian_1), which has its
        // robot's shield (back 3 s after a hit, 10 a second); the fight with the player's weapons is
        // logged.
        internal static string FoughtTheInvasionsGuard(System.Action<PlayerController, BaseAIUnit> fight)
        {
            StartedPastTheTutorial();
            ScreensManager menu = MenuScene();
            var store = StoreScreenTests.WeaponPage(menu, "store_weapon_rifle");
            Click(store.GetCurrentStoreScreenContent().GetComponentInChildren<StoreBuyButton>().gameObject); // bought and equipped
            Frames.RunUntil(() => Env.play.rules.IsWeaponEquipped("weapon_rifle"));
            var upgrades = OpenedBy(menu, Button(store.GetCurrentStoreScreenContent(), "UpgradeButton"), "weapon_rifle");
            Click(Button(Tests.Modes.EliteModeTests.Evolved(upgrades), "CloseButton"));
            Events.EventJobsTests.InvasionStarted();
            Gameplay.MissionEndTests.HUDHoldsItsTutorialLayer = true; // its contextual tutorials' buttons
            BaseAIUnit guard = null;
            string log = Logged(() =>
            {
                Gameplay.MissionEndTests.Loaded(room => Gameplay.EnemyRocketTests.SpawnsOnActivation(room, "robot", out _));
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                Frames.RunUntil(() => (guard = UnityEngine.Object.FindObjectOfType<BaseAIUnit>()) != null);
                fight(GameplayController.PlayerController, guard);
            });
            Assert.Equal("guard_guardian_1", (string)guard.GetConfigRef().id);
            return log;
        }

        // The robot shield's recovery a second, over half a second past its delay (3 s), after the
        // weapon's hit on its body (raycasts hit nothing here, so the hit is handed on as the shot's
        // raycast hands it on). Frames are 1/30 s.
        static float RecoveryAfterTheHit(PlayerWeapon weapon, Destructible shield)
        {
            Play.WeaponDamageTests.Shot(weapon, shield, 10f, shield.transform.position);
            Frames.RunUntil(() => false, 100);
            float points = shield.RobotShieldCur;
            Frames.RunUntil(() => false, 15);
            return (shield.RobotShieldCur - points) * 2f;
        }
    }
}
