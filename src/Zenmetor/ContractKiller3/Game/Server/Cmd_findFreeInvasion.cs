/*
 * Exchange-flow command with an empty request; its typed response carries one timestamp,
 * findFreeTime.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class FindFreeInvasionCmdResponse: BaseResponse
	{
		public System.DateTime findFreeTime;
	}

	public class Cmd_findFreeInvasion: EmptyReqCmd<FindFreeInvasionCmdResponse>
	{
		public override string command { get { return "findFreeInvasion"; } }
		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Exchange;
		}
	}

}
