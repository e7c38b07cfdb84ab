/*
 * Builds, for each enemy appearance tag, a pool of head, body and legs prefab paths from the
 * reference data for one navmesh and chapter. It then hands out paths so that the least-used ones
 * are picked first. Init filters appearance refs through GetAppearanceRefs and merges each ref's
 * three part sets into one BodyPart per tag and part type. It then trims each BodyPart to a random
 * subset no larger than the requested size. GetBodypartsForSetting must follow Init; it picks one
 * path per part type and raises that path's usage count, so repeated calls for one tag spread
 * across the kept prefabs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EnemyAppearanceController
	{
		public class Logger: LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("EAC");
			}
		}

		/// <summary>
		/// Prefab paths for one tag and part type, each with a count of how often it has been
		/// handed out.
		/// </summary>
		class BodyPart
		{
			private readonly string _enemyTag;
			private readonly PartType _type;

			private List<Prefab> _prefabs = new List<Prefab>(); //path to prefab and usage count

			public BodyPart(string enemyTag, PartType partType)
			{
				_enemyTag = enemyTag;
				_type = partType;
			}

			public string EnemyTag
			{
				get { return _enemyTag; }
			}
			public PartType Type
			{
				get { return _type; }
			}

			public void AddPrefabPath(string prefabPath) 
			{
				// Duplicate paths are ignored, so a prefab that appears in several appearance
				// refs' sets is stored once.
				if(_prefabs.Find(delegate(Prefab p) { return p.Path == prefabPath; }) == null)
				{
					_prefabs.Add(new Prefab{Path = prefabPath});
				}
			}

			public void RemoveExcessElements(int maxCount) 
			{
				// Drops prefabs at random indices until maxCount remain; for example, 5 paths with
				// maxCount 2 lose three random entries, and a maxCount of zero or less empties the
				// list.
				while(_prefabs.Count > maxCount)
				{
					_prefabs.Remove(_prefabs[UnityEngine.Random.Range(0, _prefabs.Count)]);
				}
			}

			/// <summary>
			/// Picks uniformly at random among the prefabs that share the lowest usage count, then
			/// counts the pick. With counts 1, 0, 0 the choice is between the last two; once both
			/// are used, all three sit at 1 and tie again. The list must not be empty.
			/// </summary>
			public string GetPrefabPathAndIncreaseUsage() 
			{
				int minUsageCount = GetPrefabWithMinUsageCount();

				var candidates = _prefabs.FindAll(delegate(Prefab p) { return p.UsageCount == minUsageCount; });

				var prefab = candidates[UnityEngine.Random.Range(0, candidates.Count)];

				prefab.UsageCount++;

				return prefab.Path;
			}

			public override string ToString()
			{
				string res = string.Format("[BodyPart: EnemyTag={0}, Type={1}]", EnemyTag, Type);
				foreach(var b in _prefabs)
				{
					res += string.Format("\n    path={0}, usageCount={1}", b.Path, b.UsageCount);
				}
				return res;
			}

			int GetPrefabWithMinUsageCount()
			{
				// Starts at int.MaxValue so the first prefab always lowers it.
				int minCount = int.MaxValue;

				foreach(var p in _prefabs)
				{
					if(p.UsageCount < minCount)
					{
						minCount = p.UsageCount;
					}
				}

				return minCount;
			}

			class Prefab
			{
				public string Path = null;
				public int UsageCount = 0;
			}
		}

		private enum PartType
		{
			Head,
			Body,
			Legs
		}

		private List<BodyPart> _parts;

		/// <summary>
		/// Rebuilds _parts from scratch on each call, so usage counts from earlier calls start
		/// again at zero.
		/// </summary>
		public void Init(string navmeshId, InternedString chapterId, int appearancesCount, IReference reference, Dictionary<InternedString, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			_parts = new List<BodyPart>();

			var enemyAppearanceRefs = GetAppearanceRefs(navmeshId, chapterId, reference, enemyAppearanceOverrides);
			foreach(var appearanceRef in enemyAppearanceRefs)
			{
				AddParts(_parts, appearanceRef, reference);
			}

			// appearancesCount caps how many prefabs each tag and part type keeps, and it is
			// applied only after all refs are merged.
			RemoveExcessElements(_parts, appearancesCount);
		}

		/// <summary>
		/// Looks up each part type by tag; Init must have created all three parts for enemyTag,
		/// since a missing pair leaves no BodyPart to draw from.
		/// </summary>
		public Bodyparts GetBodypartsForSetting(string enemyTag, IReference reference)
		{
			var res = new Bodyparts();

			res.Head = GetRandomPartPrefabPath(_parts, enemyTag, PartType.Head);
			res.Body = GetRandomPartPrefabPath(_parts, enemyTag, PartType.Body);
			res.Legs = GetRandomPartPrefabPath(_parts, enemyTag, PartType.Legs);

			return res;
		}

		/// <summary>
		/// Selects appearance refs for a navmesh and chapter, swapping in an override by id where
		/// one exists.
		/// </summary>
		public static IEnumerable<EnemyAppearanceRef> GetAppearanceRefs(string navmeshId, InternedString chapterId, IReference reference, Dictionary<InternedString, EnemyAppearanceRef> enemyAppearanceOverrides)
		{
			var enemiesAppearanceRefs = new List<EnemyAppearanceRef>();

			bool onlyAssignedEnemies = false;
			// Without a chapter id, the chapter's use_only_assigned_enemies flag is not read, so
			// the broader matching below applies.
			if(!InternedString.IsNullOrEmpty(chapterId))
			{
				onlyAssignedEnemies = reference.Get<ChapterRef>(chapterId).use_only_assigned_enemies;
			}

			var allEnemyAppearanceRefs = reference.GetAll<EnemyAppearanceRef>();
			foreach(var enemyAppRef in allEnemyAppearanceRefs)
			{
				bool suitableForNavmeshAndChapter = false;
				// In assigned-only mode, a ref matches on chapter alone, whatever its navmesh.
				if(onlyAssignedEnemies)
				{
					if(enemyAppRef.chapter_id == chapterId)
					{
						suitableForNavmeshAndChapter = true;
					}
				}
				else
				{
					// Otherwise, a ref with a chapter must match that chapter and, if it names a
					// navmesh, that navmesh too; a ref without a chapter matches on navmesh alone.
					// Example: a ref with chapter c1 and no navmesh is kept for chapter c1 on any
					// navmesh.
					if(!enemyAppRef.chapter_id.IsNull())
					{
						if(enemyAppRef.navmesh_id != null)
						{
							if(enemyAppRef.chapter_id == chapterId && enemyAppRef.navmesh_id == navmeshId)
							{
								suitableForNavmeshAndChapter = true;
							}
						}
						else
						{
							if(enemyAppRef.chapter_id == chapterId)
							{
								suitableForNavmeshAndChapter = true;
							}
						}
					}
					else
					{
						// no chapter specified
						if(enemyAppRef.navmesh_id == navmeshId)
						{
							suitableForNavmeshAndChapter = true;
						}
					}
				}

				if(suitableForNavmeshAndChapter)
				{	
					// An override replaces a ref only after the original passed the filter, so
					// overrides never add refs on their own.
					if(enemyAppearanceOverrides != null && enemyAppearanceOverrides.ContainsKey(enemyAppRef.id)) 
					{
						enemiesAppearanceRefs.Add(enemyAppearanceOverrides[enemyAppRef.id]);
					}
					else
					{
						enemiesAppearanceRefs.Add(enemyAppRef);
					}
				}
			}

			return enemiesAppearanceRefs;
		}

		private static void AddParts(List<BodyPart> parts, EnemyAppearanceRef appRef, IReference reference)
		{
            // All three part sets of one ref go under the same tag, so refs sharing a tag pool
            // their prefabs.
            var bodyPartsTag = appRef.enemy_appearance_tag;

			AddParts(parts, PartType.Head, appRef.heads_set_id, bodyPartsTag, reference);
			AddParts(parts, PartType.Body, appRef.bodies_set_id, bodyPartsTag, reference);
			AddParts(parts, PartType.Legs, appRef.legs_set_id, bodyPartsTag, reference);
		}

		private static void AddParts(List<BodyPart> parts, PartType partType, string setId, string enemyTag, IReference reference)
		{
			BodyPart part = GetOrCreateBodyPart(parts, enemyTag, partType);

			var partsSet = reference.Get<BodyPartsSetRef>(setId);

			foreach(var prefabPath in partsSet.parts_prefabs)
			{
				part.AddPrefabPath(prefabPath);
			}
		}

		/// <summary>
		/// Keeps exactly one BodyPart per tag and type pair by linear search, creating it on first
		/// use.
		/// </summary>
		private static BodyPart GetOrCreateBodyPart(List<BodyPart> parts, string enemyTag, PartType partType)
		{
			var part = parts.Find(delegate(BodyPart p) { return p.EnemyTag == enemyTag && p.Type == partType; });

			if(part == null)
			{
				part = new BodyPart(enemyTag, partType);
				parts.Add(part);
			}

			return part;
		}

		private static void RemoveExcessElements(List<BodyPart> parts, int maxIndividualCount)
		{
			foreach(var p in parts)
			{
				p.RemoveExcessElements(maxIndividualCount);
			}
		}

		private static string GetRandomPartPrefabPath(List<BodyPart> parts, string enemyTag, PartType partType) 
		{
			// Uses the same tag and type match as GetOrCreateBodyPart; part is null if Init added
			// nothing for this pair.
			var part = parts.Find(delegate(BodyPart p) { return p.EnemyTag == enemyTag && p.Type == partType; });

			var path = part.GetPrefabPathAndIncreaseUsage();

			return path;
		}

		private static void LogParts(string caption, List<BodyPart> parts)
		{
			string str = caption + "\n";
			foreach(var p in parts)
			{
				str += p.ToString() + "\n";
			}
		}
	}
}
