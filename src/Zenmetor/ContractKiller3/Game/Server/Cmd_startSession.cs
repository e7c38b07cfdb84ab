/*
 * Opens a game session as a Question-flow command. It sends the locale and GSSConsummationData and
 * receives the full GameState, the server time, a build tag, the last leaderboard sync time and
 * the active leaderboards. The constructor wraps the parameters through BuildRequest.
 * BuildResponse decodes the reply and HandleResponse passes it to OnResponse if one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Game.Server
{

public class Cmd_startSession: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "startSession"; } }
		public class Parameters: Cmd.Parameters
		{
			public string locale;
			public GSSConsummationData gssConsummationData;
			
		}
		public Cmd_startSession.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public GameState data;
		public System.DateTime serverTime;
		public string buildTag;
		public System.DateTime lastLeaderboardSync;
		public System.Collections.Generic.List<LeaderboardInfo> activeLeaderboards;
		
	}
	
	#endregion
	
	
	public Action<Response> OnResponse;
	
	public Cmd_startSession(Cmd_startSession.Request.Parameters args)
	{
		var request = new Request();
		request.parameters = args;
		BuildRequest(request);
	}
	
	
	protected override CmdFlow GetFlow()
	{
		
		return CmdFlow.Question;
		
	}
	
	
	/// <summary>
	/// Returns the localized LID_LOADING_PROFILE text as this command's status message.
	/// </summary>
	public override string GetStatusMessage()
	{
		return Strings.GetParticularString("Message when game is loading player data from server", "LID_LOADING_PROFILE");
		
	}
	
	
	/// <summary>
	/// Returning false opts this command out of play-state synchronization.
	/// </summary>
	protected override bool IsPlayStateSynchronizationRequired()
	{
		return false;
	}
	
	
	protected override object BuildResponse(string response)
	{
		return Zenmetor.JSON.JSONCodec.Decode<Response>(response, "Zenmetor.ContractKiller3.Game.Server.");
		
	}
	
	/// <summary>
	/// No HandleDefaultResponse override exists here, so listeners get only decoded server
	/// responses from this class.
	/// </summary>
	protected override void HandleResponse()
	{
		if(this.OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	
	
	
	
}
}
