/*
 * Directive that saves an MDUTutorialState on the server together with two extra strings, p1 and
 * p2. The constructor hands a Request wrapping the parameters to BuildRequest. A decoded Response,
 * or on the default path a local one with result "OK", goes to OnResponse when a listener is set.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_setMDUTutorialState: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "setMDUTutorialState"; } }
		public class Parameters: Cmd.Parameters
		{
			public MDUTutorialState state;
			public string p1;
			public string p2;
			
		}
		public Cmd_setMDUTutorialState.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_setMDUTutorialState(Cmd_setMDUTutorialState.Request.Parameters args)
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
