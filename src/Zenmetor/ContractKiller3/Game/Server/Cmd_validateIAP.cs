/*
 * Asks the server to validate an in-app purchase as a Directive, sending the platform and a
 * product id with its receipt. Replies are decoded into the shared IAPResponse type and passed to
 * OnResponse. The default path passes a new IAPResponse with default fields. The status text is
 * overridden, and the timeout comes from the netflow setting for IAP validation.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;



namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_validateIAP: Cmd
{
	/// <summary>
	/// Copy of the request's product id, set in the constructor.
	/// </summary>
	public string associatedProductId;

	
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "IAPValidate"; } }

		public class Parameters: Cmd.Parameters
		{
			public class TelbetoValidationData
			{
				public string productId;
				public string receipt;
			}

			public PlatformType platform;
			public TelbetoValidationData data;
		}
		public Cmd_validateIAP.Request.Parameters parameters;
	}
	
	#endregion
	
	public Action<IAPResponse> OnResponse;
	
	public Cmd_validateIAP(Cmd_validateIAP.Request.Parameters args)
	{
		var request = new Request();
		request.parameters = args;
		BuildRequest(request);
		
		// Runs after BuildRequest and reads args.data, so args.data must not be null.
		this.associatedProductId = args.data.productId;
	}
	
	
	protected override CmdFlow GetFlow()
	{
		return CmdFlow.Directive;
	}
	
	
	public override string GetStatusMessage()
	{
		return Strings.GetParticularString("Message when game requesting server to validate IAP purchase", "LID_YOUR_PURCHASE_IS_BEING_PROCESSED");
	}
	
	
	public override float TimeOut()
	{
		return Env.netflow.GetOperationTimeout(Services.OperationCode.RequestIAPValidate);
	}
	
	
	protected override object BuildResponse(string response)
	{
		return Zenmetor.JSON.JSONCodec.Decode<IAPResponse>(response, "Zenmetor.ContractKiller3.Game.Server.");
		
	}
	
	protected override void HandleResponse()
	{
		if(this.OnResponse != null)
			OnResponse((IAPResponse)this.response);
		
	}
	
	
	/// <summary>
	/// A default IAPResponse has shouldFinalize and consumed set to false and errorType at its enum
	/// default.
	/// </summary>
	protected override void HandleDefaultResponse()
	{
		if(OnResponse != null)
			OnResponse(new IAPResponse());
	}
	
	
}



}
