/*
 * Exchange command that starts an invasion mission, with a flag for paying in currency. The reply
 * names the mission id and gives the enemy's ai, sg and robot levels plus a start time.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class StartInvasionMissionCmdParams: Cmd.Parameters
	{
		public bool forCurrency;
	}

	public class StartInvasionMissionCmdResponse: BaseResponse
	{
		public string mission_id;

		public int enemy_ai_level;
		public int enemy_sg_level;
		public int enemy_robot_level;

		public System.DateTime startTime;
	}

	public class Cmd_startInvasionMission: GenericCmd<StartInvasionMissionCmdParams, StartInvasionMissionCmdResponse>
	{
		public Cmd_startInvasionMission(StartInvasionMissionCmdParams p) : base(p){}

		public override string command { get { return "startInvasionMission"; } }
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
	}
}
