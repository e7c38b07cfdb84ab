/*
 * Serializable record holding only a completed mission's id.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CompletedMissionData
	{
		public string Id;

		public CompletedMissionData(string id)
		{
			Id = id;
		}
	}
}
