/*
 * Directive that starts a duel with an opponent id, a revenged mail id and an allIn flag. The
 * constructor builds the Request from these parameters through BuildRequest. The decoded Response,
 * or a local one with result "OK" on the default path, is handed to OnResponse when it is set.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_startDuel: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "startDuel"; } }
		public class Parameters: Cmd.Parameters
		{
			public string opponentID;
			public string revengedMailID;
			public bool allIn;
			
		}
		public Cmd_startDuel.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_startDuel(Cmd_startDuel.Request.Parameters args)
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
