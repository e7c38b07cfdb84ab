/*
 * Works out a configured effect's value for a level by indexing its per-level list, clamping high
 * levels to the last entry; an empty list leaves value zero.
 */
namespace Zenmetor.ContractKiller3
{

using Zenmetor.ContractKiller3.Model;
using UnityEngine;

public class GameplayEffect
{
	private readonly float _value;

	public GameplayEffect(GameplayEffectRef eff, int level)
	{
		conf = eff;
		lvl = level;

		if (conf.valuesByLevel.Count == 0)
		{
			return;
		}

		int idx = Mathf.Min(lvl - 1, conf.valuesByLevel.Count - 1);
		_value = conf.valuesByLevel[idx];
	}

	public GameplayEffectRef conf { get; private set; }
	public int lvl { get; private set; }
	public float value
	{
		get { return _value; }
	}
}

}
