/*
 * Sound ids for each drone sound event, held as interned strings; they line up with
 * IDroneSoundModel's Activate, Die, idle, move and Shoot calls.
 */
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	public interface IDroneSoundRef
	{
		InternedString activate_sound_id { get; set; }

		InternedString death_sound_id { get; set; }

		InternedString idle_sound_id { get; set; }

		InternedString move_sound_id { get; set; }

		InternedString shoot_sound_id { get; set; }
	}
}
