using System;
using Zenmetor;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Telbeto action that also carries a ClanState for subclasses to use.
	/// </summary>
	public abstract class ClanStateBaseAction<TResponse> : BaseTelbetoRequestAction<TResponse> where TResponse : AbstractTelbetoResponseMessage
	{
		public ClanState clanState;
	}
}
