/*
 * Final sequence kinds for objectives, covering the intro, wins, fails, intel and bullet camera.
 */
using System;

namespace Zenmetor.ContractKiller3
{
	[Serializable]
	public enum ObjectiveFinalSequenceType
	{
		Intro,
		PVEWin,
		FailByDeath,
		FailByTime,
		BombWin,
		BombFail,
		StealthWin,
		StealthFail,
		Intel,
		BulletCamera,
		PVPWin,
		PVPPreWin
	}
}
