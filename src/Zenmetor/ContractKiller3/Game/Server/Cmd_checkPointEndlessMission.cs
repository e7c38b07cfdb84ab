/*
 * Sends an endless-mission checkpoint as a Question-flow command. The parameters carry the extra
 * score, the current floor, the armor damage taken and the consumables used. The typed response
 * returns a status, reward ids, the server time and a reward index. GenericCmd does the building,
 * sending and decoding; this class supplies only the command name and the flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{

public class CheckPointEndlessMissionCmdParams: Cmd.Parameters
{
	public int additionalScore;
	public int currentFloor;
	public float armorSufferedDamage;
	/// <summary>
	/// Starts as an empty list rather than null, so callers can add consumables without creating
	/// the list first.
	/// </summary>
	public List<MissionResult.Consumable> usedConsumables = new List<MissionResult.Consumable>();
}

public class CheckPointEndlessMissionCmdResponse: BaseResponse
{
	public enum Status
	{
		OK = 0,
		/// <summary>
		/// INVALID_SCORE is the only status besides OK; a status left at its default reads as OK.
		/// </summary>
		INVALID_SCORE,
	}

	public Status status;
	public List<string> rewards;
	public System.DateTime serverTime;
	public int endlessModeRewardIndex;
}

public class Cmd_checkPointEndlessMission: GenericCmd<CheckPointEndlessMissionCmdParams, CheckPointEndlessMissionCmdResponse>
{
	public Cmd_checkPointEndlessMission(CheckPointEndlessMissionCmdParams p) : base(p){}

	public override string command { get { return "checkPointEndlessMission"; } }
	protected override CmdFlow GetFlow()
	{
		return CmdFlow.Question;
	}
}
}
