/*
 * Serializable notification body listing the mission ids whose rewards are doubled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CVAOfferDoubleRewardNotifyBody
	{
		public List<string> doubleRewardsMissionIds; 
	}
}
