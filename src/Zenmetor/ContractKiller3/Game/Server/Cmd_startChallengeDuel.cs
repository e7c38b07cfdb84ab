/*
 * Directive that starts a challenge duel against an opponent id, with an optional revenged mail id
 * and a start time. Construction sends the wrapped parameters to BuildRequest. Replies decode into
 * Response and reach OnResponse; the default path gives a locally built Response with result "OK".
 * Both are skipped when OnResponse is null.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_startChallengeDuel: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "startChallengeDuel"; } }
		public class Parameters: Cmd.Parameters
		{
			public string opponentID;
			public string revengedMailID;
			public System.DateTime startDuelTime;
			
		}
		public Cmd_startChallengeDuel.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_startChallengeDuel(Cmd_startChallengeDuel.Request.Parameters args)
	{
		var request = new Request();
		request.parameters = args;
		BuildRequest(request);
	}
	
	
	protected override CmdFlow GetFlow()
	{
		
		return CmdFlow.Directive;
		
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
	
	
	protected override void HandleDefaultResponse()
	{
		if(OnResponse != null)
			OnResponse(new Response() { result = "OK" });
	}
	
	
	
	
	
}
}
