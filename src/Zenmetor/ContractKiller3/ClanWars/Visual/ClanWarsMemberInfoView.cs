/*
 * Renders one rank's variant of a clan-member row, and is only visible when the member's rank
 * matches memberRank. Outside war it shows base power, assigned defender cells, bridges left and
 * the remove button. In war it shows attack power. The attack-or-wait plate, the attacks-left
 * count and the cooldown text are refreshed in both modes. CheckAndUpdateTimer lets the owning row
 * refresh only the countdown and learn when it has reached zero.
 */
using System;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
        public class ClanWarsMemberInfoView : MonoBehaviour
        {
                public ClanMemberState.Rank memberRank;
                public LabelLocalization memberName;
                public LabelLocalization power;
                public LabelLocalization dronePower;
                public LabelLocalization cellName;
                public RankIcon rank;
                
                public GameObject DefenderPlate;
                public GameObject AttackerPlate;
                public GameObject WaitingPlate;
                
                public LabelLocalization TimeLeftForNextAttack;
                 
                public LabelLocalization WarLeftAttacksLabel;
                
                public GameObject selectedIndicator;
                public GameObject bridgesBlock;
                public GameObject bridgesContent;
                public LabelLocalization bridgesCountLabel;

				public GameObject RemoveButton;
				
				public GameObject unassignedDefender;

                /// <summary>
                /// Returns early for views of other ranks, so only the matching view does any
                /// lookups.
                /// </summary>
                public void UpdateView(ClanMemberState state, bool war)
                {
                        var active = state.rank == memberRank;
                        gameObject.SetActive(active);
                        if (!active)
                                return;
                        memberName.nonLocalizedText = state.player_info.nickName;
                        power.nonLocalizedText = Strings.GetStringFormat("LID_DEPLOY_CELL_PW", !war ? state.basePower.ToShortString() : state.attackPower.ToShortString());
                        dronePower.nonLocalizedText = Strings.GetStringFormat("LID_DEPLOY_CELL_PW", state.supportDronePower.ToShortString());
                        bridgesBlock.SetActive(!war);
						cellName.nonLocalizedText = string.Empty;
						if (war)
						{
							RemoveButton.SetActive(false);
						}
						else
						{
							// Bridges left is the cap for the member's contribution experience
							// minus the cells they hold; for example, a cap of 3 with 1 cell shows
							// "2". With no cells, the unassigned indicator shows. The remove
							// button appears only when the member holds a cell and the base is in
							// edit mode.
							var coords = Env.clan.defenderRules.GetCoordsOfDefender(state.player_info.playerId);
							unassignedDefender.SetActive(coords.Count == 0);
							bridgesContent.SetActive(coords.Count > 0);
							if (coords.Count > 0)
							{
								var max = Env.play.rules.GetPersonalRules().GetMaxBridgesCountByContribExp(state.contribExp);
								bridgesCountLabel.nonLocalizedText = (max - coords.Count).ToString();
							}
						   RemoveButton.SetActive(coords.Count > 0 && Env.clan.defenderRules.IsBaseInEditMode());
						}
                        rank.Init(state.rank);
                        DefenderPlate.SetActive(!war);
                        var canAttack = Env.clan.warRules.PlayerCanAttack(state.player_info.playerId, Env.serverTime.UtcNow);
                        AttackerPlate.SetActive(war && canAttack);
                        WaitingPlate.SetActive(war && !canAttack);
						// Attacks left is the season's turn count minus the fights logged, clamped
						// to at least 1. For example, 3 turns and 3 fights show "1", and with no
						// season reference it also shows 1.
						if (canAttack)
						{
	                        var log = Env.clan.warRules.GetFightsLog(state.player_info.playerId);
	                        var count = log == null ? 0 : log.fights.Count;
	                        var seasonRef = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
	                        var left = Math.Max(seasonRef == null ? 1 : seasonRef.countOfTurnsForPlayer - count, 1);
	                        WarLeftAttacksLabel.nonLocalizedText = left.ToString();
						}
						else
						{
							TimeLeftForNextAttack.nonLocalizedText = Env.clan.warRules.GetTimeTillNextAttack(state.player_info.playerId, Env.serverTime.UtcNow).ToStringStyle1();
						}
                }
                
                /// <summary>
                /// Returns false once the time left is zero or negative, without touching the
                /// label, so the caller rebuilds the view.
                /// </summary>
                public bool CheckAndUpdateTimer(ClanMemberState state)
                {
                    var timeSpan = Env.clan.warRules.GetTimeTillNextAttack(state.player_info.playerId, Env.serverTime.UtcNow);
                    if (timeSpan > TimeSpan.Zero)
                    {
                        TimeLeftForNextAttack.nonLocalizedText = timeSpan.ToStringStyle1();
                        return true;
                    }
                    return false;
                }
                
                public void Select(bool select)
                {
                        if (selectedIndicator != null)
                                selectedIndicator.SetActive(select);
                }
        }
}
