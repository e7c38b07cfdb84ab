/*
 * Lifecycle of a server command, from pending start to a response or failure.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum CmdState
	{
		PendingForStart,
		SentAndWaitingForResponse,
		ReceivedResponse,
		Failed
	}
}
