/*
 * A common value with an interned id that can be invalidated.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface ICommonValue
	{
		InternedString id { get; }

		void Invalidate();
	}
}
