/*
 * Holds the current PvP session and its Photon flow.
 */
using Zenmetor.AOps;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SyncPvP;
using UnityEngine;

namespace Services
{
    public class SyncPvpService: Service, ISyncPvpService
    {
        public ISyncPvpSession session
        {
            get { return _session; }
        }

        public IFunc<SyncPvpMatchStartProgress, SyncPvpMatchStartResult> StartMatch(string skinId, long activeBoostsCount)
        {
            return null;
        }

        public void FinishMatch()
        {
            if (_photonFlow != null)
            {
                // FinishMatch disposes the flow if one exists and clears both references, so
                // session reads null afterwards. Nulling the flow after Dispose keeps a repeated
                // FinishMatch from disposing it twice.
                _photonFlow.Dispose();
                _photonFlow = null;
            }

            _session = null;
        }

        private ISyncPvpSession _session;
        private Zenmetor.ContractKiller3.SyncPvP.IPhotonFlow _photonFlow;
        private Zenmetor.ContractKiller3.SyncPvP.IMatchmakingFlow _matchmakingFlow;
    }
}
