/*
 * Exchange command that asks the server to set the rank of a clan member, chosen by user id.
 * BuildResponse decodes the reply into Response, which holds a Status from this class's enum and
 * the rank the server reports back. HandleResponse passes it to OnResponse when one is attached.
 * No HandleDefaultResponse override is defined here, so any default handling comes from the base
 * class.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_setRankInClan: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "setRankInClan"; } }
		public class Parameters: Cmd.Parameters
		{
			public string userId;
			public ClanMemberState.Rank rank;
			
		}
		public Cmd_setRankInClan.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public Cmd_setRankInClan.Status status;
		public ClanMemberState.Rank newMemberRank;
		
	}
	
	#endregion
	
	/// <summary>
	/// Values are set explicitly from 0 to 2; Success is 0, so a Response whose status is left
	/// unset reads as Success.
	/// </summary>
	public enum Status
	{
		Success = 0,
		Player_not_found = 1,
		cannot_be_permission = 2,
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_setRankInClan(Cmd_setRankInClan.Request.Parameters args)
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
