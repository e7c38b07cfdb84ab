/*
 * A hash set of strings with no members of its own.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class StringSet : HashSet<string>
	{
		public StringSet()
		{
		}
	}
}
