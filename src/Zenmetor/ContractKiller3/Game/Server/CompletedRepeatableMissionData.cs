/*
 * Serializable record of a completed mission that also stores the completion time passed in with
 * its id.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CompletedRepeatableMissionData : CompletedMissionData
    {
        public DateTime CompletionTime;
	
	    public CompletedRepeatableMissionData(string id, DateTime completionTime) : base(id)
	    {
		    CompletionTime = completionTime;
	    }
    }
}
