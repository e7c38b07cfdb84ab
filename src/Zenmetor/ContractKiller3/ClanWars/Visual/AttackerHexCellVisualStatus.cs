/*
 * Attacker-side status visual for a cell: it shows a rank layer for the cell's defender and takes
 * that layer's cell name as the number label. With the CktvActive flag set, the defender comes
 * from the local copy filled by InitForCktv; otherwise it comes from the live cell data. When the
 * flag is off and the war is finished at server time, updates stop and the cell keeps its last
 * look.
 */
using Zenmetor.ContractKiller3.Game.Server;
using static Zenmetor.ContractKiller3.Model.ClanMemberState;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
    /// <summary>
    /// Handles state changing visual callbacks for attacker clan. <see cref="HexCellVisualStatus" />.
    /// </summary>
    public class AttackerHexCellVisualStatus : HexCellVisualStatus
    {
        private static string BRIDGES_CONTROLLER_PREFAB = "ClanWars/Prefabs/AttackerBridges";
        
        private bool _cktvHasDefender;
        private Rank _cktvRank;

        protected override void UpdateCell()
        {
            // Both the rank layer and the base update are skipped once the war is over, unless
            // CktvActive is set.
            if (Env.flags.Has(EnvFlags.CktvActive) || !Env.clan.warRules.IsWarFinished(Env.serverTime.UtcNow))
            {
                UpdateRankLayer();
                base.UpdateCell();
            }
        }

        /// <summary>
        /// Returns true when a rank layer was applied and false when there is no defender. The
        /// label changes only when a current layer exists.
        /// </summary>
        protected virtual bool UpdateRankLayer()
        {
            if (Env.flags.Has(EnvFlags.CktvActive))
            {
                // Use local state.
                if (_cktvHasDefender)
                {
                    UpdateRankLayer(_cktvRank);
                    if (rankLayers.currentLayer != null)
                    {
                        cellNumberLabel = rankLayers.currentLayer.cellName;
                    }

                    return true;
                }
            }
            else
            {
                // Use cell data
                ClanWarsCellData cell = _gui.cell;
                if (cell.hasDefender)
                {
                    UpdateRankLayer(cell.defender.rank);
                    cellNumberLabel = rankLayers.currentLayer != null ? rankLayers.currentLayer.cellName : cellNumberLabel;
                    return true;
                }
            }

            return false;
        }

        public override void InitGui(CellGui gui, IBridgesProvider bridgesProvider)
        {
            base.InitGui(gui, bridgesProvider);
            
            // Clearing the local defender stops a reused status from showing an earlier defender
            // before InitForCktv runs again.
            _cktvHasDefender = false;
        }

        /// <summary>
        ///     Initializes information about other clan members. Used when CKTV is active.
        /// </summary>
        /// <param name="cell">Information about cell from CKTV real clan on war.</param>
        internal void InitForCktv(ClanWarsCellData cell)
        {
            if(cell == null)
            {
                throw new ArgumentNullException("cell");
            }
            // In CKTV mode the status keeps no bridges provider; the defender comes from the given
            // cell data.
            _bridgesProvider = null;

            if (cell.hasDefender)
            {
                _cktvHasDefender = cell.hasDefender;
                _cktvRank = cell.defender.rank;
            }
            else
            {
                _cktvHasDefender = false;
            }
        }

        protected override string GetBridgesControllerPrefab()
        {
            return BRIDGES_CONTROLLER_PREFAB;
        }
    }
}
