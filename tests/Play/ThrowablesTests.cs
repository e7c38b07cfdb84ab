using System.Collections.Generic;
using System.Linq;
using Tests.Gameplay;
using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Play
{
    // The player's throwables in a fight: taken out by their HUD buttons (sent as the messages they
    // send), offered on the plates of the units they can hit, thrown by a tap on an offered plate
    // (sent as its part sends it, the HUD's plates not being written) and spent.
    public class ThrowablesTests : System.IDisposable
    {
        readonly Plates plates = new Plates();

        public void Dispose()
        {
            GameMessenger.UnsubscribeFromAll(plates);
            Started.Stop();
        }

        // The units' plates, as the HUD's plates hear them: the parts that each plate shows.
        class Plates : MessageUnitPlatePart.ISubscriber
        {
            readonly Dictionary<DestructibleActor, HashSet<UnitPlate.PlateType>> shown = new Dictionary<DestructibleActor, HashSet<UnitPlate.PlateType>>();

            public void OnUnitPlatePartUpdated(UnitPlate.PlateType part, bool visible, DestructibleActor actor)
            {
                if (!shown.ContainsKey(actor)) shown[actor] = new HashSet<UnitPlate.PlateType>();
                if (visible) shown[actor].Add(part); else shown[actor].Remove(part);
            }

            public DestructibleActor[] Offering(UnitPlate.PlateType part)
            {
                return shown.Where(plate => plate.Value.Contains(part)).Select(plate => plate.Key).ToArray();
            }
        }

        // The throw's clip raises the parameter on the player's animator as it plays (the engine's
        // Animator stand-in plays no clip): up for a frame, then down.
        static void ClipRaises(string parameter)
        {
            var animator = GameplayController.PlayerController.Protagonist.GetComponentInChildren<Animator>();
            animator.SetFloat(parameter, 1);
            Frames.RunUntil(() => false, 2);
            animator.SetFloat(parameter, 0);
            Frames.RunUntil(() => false, 2);
        }

        // The HUD's button of a throwable takes it out: its clips put it in the hand and make it ready.
        static void TakenOut(MessageInput.Type button)
        {
            GameMessenger.Get<MessageInput>().Send(button, true);
            Frames.RunUntil(() => false, 15);
            ClipRaises("take_throwable");
            ClipRaises("throwable_ready");
        }

        // The tap on the unit's plate throws the throwable in the hand at it; the throw's clip lets it go.
        static void ThrownAt(Unit unit)
        {
            GameMessenger.Get<MessageUsableWeaponPressed>().Send(unit);
            Frames.RunUntil(() => false, 5);
            ClipRaises("release_throwable");
        }

        // The count on the HUD's button of a throwable.
        static LabelLocalization HUDCount(string button)
        {
            return GameObject.Find(button).GetComponentInChildren<LabelLocalization>();
        }

        // A player buys a frag grenade and a knife by the buy buttons of their plates on the
        // equipment store's grenades and knives tabs. In Mission_003 he presses the EMP grenade's
        // button, holding none: nothing is taken out. The frag grenade's button takes it out,
        // offered on the robot guard and the rocket drone; thrown at the guard by its plate's tap, it
        // lands by him (nothing flies here: it is placed a metre short and its collision sent), and
        // its blast (the frag_grenade row: damage 100, radius 5) takes 100 x each multiplier (1) from
        // the guard, the drone and the barrel; it is spent, as the HUD's count shows (1 -> 0), and
        // the offer is taken back. The knife is offered on the guard alone (the drone is a machine),
        // flies to him and takes its 100; nothing is thrown.
        [Fact]
        public void AFragGrenadeAndAKnifeBoughtOnTheirTabsAreOfferedOnTheUnitsTheyCanHitThrownByATapAndSpent()
        {
            Menus.MenuScreensTests.StartedPastTheTutorial();
            ScreensManager menu = Menus.MenuScreensTests.MenuScene();
            Menus.MenuScreensTests.Click(Menus.StoreScreenTests.EquipmentPlate(menu, "GrenadesTab", "store_frag_grenade").GetComponentInChildren<StoreBuyButton>().gameObject);
            Menus.MenuScreensTests.Click(Menus.StoreScreenTests.EquipmentPlate(menu, "KnivesTab", "store_knife").GetComponentInChildren<StoreBuyButton>().gameObject);
            Assert.Equal(1, Env.play.rules.GetAmount(CountableItemType.frag_grenade));
            Assert.Equal(1, Env.play.rules.GetAmount(CountableItemType.knife));
            BaseAIUnit guard = null;
            Zenmetor.ContractKiller3.Drone.Drone drone = null;
            ExplosiveActor barrel = null;
            DestructibleActor[] fragOffered = null, knifeOffered = null;
            LabelLocalization count = null;
            string countBefore = null;
            float[] afterTheGrenade = null;
            string log = WeaponDamageTests.FoughtInMission_003((g, d, b) =>
            {
                guard = g; drone = d; barrel = b;
                GameMessenger.Get<MessageUnitPlatePart>().Subscribe(plates);
                Frames.RunUntil(() => false, 30);
                count = HUDCount("FragGrenadeButton");
                countBefore = count.nonLocalizedText;
                TakenOut(MessageInput.Type.UseEMPGrenade);
                Assert.Null(GameplayController.PlayerController.ConsumableWeaponController.GetCurrentWeapon());

                TakenOut(MessageInput.Type.UseFragGrenade);
                fragOffered = plates.Offering(UnitPlate.PlateType.FragGenade);
                ThrownAt(guard);
                var grenade = Object.FindObjectOfType<GrenadeThrowableObject>();
                grenade.transform.position = guard.transform.position + (grenade.transform.position - guard.transform.position).normalized;
                grenade.gameObject.SendMessage("OnCollisionEnter", new Collision());
                Frames.RunUntil(() => grenade == null, 30);
                afterTheGrenade = new[] { guard.destructible.hp, drone.destructible.hp, barrel.destructible.hp };

                TakenOut(MessageInput.Type.UseThrowingKnife);
                knifeOffered = plates.Offering(UnitPlate.PlateType.Knife);
                ThrownAt(guard);
                Frames.RunUntil(() => Object.FindObjectOfType<KnifeThrowableObject>() == null, 60);
            });
            Assert.Equal("1", countBefore);
            Assert.Equal(new DestructibleActor[] { guard, drone }.ToHashSet(), fragOffered.ToHashSet());
            Assert.Equal(new[] { 500f - 100f * 1, 100f - 100f * 1, 100f - 100f * 1 }, afterTheGrenade);
            Assert.Equal(0, Env.play.rules.GetAmount(CountableItemType.frag_grenade));
            Assert.Equal("0", count.nonLocalizedText);
            Assert.Empty(plates.Offering(UnitPlate.PlateType.FragGenade));
            Assert.Equal(new DestructibleActor[] { guard }, knifeOffered);
            Assert.Equal(400f - 100f * 1, guard.destructible.hp);
            Assert.Equal(0, Env.play.rules.GetAmount(CountableItemType.knife));
            Assert.False(log.Contains("Exception"), log);
        }

        // Mission_boss_01, the grenade tutorial's mission, started as the briefing's fight button
        // starts it, its room's script bringing its boss (guard_boss_1, 100 hp): past the tutorial's
        // intro, the tutorial gives its sticky grenade (0 -> 1 on the HUD's sticky button). Taken
        // out by its button, it is in the hand, and a tap on the boss before it is ready throws
        // nothing; ready, it is offered on the boss and thrown by his plate's tap: it flies to him,
        // sticks, and 2 s later takes its 100 from him, which wins the mission. It is spent (the
        // HUD's count 0), and the tutorial ends, with nothing thrown in a frame.
        [Fact]
        public void TheGrenadeTutorialEndsAfterItsStickyGrenadesThrow()
        {
            PlayJobsTests.StartedPastTheTutorial();
            MissionEndTests.HUDHoldsItsTutorialLayer = true;
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>("Mission_boss_01"));
            ContextualTutorialStep tutorial = null;
            BaseAIUnit boss = null;
            LabelLocalization count = null;
            string given = null;
            DestructibleActor[] offered = null;
            string log = Menus.MenuScreensTests.Logged(() =>
            {
                PrototypeGame.Start();
                MissionEndTests.Loaded();
                GameMessenger.Get<MessageCheckPointTriggered>().Send(); // the room's checkpoint at its start node
                GameMessenger.Get<MessageUnitPlatePart>().Subscribe(plates);
                StoryDialog intro = null;
                Frames.RunUntil(() => (intro = Object.FindObjectOfType<StoryDialog>()) != null && intro.IsVisible());
                Menus.MenuScreensTests.Click(intro.transform.Find("Button").gameObject);
                Frames.RunUntil(() => (boss = Object.FindObjectOfType<BaseAIUnit>()) != null && Env.play.rules.GetAmount(CountableItemType.sticky_grenade) == 1, 60);
                tutorial = Env.contextualTutorial.GetActiveTutorial();
                count = HUDCount("StickyButton");
                given = count.nonLocalizedText;

                GameMessenger.Get<MessageInput>().Send(MessageInput.Type.UseStickyGrenade, true);
                Frames.RunUntil(() => false, 15);
                ClipRaises("take_throwable");
                GameMessenger.Get<MessageUsableWeaponPressed>().Send(boss);
                Frames.RunUntil(() => false, 15);
                Assert.NotNull(Object.FindObjectOfType<StickyGrenadeThrowableObject>().transform.parent); // still in the hand
                Assert.Equal(1, Env.play.rules.GetAmount(CountableItemType.sticky_grenade));
                ClipRaises("throwable_ready");
                offered = plates.Offering(UnitPlate.PlateType.StickyGrenade);
                ThrownAt(boss);
                MissionEndTests.Ended<ResultPVEDialog>();
            });
            Assert.IsType<ContextualTutorialStep_Grenade>(tutorial);
            Assert.Equal("1", given);
            Assert.Equal(new DestructibleActor[] { boss }, offered);
            Assert.Equal("guard_boss_1", (string)boss.GetConfigRef().id);
            Assert.Equal(0f, boss.destructible.hp);
            Assert.True(Env.play.rules.IsMissionCompleted("Mission_boss_01"));
            Assert.Equal(0, Env.play.rules.GetAmount(CountableItemType.sticky_grenade));
            Assert.Equal("0", count.nonLocalizedText);
            Assert.False(tutorial.isTutorialActive);
            Assert.DoesNotMatch("(?m)^Exception:", log); // the analytics log the boss mission's id, which has no number, as handled
        }
    }
}
