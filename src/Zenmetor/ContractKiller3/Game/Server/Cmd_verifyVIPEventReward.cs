/*
 * Exchange command that sends a list of VIP event reward ids under the server command
 * "verifyVIPEventRewards" and receives the ids the server verified. The reply is decoded into
 * Response and handed to OnResponse when it is set. This class defines no default-response
 * override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{

public class Cmd_verifyVIPEventReward: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "verifyVIPEventRewards"; } }
		public class Parameters: Cmd.Parameters
		{
			public System.Collections.Generic.List<string> rewardIds;
			
		}
		public Cmd_verifyVIPEventReward.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public System.Collections.Generic.List<string> verifiedRewardIds;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters args)
	{
		var request = new Request();
		request.parameters = args;
		BuildRequest(request);
	}
	
	
	protected override CmdFlow GetFlow()
	{
		
		return CmdFlow.Exchange;
		
	}
	
	
	
	
	protected override object BuildResponse(string response)
	{
		return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		
	}
	
	protected override void HandleResponse()
	{
		if(this.OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	
	
	
	
}
}
