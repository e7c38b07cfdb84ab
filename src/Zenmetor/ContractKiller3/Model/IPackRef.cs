/*
 * Reference data tied to one pack id, where IMultiplePacksRef holds a list.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface IPackRef
	{
		InternedString pack_id { get; set; }
	}
}
