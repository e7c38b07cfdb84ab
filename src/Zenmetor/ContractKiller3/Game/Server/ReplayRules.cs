#define LOGGER
#define NON_OVERLAPPING_SEGMENTS
#define LINE_OF_COMBAT
#define HEALTH_LABEL
#define HUD_CASTLE_COUNTDOWN
#define HUD_CLAN
#define WAR_STARS
#define REDUCE_STARS
#define RELEASE_MODE
#define ZIP_REPLAY_BUCKET
#define NEW_BUCKETS_TEST
#if (UNITY_IPHONE || UNITY_ANDROID) && !UNITY_EDITOR
	#undef LOGGER
	#undef ENABLE_PROFILER
#endif

using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

using BackingStore = System.Byte;
using Bid = System.UInt64;
using BucketFileId = System.UInt64;
using BucketFolderId = System.UInt64;
using CoinsType = System.Int32;
using contractID = System.Byte;
using CoordsType = System.Int32;
using DefenderLoseCount = System.Int32;
using Duration = System.UInt32;
using GuildFID = System.Int64;
using GuildVID = System.Int64;
using IFace = zenmetor.Telbeto.Telbeto;
using KillingsType = System.Int32;
using LevelId = System.UInt32;
using Loot = System.UInt32;
using LootType = System.UInt32;
using NocturnalOptionInt = System.UInt32;
using NukedType = System.Int32;
using Score = System.Int32;
using ServerAgeSecs = System.Int64;
using StarOptionInt = System.UInt32;
using TrapIDType = System.Byte;
using upgradeLev = System.Byte;
using WavesType = System.UInt16;
using UpdatedStates = System.Collections.Generic.Dictionary<zenmetor.Telbeto.DocumentType , zenmetor.Telbeto.TelbetoDocument>;
using Generic = System.Collections.Generic;

using AttackResultType = System.Int32;
using RandomNoType = System.Int32;
using SeedType = System.Int32;
using HealthType = System.Single;
using LitJson;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class ReplayRules
	{
		#region CKTV Constatns
		public const string CKTV_BUCKET_DIR = "contractkiller3";
		public const string CKTV_REPLAYS_SUBDIR = "replays";
		#endregion

		private PlayRules _playRules;
		private ClanWarRules _attackerRules;
		private IReference _reference;

		public ReplayRules(PlayRules playRules, ClanWarRules attackerRules)
		{
			_playRules = playRules;
			_attackerRules = attackerRules;
			_reference = playRules.reference;
		}
	}	
}
