/*
 * Applies a server push about the start or finish of a clan war fight to the local war rules.
 * Start picks a handler from the push subject. An unknown subject gets no handler and clears
 * shouldBeExecuted, so Done completes it as a success. Execute runs the chosen handler once and
 * skips pushes sent before the last clan war state update. A handler that applies the push sets
 * success, fightCoord and reward but leaves the action Started until Done is called; a handler
 * that cannot apply it calls Done itself, which fails the action.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game
{
    /// <summary>
    /// Обработка пуша о начале или конце нападения
    /// </summary>
    public class HandleAttackerPushAction : SuccessableAction
    {
        /// <summary>
        /// Cleared for a subject with no handler, which makes Done succeed without anything being
        /// run.
        /// </summary>
        public bool shouldBeExecuted = true;
        /// <summary>
        /// Set as soon as Execute is entered, whether or not a handler then runs.
        /// </summary>
        public bool executed;
        /// <summary>
        /// Filled by the handlers with the fight's map coordinate and the reward returned by the
        /// war rules.
        /// </summary>
        public Server.Coord fightCoord;
        public RewardData reward;

        public HandleAttackerPushAction(ServerPushPacket packet)
        {
            _push = packet;
        }

        public override string ToString()
        {
            return "HandleAttackerPushAction" +
                   "\npush:" + _push.body +
                   "\n" + _push.subject +
                   "\nexecuted:" + executed;
        }

        /// <summary>
        /// Does nothing unless the action is still Started, so a second call after it has completed
        /// is ignored.
        /// </summary>
        public void Done()
        {
            if (actionState != ActionState.Started)
            {
                return;
            }

            if (!success && shouldBeExecuted)
            {
                Fail();
            }
            else
            {
                Success();
            }
        }

        /// <summary>
        /// Chosen in Start, and set to null after its single run in Execute.
        /// </summary>
        private Action _handler;
        private readonly ServerPushPacket _push;

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Clan.WarRules.HandleAttackerPushAction");
            }
        }

        public override void Start()
        {
            executed = false;

                switch (_push.subject)
                {
                    case "ClanWars_startFight_Push":
                        _handler = StartFight;
                        break;
                    case "ClanWars_finishFight_Push":
                        _handler = FinishFight;
                        break;
                    default:
                        shouldBeExecuted = false;
                        break;
                }
            base.Start();
        }

        public void Execute()
        {
            executed = true;
            try
            {
                // A push sent before the last clan war state update is treated as stale and marked
                // successful without running the handler.
                if (_push.sendTime < Env.clan.lastClanWarStateUpdate)
                {
                    Success();
                    return;
                }

                if (_handler != null)
                {
                    _handler();
                    _handler = null;
                }
            }
            catch (Exception exn)
            {
                // Exceptions, for example from decoding the body, are logged and the action is
                // closed through Done. If success was not set yet and a handler was expected, Done
                // fails it.
                Crittercism.Crittercism.LogHandledException(exn);
                Done();
            }
        }

        private void StartFight()
        {
            ClanWarStartFightBody body = JSON.JSONCodec.Decode<ClanWarStartFightBody>(_push.body, "Zenmetor.ContractKiller3.Game.Server.");
            fightCoord = body.coord;

            // A fight starts only at a coordinate that CoordCanBeAttacked allows; otherwise Done
            // closes the action without success.
            if (Env.clan.warRules.CoordCanBeAttacked(body.coord))
            {
                // Missing trap levels become an empty dictionary, while missing deactivated traps
                // stay null instead of an empty set.
                var startFightData = Env.clan.warRules.StartFight(body.coord, body.attackerId, body.defender, Env.serverTime.UtcNow, body.enemyTrapsLevels ?? new Dictionary<string, int>(),
                                         body.deactivatedTraps == null ? null : new HashSet<string>(body.deactivatedTraps));
                reward = startFightData.reward;
                success = true;
            }
            else
            {
                Done();
            }
        }

        private void FinishFight()
        {
            ClanWarFinishFightBody body = JSON.JSONCodec.Decode<ClanWarFinishFightBody>(_push.body, "Zenmetor.ContractKiller3.Game.Server.");

            // A finish push applies only when a fight is active for the id in the body. The result
            // is then computed against the current member's player id.
            var fight = Env.clan.warRules.GetActiveFight(body.attackerId);
            if (fight != null)
            {
                fightCoord = fight.coord;
                reward = Env.clan.warRules.FinishFight(Env.clan.rules.GetCurrentMember().player_info.playerId,
                    body.attackerId, body.win, Env.serverTime.UtcNow);
                success = true;
                return;
            }

            Done();
        }
    }
}
