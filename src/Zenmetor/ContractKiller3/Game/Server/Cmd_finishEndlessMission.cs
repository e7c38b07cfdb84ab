/*
 * Ends an endless mission as a Question-flow command. It sends the extra score, the floor reached
 * and the full MissionResult. The response has the same fields as the checkpoint reply: status,
 * reward ids, server time and reward index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{

public class FinishEndlessMissionCmdParams: Cmd.Parameters
{
	public int additionalScore;
	public int currentFloor;
	public MissionResult result;
}

public class FinishEndlessMissionCmdResponse: BaseResponse
{
	public enum Status
	{
		OK = 0,
		/// <summary>
		/// INVALID_SCORE is the only non-OK value; 0 is OK, so an unset status means OK.
		/// </summary>
		INVALID_SCORE,
	}

	public Status status;
	public List<string> rewards;
	public System.DateTime serverTime;
	public int endlessModeRewardIndex;
}

public class Cmd_finishEndlessMission: GenericCmd<FinishEndlessMissionCmdParams, FinishEndlessMissionCmdResponse>
{
	public Cmd_finishEndlessMission(FinishEndlessMissionCmdParams p) : base(p){}

	public override string command { get { return "finishEndlessMission"; } }
	protected override CmdFlow GetFlow()
	{
		return CmdFlow.Question;
	}
}
}
