/*
 * Events for switching between scope, third person and first person views.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public enum ViewTransitionEvents
	{
		ScopeToThirdPlayerAppearance,
		ThirdToScopePlayerDisappearance,
		ThirdToFirstPlayerUnhideInCover,
		FirstToThirdPlayerHideInCover
	}
}
