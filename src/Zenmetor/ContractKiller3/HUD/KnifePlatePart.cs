/*
 * Action-button plate part that adds nothing to ActionButtonPlatePart.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class KnifePlatePart : ActionButtonPlatePart
	{
	}
}
