/*
 * Runs matchmaking through server commands. FindMatch joins a room and remembers how to leave it,
 * StartMatch starts play for a mission, and CancelMatch leaves the remembered room.
 */
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.Game.Server;
using Services;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.SyncPvP
{
    public class TelbeToMatchmaking : IMatchmakingFlow
    {
        private Cmd_leaveRoom.Request.Parameters _leaveRequestParameters = null;

        public IFunc<SyncPvpMatchData> FindMatch(string userId, Dictionary<ExitGames.PUN.CloudRegionCode, int> regionsPing)
        {
            return Env.cgs.SendCmd_joinRoom(new Cmd_joinSMMRoom.Request.Parameters
                {
                    regions = regionsPing,
                    photonUserId = userId
                })
                .Do(op =>
                    {
                        // Records the user, region and room from the join result so that
                        // CancelMatch can leave that room later.
                        _leaveRequestParameters = new Cmd_leaveRoom.Request.Parameters
                        {
                            photonUserId = userId,
                            region = op.result.region,
                            room = op.result.room
                        };
                    })
                .ToFunc(op => new SyncPvpMatchData
                {
                    region = op.result.region,
                    missionId = op.result.mission,
                    roomId = op.result.room,
                    groupId = op.result.group,
                    playerId = op.result.playerId
                });
        }

        public IFunc<string> StartMatch(string missionId, long activeBoostsCount)
        {
            return Env.play.StartSyncPvp(missionId, activeBoostsCount);
        }

        public void CancelMatch()
        {
            // Does nothing before a join has been recorded. Clearing the parameters afterwards
            // means repeated calls send the leave command only once.
            if (_leaveRequestParameters != null)
            {
                // No callback is passed, so the result of the leave command is not observed.
                Env.cgs.SendCmd_leaveRoom(_leaveRequestParameters, null);
                _leaveRequestParameters = null;
            }
        }
    }
}
