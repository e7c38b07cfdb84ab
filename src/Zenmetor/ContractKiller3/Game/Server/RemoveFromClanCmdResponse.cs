/*
 * Reply to removing someone from a clan, holding a status with fixed values 0 to 4 and a clan
 * leave time.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class RemoveFromClanCmdResponse: BaseResponse
{
	public enum Status
	{
		Success = 0,
		InvalidAccessLevel = 1,
		CannotRemoveLeader = 2,
        NoClan = 3,
        ClanWarNotEnded = 4,
	}
	public Status status;
	public System.DateTime clanLeaveTime;
}


}
