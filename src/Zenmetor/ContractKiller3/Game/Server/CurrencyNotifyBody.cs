/*
 * Body carrying an int gainHc, which stays 0 unless it is set.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CurrencyNotifyBody
	{
		public int gainHc = 0;
	}
}
