/*
 * Counts how many times each IAP reward was handed out. IAPRewardsData keeps a serialized list of
 * RewardRecord entries, found by linear search on reward id. A record is created with count zero
 * the first time its reward is given.
 */
using Zenmetor.ContractKiller3.Game;
using System;

using System.Collections.Generic;



using UnityEngine;


namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class RewardRecord
	{	
		/// <summary>
		/// SerializeField lets Unity serialize these private fields, which change only through the
		/// constructor and IncreaseGivenCount.
		/// </summary>
		[SerializeField]
		string reward_id;
		[SerializeField]
		int given_count;
		
		public RewardRecord(string rewardId)
		{
			reward_id = rewardId;
			given_count = 0;
		}
		
		public string GetRewardId() { return reward_id; }
		public int getGivenCount() { return given_count; }
		public void IncreaseGivenCount() { given_count++; }
	};
	
	[Serializable]
	public class IAPRewardsData
	{
		[SerializeField]
		List<RewardRecord> records = new List<RewardRecord>();
		
		public IAPRewardsData()
		{}
		
		/// <summary>
		/// Unknown ids read as 0 without adding a record.
		/// </summary>
		public int GetRewardGivenCount(string rewardId)
		{
			var record = GetRecord(rewardId);
			return (record == null)? 0 : record.getGivenCount();
		}
		
		public void RewardWasGiven(string rewardId)
		{
			// Example: the first call for id r creates r at 0 and increments it to 1; a second
			// call finds r and makes it 2.
			GetOrCreateRecord(rewardId).IncreaseGivenCount();
		}
		
		RewardRecord GetOrCreateRecord(string rewardId)
		{
			var rec = GetRecord(rewardId);
			if(rec == null)
			{
				rec = new RewardRecord(rewardId);
				records.Add(rec);
			}
			return rec;
		}
		
		RewardRecord GetRecord(string rewardId)
		{
            return records.Find((r) => { return r.GetRewardId() == rewardId; });
		}
	}
}
