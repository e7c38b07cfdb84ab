/*
 * Action-button plate part that adds nothing to ActionButtonPlatePart.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
	public class StickyGrenadePlatePart : ActionButtonPlatePart
	{
	}
}
