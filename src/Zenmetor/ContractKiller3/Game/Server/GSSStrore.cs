/*
 * Four store identifiers named in lowercase; appstore is 0 and the default.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public enum GSSStrore
	{
		appstore,
		googleplay,
		amazon,
		tstore
	}
}
