using System;
using System.Reflection;
using Services;
using UnityEngine;
using Tests.Social;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Tests.Gameplay
{
    // Objectives met on the started program, each set up by the ObjectiveController that the
    // gameplay scene's GameplayController adds, on the mission's kind of objective; the scene's
    // objects that they read are made here as the scene would hold them.
    public class ObjectiveSuccessTests : IDisposable
    {
        public void Dispose()
        {
            Started.Stop();
        }

        // The gameplay scene's root: its controller (which never starts here, as the unwritten
        // scene would not load) and the objective controller it adds for the mission.
        internal static ObjectiveController GameplayOn(string missionId)
        {
            PrototypeGame.Mission = MissionDescriptor.CreatePVE(Env.play.reference.Get<MissionRef>(missionId));
            var root = new GameObject("gameplay");
            root.AddComponent<GameplayController>().enabled = false;
            return root.AddComponent<ObjectiveController>();
        }

        // A unit as its prefab holds it: the targetable part the scene sets, and its body (a drone's
        // is a machine's).
        static T Placed<T, TBody>(string name) where T : Unit where TBody : Destructible
        {
            var body = new GameObject(name);
            body.SetActive(false);
            var unit = body.AddComponent<T>();
            typeof(Unit).GetField("_targetableBehaviour", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(unit, new TargetableBehaviour());
            body.AddComponent<TBody>();
            body.SetActive(true);
            return unit;
        }

        // The drone of the ref that the room's spawn brought, or, where none came (a gameplay with
        // no level), one as its prefab holds it.
        internal static Zenmetor.ContractKiller3.Drone.Drone Enemy(string unitId)
        {
            foreach (var spawned in UnityEngine.Object.FindObjectsOfType<Zenmetor.ContractKiller3.Drone.Drone>())
                if (spawned.droneRef.id == unitId && spawned.roomBehaviour.CurrentRoom != null && spawned.destructible.hp > 0f)
                    return spawned;
            var drone = Placed<Zenmetor.ContractKiller3.Drone.Drone, MechanicalDestructible>(unitId);
            drone.InitByRef(Env.play.reference.Get<DroneRef>(unitId), false);
            return drone;
        }

        // One of the scene's end-of-mission sequences.
        static FinalSequence Sequence(ObjectiveFinalSequenceType type)
        {
            var sequence = new GameObject(type.ToString()).AddComponent<FinalSequence>();
            sequence.sequenceType = type;
            return sequence;
        }

        internal static void Kill(Unit unit)
        {
            unit.destructible.ReceiveDamage(null, new DamageDescription(1000f, 1, 1, 1, false, false));
        }

        // A mission of two bosses is won by the kill of the last one: a minion's death and the
        // first boss's do not end it; the closing kill plays the scene's win sequence.
        [Fact]
        public void TheLastBossKillWinsTheBossObjective()
        {
            Started.Program();
            var win = Sequence(ObjectiveFinalSequenceType.PVEWin);
            var controller = GameplayOn("Mission_two_bosses");
            Assert.IsType<ObjectiveKillBoss>(controller.Objective);

            Kill(Enemy("drone_minion"));
            Kill(Enemy("drone_boss"));
            Assert.Equal(ObjectiveResult.None, controller.Objective.Result);
            var last = Enemy("drone_boss");
            Kill(last);
            Assert.Equal(ObjectiveResult.BossKilled, controller.Objective.Result);
            Assert.False(last.destructible.enabled);
            Assert.Equal(new[] { win }, controller.FinalSequences);
        }

        static PlayerNode Node(Component room, PlayerNode.NodeType type, PlayerNode.ObjectiveType objective = default)
        {
            var node = new GameObject(type + "_" + objective).AddComponent<PlayerNode>();
            node.transform.parent = room.transform;
            node.Type = type;
            node.NodeObjectiveType = objective;
            return node;
        }

        // A stealth mission takes one of the level's stealth exits, and the other objective nodes
        // and the last room's finish leave the level; reaching another node does not end it, the
        // exit wins it with the stealth win, made from the equipped skin's cut-scene.
        [Fact]
        public void ReachingTheStealthExitWinsTheStealthObjective()
        {
            Started.Program();
            var room = new GameObject("room").AddComponent<Room>();
            var finish = Node(room, PlayerNode.NodeType.Finish);
            var bombSpot = Node(room, PlayerNode.NodeType.Objective, PlayerNode.ObjectiveType.BomberPlant);
            var exit = Node(room, PlayerNode.NodeType.Objective, PlayerNode.ObjectiveType.Stealth);
            room.Init(false);
            var gameplay = GameplayOn("Mission_stealth");
            PlayerOn(gameplay);
            var objective = gameplay.Objective;
            Assert.IsType<ObjectiveStealthSneak>(objective);
            Assert.False(finish.gameObject.activeSelf);
            Assert.False(bombSpot.gameObject.activeSelf);

            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(Node(room, PlayerNode.NodeType.Other));
            Assert.Equal(ObjectiveResult.None, objective.Result);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(exit);
            Assert.Equal(ObjectiveResult.LastNodeReached, objective.Result);
            var win = Assert.IsType<StealthCutsceneSequence>(Assert.Single(gameplay.FinalSequences));
            Assert.Equal(ObjectiveFinalSequenceType.StealthWin, win.sequenceType);
        }

        // The player's character, as the scene's PlayerController loads it, on a node.
        internal static PlayerUnit PlayerOn(ObjectiveController gameplay, PlayerNode node = null)
        {
            var players = new GameObject("players").AddComponent<PlayerController>();
            players.enabled = false;
            var player = Placed<PlayerUnit, Destructible>("player");
            typeof(PlayerController).GetProperty("Protagonist").SetValue(players, player);
            typeof(GameplayController).GetField("_playerController", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(gameplay.GetComponent<GameplayController>(), players);
            if (node != null) player.travelingBehaviour.PlaceOnNode(node);
            return player;
        }

        // At the bomb spot the bomb's button shows; the bomb is planted by holding still there
        // for bomb_activation_time (1 s), an interruption starts it over, and the planted bomb
        // (the mission's one) wins the mission.
        [Fact]
        public void HoldingStillAtTheBombSpotPlantsTheBombAndWins()
        {
            Started.Program();
            Env.play.SetTutorialStep(TutorialData.Step.Completed, true);
            ((CGSOffline)Env.cgs).SaveOfflineGame();
            Started.Program(newGame: false);
            var gameplay = GameplayOn("Mission_bombs");
            var objective = Assert.IsType<ObjectivePlantBomb>(gameplay.Objective);
            var spot = Node(new GameObject("room").transform, PlayerNode.NodeType.Objective, PlayerNode.ObjectiveType.BomberPlant);
            var bomb = new GameObject("bomb").AddComponent<Bomb>();
            bomb.transform.parent = spot.transform;
            PlayerOn(gameplay, spot);

            GameMessenger.Get<MessagePlayerCanActivateBomb>().Send(true, true);
            Assert.True(bomb.gameObject.activeSelf && bomb.CanBeActivated);
            GameMessenger.Get<MessageBombPlantingStarted>().Send();
            Frames.RunUntil(() => false, 20);
            GameMessenger.Get<MessageBombPlantingInterrupted>().Send();
            GameMessenger.Get<MessageBombPlantingStarted>().Send();
            Frames.RunUntil(() => false, 20);
            Assert.Equal(ObjectiveResult.None, objective.Result);
            Frames.RunUntil(() => objective.Result != ObjectiveResult.None, 20);
            Assert.Equal(ObjectiveResult.AllBombsPlanted, objective.Result);
            Assert.True(bomb.Activated && !bomb.CanBeActivated);
        }

        // The player's death fails whatever the mission's objective and leaving forfeits it
        // (a released exit button does not), each with the death sequence, not the win; the
        // first result stays.
        [Fact]
        public void ThePlayersDeathFailsTheObjectiveAndLeavingForfeitsIt()
        {
            Started.Program();
            Sequence(ObjectiveFinalSequenceType.PVEWin);
            var death = Sequence(ObjectiveFinalSequenceType.FailByDeath);
            var died = GameplayOn("Mission_001");
            GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.Died);
            var left = GameplayOn("Mission_001");
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, false);
            Assert.Equal(ObjectiveResult.None, left.Objective.Result);
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);

            Assert.Equal(ObjectiveResult.PlayerDied, died.Objective.Result);
            Assert.Equal(ObjectiveResult.Forfeit, left.Objective.Result);
            Assert.Equal(new[] { death }, died.FinalSequences);
            Assert.Equal(new[] { death }, left.FinalSequences);
        }
    }
}
