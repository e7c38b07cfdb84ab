/*
 * Exchange-flow command that sends an invasion mission's result and stats. The reply says whether
 * it was won and carries points, dropped store item ids and the server time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Services;

namespace Zenmetor.ContractKiller3.Game.Server
{

	public class FinishInvasionMissionCmdParams: Cmd.Parameters
	{
		public MissionResult result;
		public MissionStats stats;
	}

	public class FinishInvasionMissionCmdResponse: BaseResponse
	{
		public bool win;
		public int points;
		public List<string> dropped_store_items;
		public System.DateTime serverTime;
	}

	/// <summary>
	/// GenericCmd builds the request and decodes the reply; only the command name and the flow are
	/// set here.
	/// </summary>
	public class Cmd_finishInvasionMission: GenericCmd<FinishInvasionMissionCmdParams, FinishInvasionMissionCmdResponse>
	{
		public Cmd_finishInvasionMission(FinishInvasionMissionCmdParams p) : base(p){}

		public override string command { get { return "finishInvasionMission"; } }
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
	}
}
