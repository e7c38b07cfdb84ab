/*
 * Feeds the game's messages to objective components and collects, through the Results subscriber,
 * every result they send through MessageObjectiveResult. The FinalSequence objects of the three
 * end types are created first, and the subscription comes before any objective exists.
 * Unsubscribing and destroying happen before the assertions, so heard holds exactly what the three
 * objectives reported, in order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Tests.Gameplay
{
    public class ObjectiveTests
    {
        class Results : MessageObjectiveResult.ISubscriber
        {
            public readonly List<ObjectiveResult> heard = new List<ObjectiveResult>();
            public void OnObjectiveResult(ObjectiveResult result) { heard.Add(result); }
        }

        // An objective gives the mission's result once, through MessageObjectiveResult: the duel is
        // won by the opponent's death and lost when the player drops out; a stealth mission fails
        // at the first alerting shout.
        [Fact]
        public void ObjectivesReportTheirFirstResultOnce()
        {
            // The scene's end sequences that these objectives ask for.
            var sequences = System.Array.ConvertAll(new[] { ObjectiveFinalSequenceType.PVEWin, ObjectiveFinalSequenceType.FailByDeath, ObjectiveFinalSequenceType.StealthFail },
                type => { var sequence = new GameObject().AddComponent<FinalSequence>(); sequence.sequenceType = type; return sequence; });
            var results = new Results();
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(results);

            var won = new GameObject("duel").AddComponent<ObjectiveKillSyncOpponent>();
            GameMessenger.Get<MessageSyncPvpPlayerKilled>().SendWin(true);
            // The win keeps its headshot flag, and the lose that follows leaves the result at
            // KilledSyncOpponent, since only the first result counts.
            Assert.True(won.isHeadshot);
            GameMessenger.Get<MessageSyncPvpPlayerKilled>().SendLose(false);
            Assert.Equal(ObjectiveResult.KilledSyncOpponent, won.Result);

            var lost = new GameObject("duel").AddComponent<ObjectiveKillSyncOpponent>();
            // Although won still exists, this message adds only lost's SyncDisconnected to heard.
            GameMessenger.Get<MessageSyncPvpPlayerDisconnected>().SendLose();
            Assert.Equal(ObjectiveResult.SyncDisconnected, lost.Result);

            var sneak = new GameObject("stealth").AddComponent<ObjectiveStealthSneak>();
            GameMessenger.Get<MessageAllertingShout>().Send();
            // Two shouts give a single result, reported as PlayerDied.
            GameMessenger.Get<MessageAllertingShout>().Send();

            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(results);
            foreach (var component in new Component[] { won, lost, sneak }.Concat(sequences))
                Object.DestroyImmediate(component.gameObject);
            Assert.Equal(new[] { ObjectiveResult.KilledSyncOpponent, ObjectiveResult.SyncDisconnected, ObjectiveResult.PlayerDied }, results.heard);
            // Of the three results, IsVictory holds only for the kill.
            Assert.Equal(new[] { true, false, false }, results.heard.ConvertAll(ObjectiveController.IsVictory));
        }
    }
}
