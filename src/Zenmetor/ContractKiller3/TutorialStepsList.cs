/*
 * Holds the whole tutorial as a fixed, ordered list of step instances and walks it with one shared
 * enumerator. Seek restarts the enumerator from the top and leaves it on the first step of the
 * requested type. Next and NextChapter continue from that position, so Seek must be called before
 * either of them. Next skips steps marked ITutorialStepSeekOnly, which means such steps are
 * reached only through Seek; NextChapter also skips Interim steps. CacheLocalization localizes
 * every step in the list.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class TutorialStepsList
	{
		/// <summary>
		/// Shared cursor for Seek, Next and NextChapter. It is null until the first Seek, and it
		/// sits past the end after a failed Seek or once Next runs out.
		/// </summary>
		private IEnumerator<TutorialStep> _enumerator;
		/// <summary>
		/// The list order is the play order. Each entry is created once with the list and reused
		/// whenever Seek or Next returns it. If several entries share a Type, Seek lands on the
		/// first match.
		/// </summary>
		private List<TutorialStep> _steps = new List<TutorialStep>() {
			new TutorialStep_Start(),
			new TutorialStep_Mission_001(),
			new TutorialStep_ShowHands(),
			new TutorialStep_TapFireToZoom(),
			new TutorialStep_TapShootToKill(),
			new TutorialStep_TapCoverButton(),
			new TutorialStep_Mission_001_Finish(),
			new TutorialStep_After_Mission_001(),
			new TutorialStep_WaitForAssaultStore(),
			new TutorialStep_WaitForAssaultBuy(),
			new TutorialStep_BackFromStore(),
			new TutorialStep_After_Mission_001_WithAssault(),
			new TutorialStep_After_Mission_001_Finish(),
			new TutorialStep_Mission_002(),
			new TutorialStep_ChangeCoverRight02(),
			new TutorialStep_Mission02KillWave1(),
			new TutorialStep_ChangeCoverForward02(),
			new TutorialStep_Mission02KillWave2(),
			new TutorialStep_ChangeCoverForward03(),
			new TutorialStep_Mission02RoomChanged(),
			new TutorialStep_Mission_002_Finish(),
			new TutorialStep_After_Mission_002(),
			new TutorialStep_After_Mission_002_Finish(),
			new TutorialStep_Mission_003(),
			new TutorialStep_Mission_003_Finish(),
			new TutorialStep_After_Mission_003(),
			new TutorialStep_WaitForWeaponUpgradeScreen(),
			new TutorialStep_TapWeaponStat(),
			new TutorialStep_WaitForUpgradeBuy(),
			new TutorialStep_BackFromWeaponUpgrade(),
			new TutorialStep_After_Mission_003_WithUpgrade(),
			new TutorialStep_After_Mission_003_Finish(),
			new TutorialStep_Mission_004(),
			new TutorialStep_Mission_004_TapKnifeButton1(),
			new TutorialStep_Mission_004_KillWithKnife1(),
			new TutorialStep_Mission_004_TapKnifeButton2(),
			new TutorialStep_Mission_004_KillWithKnife2(),
			new TutorialStep_Mission_004_ChangeCoverForward(),
			new TutorialStep_Mission_004_PlantBomb(),
			new TutorialStep_Mission_004_Finish(),
			new TutorialStep_Wait_For_Mission_005(),
			new TutorialStep_Mission_005(),
			new TutorialStep_Mission_005_WaitForSecondWave(),
			new TutorialStep_Mission_005_ChooseRocket(),
			new TutorialStep_Mission_005_FireRocket(),
			new TutorialStep_Mission_005_Finish(),
			new TutorialStep_Until_After_Mission_006(),
			new TutorialStep_After_Mission_006(),
			new TutorialStep_After_Mission_006_Finish(),
			new TutorialStep_Mission_1001(),
			new TutorialStep_Mission_1001_Finish(),
			new TutorialStep_WaitForSomeMissions(),
			new TutorialStep_Cheat_BeforePVP(),
			new TutorialStep_Collect_Map(),
			new TutorialStep_Collect_WaitForButton(),
			new TutorialStep_Base_Map(),
			new TutorialStep_Base_WaitForBaseCategoryScreen(),
			new TutorialStep_Base_WaitForUpgradeScreen(),
			new TutorialStep_Base_TapStat(),
			new TutorialStep_Base_WaitForUpgradeBuy(),
			new TutorialStep_Base_MapWithUpgrade(),
			new TutorialStep_PVP_Map(),
			new TutorialStep_PVP_WaitForLanding(),
			new TutorialStep_PVP_WaitForMatch(),
			new TutorialStep_PVP_WaitForAttack(),
			new TutorialStep_PVP_WaitForMissionFinish(),
			new TutorialStep_PVP_Finish(),
			new TutorialStep_Cheat_All(),
			new TutorialStep_Complete(),
			new TutorialStep_Completed()
		};

		public TutorialStepsList()
		{
		}

		public void CacheLocalization(ITutorialLocalizer localizer)
		{
			foreach (TutorialStep step in _steps)
			{
				step.Localize(localizer);
			}
		}

		public TutorialStep Seek(Game.Server.TutorialData.Step stepType)
		{
			// A fresh enumerator is taken on every call, so seeking backwards works. If no step
			// matches, the enumerator ends past the last step and null is returned.
			_enumerator = _steps.GetEnumerator();
			while (_enumerator.MoveNext())
			{
				if (_enumerator.Current.Type == stepType)
				{
					return _enumerator.Current;
				}
			}
			return null;
		}

		public TutorialStep Next()
		{
			bool next = false;
			do
			{
				// Example: after Seek lands on TutorialStep_Cheat_BeforePVP, Next returns
				// TutorialStep_Collect_Map. If that step implements ITutorialStepSeekOnly, the
				// loop moves on to TutorialStep_Collect_WaitForButton instead, and so on.
				next = _enumerator.MoveNext();
			}
			while (next == true && _enumerator.Current is ITutorialStepSeekOnly);

			// Once MoveNext returns false, null is returned, and later calls keep returning null
			// because the enumerator stays at the end.
			return next == false ? null : _enumerator.Current;
		}

		public TutorialStep NextChapter()
		{
			TutorialStep step = null;
			do
			{
				// Next already skips seek-only steps; this loop also passes over Interim ones,
				// returning the first non-Interim step, or null at the end.
				step = Next();
			}
			while (step != null && step.Type == TutorialData.Step.Interim);

			return step;
		}
	}
}
