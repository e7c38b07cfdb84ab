/*
 * Directive that unlocks a repeatable missions set by id, paying the given price in a named
 * currency type, with a conversion flag. The constructor wraps the parameters in a Request via
 * BuildRequest. A decoded Response reaches OnResponse when one is attached; the default path sends
 * a locally made Response whose result is "OK".
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_unlockRepeatableMissionsSet: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "unlockRepeatableMissionsSet"; } }
		public class Parameters: Cmd.Parameters
		{
			public string id;
			public long price;
			public string currencyType;
			public bool withConversion;
			
		}
		public Cmd_unlockRepeatableMissionsSet.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string result;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters args)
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
