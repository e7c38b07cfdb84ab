/*
 * Action-button plate part that adds nothing to ActionButtonPlatePart.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class EMPGrenadePlatePart : ActionButtonPlatePart
	{
	}
}
