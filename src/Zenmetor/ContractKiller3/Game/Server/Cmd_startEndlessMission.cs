/*
 * Question-flow command that starts an endless mission from a mission id and a ticket id. It gets
 * back reward ids, the server time and a reward index. GenericCmd supplies the request and reply
 * handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Services;

namespace Zenmetor.ContractKiller3.Game.Server
{

public class StartEndlessMissionCmdParams: Cmd.Parameters
{
	public string missionID;
	public string ticketID;
}

public class StartEndlessMissionCmdResponse: BaseResponse
{
	public List<string> rewards;
	public System.DateTime serverTime;
	public int endlessModeRewardIndex;
}

public class Cmd_startEndlessMission: GenericCmd<StartEndlessMissionCmdParams, StartEndlessMissionCmdResponse>
{
	public Cmd_startEndlessMission(StartEndlessMissionCmdParams p) : base(p){}

	public override string command { get { return "startEndlessMission"; } }
	protected override CmdFlow GetFlow()
	{
		return CmdFlow.Question;
	}
}
}
