/*
 * A UnitNode subtype that adds no members; its type alone sets these nodes apart.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneNode : UnitNode
	{
	}
}
