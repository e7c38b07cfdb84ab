/*
 * Holds a base's PVP settings as fixed values. One constructor derives them from the room set,
 * unit set, upgrades and player level through a plain BaseDescriptor. The other takes them
 * directly, and the overrides return the stored values.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class BaseDescriptorPVP : BaseDescriptor
	{
			int _ai_level;
			int _sentry_gun_level;
			float _player_health;
			float _tier;

			public BaseDescriptorPVP(string roomSetId, string unitSetId, List<Zenmetor.ContractKiller3.Model.BaseUpgradeRef> baseUpgrades, int playerLevel)
			{
				_roomSetId = roomSetId;
				// A temporary BaseDescriptor computes AI level, sentry gun level, health and
				// power, which are then copied into fields.
				BaseDescriptor bd = new BaseDescriptor(roomSetId, unitSetId, baseUpgrades, playerLevel);
				_ai_level = bd.ai_level;
				_sentry_gun_level = bd.sentry_gun_level;
				_player_health = bd.player_health;
				_power = bd.power;
				// Tier is the first tier upgrade's value plus one, so a value of 2 gives 3; with
				// no such upgrade it is 1.
				int index = baseUpgrades.FindIndex(bup => bup.parameter_id == Zenmetor.ContractKiller3.Model.UpgradeType.base_parameter_tier);
				if (index < 0)
					_tier = 1.0f;
				else
					_tier = (float)(baseUpgrades[index].parameter_value + 1d);
			}

			/// <summary>
			/// Takes values already worked out, so no upgrade lookup happens.
			/// </summary>
			public BaseDescriptorPVP(string roomSetId, long power, int ai_level, int sentry_gun_level, float player_health, float tier)
			{
				_roomSetId = roomSetId;
				_power = power;
				_ai_level = ai_level;
				_sentry_gun_level = sentry_gun_level;
				_player_health = player_health;
				_tier = tier;
			}

			public override int ai_level { get { return _ai_level; } }
			public override int sentry_gun_level { get { return _sentry_gun_level; } }
			public override float player_health { get { return _player_health; } }
			public override float Tier { get { return _tier; } }
	}
}
