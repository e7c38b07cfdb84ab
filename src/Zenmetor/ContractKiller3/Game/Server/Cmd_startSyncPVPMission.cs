/*
 * Exchange command that starts a synchronous PvP mission from a mission id and an active boost
 * count, and returns a weapon id. Instead of a callback, the result is delivered through a
 * FutureFunc created in the constructor and exposed read-only as operation.
 */
using UnityEngine;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.PackagesExtensions.AOps;

using Zenmetor.AOps;

using Zenmetor.AOps;

namespace Zenmetor.ContractKiller3.Game.Server
{
public class Cmd_startSyncPVPMission: Cmd
{
	#region Request
	
	public class Request: CmdRequest
	{
		public override string command { get { return "startSyncPVPMission"; } }
		public class Parameters: Cmd.Parameters
		{
			public string missionID;
			public long activeBoostsCount;
			
		}
		public Cmd_startSyncPVPMission.Request.Parameters parameters;
	}
	
	#endregion
	
	#region Response
	
	public class Response: BaseResponse
	{
		public string weaponId;
		
	}
	
	#endregion
	
	private FutureFunc<Cmd_startSyncPVPMission.Response> _operation;
	public IFunc<Cmd_startSyncPVPMission.Response> operation { get { return _operation; } }
	public Cmd_startSyncPVPMission(Cmd_startSyncPVPMission.Request.Parameters args)
	{
		_operation = new FutureFunc<Cmd_startSyncPVPMission.Response>();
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
	
	/// <summary>
	/// The isFinished check skips Finish if the future was already completed. After this runs,
	/// operation returns null, so callers must take their reference before the reply is handled.
	/// </summary>
	protected override void HandleResponse()
	{
		if(!_operation.isFinished)
			_operation.Finish((Response)this.response);
		
		_operation = null;
	}
	
	
	
	
	
}
}
