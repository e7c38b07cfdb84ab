/*
 * Reference data listing several pack ids, where IPackRef holds a single one.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface IMultiplePacksRef
	{
		List<InternedString> pack_id { get; set; }
	}
}
