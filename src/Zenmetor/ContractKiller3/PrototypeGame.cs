/*
 * Starts the mission set in Mission. It notifies analytics, reseeds Unity's random generator from
 * the tick count, and registers PvE or walled-garden missions with Env.play. It then shows a modal
 * wait dialog until queued network operations flush, and finally pauses background music and loads
 * the level.
 */
using Analytics;
using Zenmetor.SoundManager;
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
namespace Zenmetor.ContractKiller3
{
	public static class PrototypeGame
	{
		public static MissionDescriptor Mission;
		public static void Start()
		{
			Analytics.Calculator.OnGameplayStarted();
			UnityEngine.Random.seed = System.Environment.TickCount;
			if (PrototypeGame.Mission.IsPVEMission || PrototypeGame.Mission.IsWalledGarden)
			{
				if (PrototypeGame.Mission.IsEndless)
				{
					// Endless missions also pass the ticket id, or null when no ticket is
					// attached.
					Env.play.endless.StartMission(PrototypeGame.Mission.Ref.id, (PrototypeGame.Mission.ticket == null) ? null : PrototypeGame.Mission.ticket.id);
				}
				else
				{
					Env.play.StartMission(PrototypeGame.Mission.Ref.id);
				}
			}
			DialogWait.ShowModal();
			Env.netflow.FlushOperationsQueue(delegate
			{
				DialogWait.HideModal();
				Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(1f, Zenmetor.SoundManager.AudioType.BackgroundMusic);
				LevelLoader.Load();
			});
		}
		public static void RecordLevelLoadStart()
		{
		}
		public static void RecordLevelLoadFinish()
		{
		}
	}
}
