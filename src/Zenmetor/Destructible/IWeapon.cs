/*
 * Weapon as seen by destruction code: its transform, a settable untyped owner, an impact force
 * factor and a corpse flag.
 */
using UnityEngine;

namespace Zenmetor.Destructible;

public interface IWeapon
{
	Transform transform { get; }

	object owner { get; set; }

	float impactForceFactor { get; }

	bool isCorpseGenerated { get; }
}
