/*
 * Directive asking the server to evolve a robot, paying the given price in the named currency,
 * with a conversion flag.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class EvolveRobotCmdParams: Cmd.Parameters
	{
		public string robotId;
		public string currency;
		public bool conversion;
		public long price;
	}
	public class Cmd_evolveRobot: GenericCmd<EvolveRobotCmdParams, DefaultResponse>
	{
		public Cmd_evolveRobot(EvolveRobotCmdParams p) : base(p){}
		public override string command { get { return "evolveRobot"; } }

		/// <summary>
		/// Hands listeners a new, empty DefaultResponse built locally, not one decoded from the
		/// server.
		/// </summary>
		protected override void HandleDefaultResponse()
		{
			if(OnResponse != null)
				OnResponse(new DefaultResponse());
		}

		protected override CmdFlow GetFlow()
		{
			return CmdFlow.Directive;
		}
	}
}
