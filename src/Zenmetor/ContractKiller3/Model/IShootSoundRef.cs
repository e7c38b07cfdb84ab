/*
 * Reference data carrying one shoot sound id.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface IShootSoundRef
	{
		InternedString shoot_sound_id { get; set; }
	}
}
