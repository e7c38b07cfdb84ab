/*
 * Takes the game from a menu or boot into a playable level. The static entry points release
 * downloadable packs and notify the screens manager before switching scenes. In the loader scene,
 * Start subscribes to the player-loaded and gameplay-loaded messages, keeps the object across
 * scene loads, announces that loading began and runs a coroutine over several frames. The
 * coroutine frees resources, loads the needed packs, loads and links the room scenes, sets up
 * navigation, assigns special enemies, prefetches units, and finally creates the music and
 * gameplay controller. Once both messages have arrived, the loader destroys itself and the loading
 * screen's callback hides the screen and sends the level-loaded message.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.StringInterning;
using Zenmetor.ContractKiller3.Model;
using Debug = UnityEngine.Debug;

namespace Zenmetor.ContractKiller3
{
	public partial class LevelLoader : MonoBehaviour, GameplayLoadedMessage.ISubscriber, PlayerLoadedMessage.ISubscriber
	{
		private const string LOADER_SCENE_NAME = "LevelLoader";

		/// <summary>
		/// Static so the value survives the scene switch between Load and the new loader's Start.
		/// In the shown code only Load sets it, and LoadingCoroutine reads it to decide whether
		/// wave sets are copied from the current mission.
		/// </summary>
		private static bool _startedFromLoad;

		/// <summary>
		/// Each flag is set by its own message handler, and loading completes only when both are
		/// true, whichever message arrives first.
		/// </summary>
		private bool _playerLoaded;
		private bool _gameplayLoaded;

		public static void Load()
		{
			ILoadingScreenStrategy strategy = new LoadingScreenStrategyGame();
			// Cleanup and the scene switch run inside the callback given to Show, so they happen
			// only when the loading screen strategy invokes it.
			strategy.Show(
				delegate ()
				{
					// Set before the scene load so the loader coroutine in the new scene sees it.
					_startedFromLoad = true;
					OnLoadLevel();

					Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.LOADER_SceneName));
					Application.LoadLevel(Env.props.SKU.Runtime.LOADER_SceneName);
				}
			);
		}

		/// <summary>
		/// Unlike Load, this switches scenes at once with no loading screen and leaves the static
		/// flag untouched.
		/// </summary>
		public static void LoadMenu()
		{
			OnLoadLevel();
			Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.MENU_SceneName));
			Application.LoadLevel(Env.props.SKU.Runtime.MENU_SceneName);
		}

		public static void LoadBoot()
		{
			OnLoadLevel();
			// Build index 0 is the first scene in the build settings.
			Application.LoadLevel(0);
		}

		public static void PrepareGameplay()
		{
			Utils.LoadAndInstantiate("Gameplay/Prefabs/GameplayController");
		}

		public static void LoadMusic()
		{
			string path = RefUtils.GetString(Env.play.reference, "emotion_music_prefab_path");
			Utils.LoadAndInstantiate(path);
		}

		// MonoBehaviour

		protected void Start()
		{
			_playerLoaded = _gameplayLoaded = false;

			// Subscribing before the coroutine starts means neither message can be missed;
			// OnDestroy removes both subscriptions.
			GameMessenger.Get<PlayerLoadedMessage>().Subscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);

			// Keeps the loader alive through any scene load while it waits for both messages;
			// CheckLoadCompletion destroys it explicitly.
			DontDestroyOnLoad(this);

			GameMessenger.Get<GameplayLoadStartedMessage>().Send();

			StartCoroutine(LoadingCoroutine());
		}

		private void OnDestroy()
		{
			GameMessenger.Get<PlayerLoadedMessage>().Unsubscribe(this);
			GameMessenger.Get<GameplayLoadedMessage>().Unsubscribe(this);
		}

		// PlayerLoadedMessage.ISubscriber

		public void OnPlayerLoaded()
		{
			_playerLoaded = true;
			CheckLoadCompletion();
		}

		// GameplayLoadedMessage.ISubscriber

		public void OnGameplayLoaded()
		{
			_gameplayLoaded = true;
			CheckLoadCompletion();
		}

		// Other

		private void OnLoadingScreenSkipped()
		{
			LoadingScreen.Hide();

			// Runs from the callback given to LoadingScreen.LoadComplete, so listeners hear of the
			// loaded level only after the screen is hidden.
			GameMessenger.Get<LevelLoadedMessage>().Send();

			// выгружаем какие-нибудь ресурсы, обязательно после завершения загрузки
			DelayedCall.ExecuteAfterFrames(delegate ()
			{
				Resources.UnloadUnusedAssets();
			}, 3);
		}

		/// <summary>
		/// Shared cleanup before every scene switch: it releases temporarily loaded packs, then
		/// pack and unused-pack unloading is tried, and the screens manager reacts only if an
		/// instance exists.
		/// </summary>
		private static void OnLoadLevel()
		{
			Env.dlc.dlc.UnloadTemporarilyLoadedPacks();
			Env.dlc.dlc.TryUnloadPacks();
			Env.dlc.dlc.TryUnloadUnusedPacks();

			if (ScreensManager.Instance != null)
			{
				ScreensManager.Instance.OnLoadLevel();
			}
		}

		private void CheckLoadCompletion()
		{
			// For example, if the player message comes first, only _playerLoaded becomes true and
			// nothing happens; the later gameplay message then completes the load.
			if (_playerLoaded && _gameplayLoaded)
			{
				Debug.Log("loading complete");
				// Unity defers Destroy to the end of the frame, so the handler passed to
				// LoadComplete still belongs to a live object when it is registered.
				Destroy(gameObject);
				LoadingScreen.LoadComplete(OnLoadingScreenSkipped);
			}
		}

		private IEnumerator LoadingCoroutine()
		{
			yield return StartCoroutine(Env.resourcesManager.UnloadForGameplay());

			PrototypeGame.RecordLevelLoadStart();

			List<RoomWaveSetRef> waveSets = null;

			if (_startedFromLoad)
			{
				// A copy, so removing unique rooms below leaves the mission's reference list
				// intact.
				waveSets = new List<RoomWaveSetRef>(PrototypeGame.Mission.Ref.room_wave_sets);
			}
			else
			{
				Singleton singleton = Singleton.Instance;
			}

			// Counts as not low-end when no quality settings exist.
			bool isLowEnd = Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.simplifiedGameplayEnvironment;
			bool emModeTicketUsed = PrototypeGame.Mission.IsEndless && PrototypeGame.Mission.ticket != null;

			// Example: with unique_rooms_count 2 and wave sets [A, B, C, D], a low-end device or
			// an endless mission with a ticket drops A and B to leave [C, D] and sets
			// uniqueRoomsCount to 0. Otherwise the count is copied, and LinkRooms later uses it to
			// choose pivots in endless mode.
			if ((isLowEnd || emModeTicketUsed) && PrototypeGame.Mission.Ref.unique_rooms_count > 0)
			{
				waveSets.RemoveRange(0, PrototypeGame.Mission.Ref.unique_rooms_count);
				PrototypeGame.Mission.uniqueRoomsCount = 0;
			}
			else
			{
				PrototypeGame.Mission.uniqueRoomsCount = PrototypeGame.Mission.Ref.unique_rooms_count;
			}

			// Computed before pack loading because the packs of the replacement appearances are
			// loaded too.
			Dictionary<InternedString, EnemyAppearanceRef> enemyOverrides = GetEnemiesAppearanceOverrides();

			yield return StartCoroutine(LoadNeededPacksCoroutine(waveSets, enemyOverrides));

			string navMesh = GetNavMesh(Env.play.reference, waveSets);
			Navigation.Load(navMesh);
			LoadRooms(waveSets);
			// Each yield null here pushes the next step into a later frame.
			yield return null;

			// Swaps node sets before the rooms are set up and linked in the next step.
			UpdateRoomsForSpecialUnits(waveSets);
			yield return null;

			LinkRooms(waveSets);

			foreach (Room room in Level.Instance.Rooms)
			{
				StaticBatchChecker.Check(room.gameObject);
			}

			Level.Instance.UnitsPool.Init(navMesh, PrototypeGame.Mission.Ref.chapter_id,
				Env.qualitySettings.Quality.currentQuality.AIDifferentAppearances,
				Env.play.reference, enemyOverrides);

			foreach (Room room in Level.Instance.Rooms)
			{
				RoomBatcher.Batch(room);
			}

			yield return YieldWaiters.WaitForEndOfFrame;

			// Doors, navigation pivots and player-node links are made only after batching and an
			// end-of-frame wait.
			SpawnRoomDoors();
			FillRoomsNavigationPivots();

			// this navmesh should be released after all preloads are done, but for endless mode it should be released later
			if (!PrototypeGame.Mission.IsEndless)
			{
				Navigation.Release();
			}

			ConnectRoomsPlayerNodes();
			yield return YieldWaiters.WaitForEndOfFrame;

			// Specialists are added before prefetching, so the units cached below include the
			// enemy types added to spawn actions.
			AddSpecialUnits();
			OverrideUnits();

			yield return StartCoroutine(PrefetchUnits());

			foreach (Room room in Level.Instance.Rooms)
			{
				// Rooms are deactivated only after their units are prefetched; music and the
				// gameplay controller come after.
				room.gameObject.SetActive(false);
			}

			LoadMusic();
			PrepareGameplay();

			Env.playTime.ResetTimeScale();

			Utils.LoadAndInstantiate("Effects/Prefabs/ShadowBlobs");
		}

		/// <summary>
		/// Each specialist of the mission takes at most one specialist spawn action. Units are
		/// shuffled and then stably sorted by descending power, so units of equal power keep a
		/// random order. Example: powers 5, 3, 5 put both 5s first, in shuffled order, then the 3.
		/// Each unit takes the first remaining action, by frontline, whose enemy classes contain
		/// its class.
		/// </summary>
		private void AddSpecialUnits()
		{
			try
			{
				Dictionary<string, DefensiveUnitRef> specialUnits = PrototypeGame.Mission.GetEnemySpecialists();

				if (specialUnits == null || specialUnits.Count == 0)
				{
					return;
				}

				List<global::SS.Action_Spawn> allSpawnActions = new List<global::SS.Action_Spawn>();

				for (int i = 0; i < Level.Instance.Rooms.Count; i++)
				{
					Room room = Level.Instance.Rooms[i];

					for (int j = 0; j < room.allSpawnActions.Length; j++)
					{
						if ((room.allSpawnActions[j] is global::SS.Action_SpawnSpecialistsByTypeOnNodes) ||
							(room.allSpawnActions[j] is global::SS.Action_SpawnSpecialistsByTypeOnSet))
						{
							// Actions without nodes are left out because the sort below reads each
							// action's first spawn node.
							if (room.allSpawnActions[j].GetSpawnNodes().Count > 0)
							{
								allSpawnActions.Add(room.allSpawnActions[j]);
							}
						}
					}
				}

				if (allSpawnActions.Count == 0)
				{
					return;
				}

				// allSpawnActions is ordered by the frontline of each action's first spawn node,
				// and Find below takes the first matching action in that order.
				allSpawnActions = allSpawnActions.OrderBy(s => s.GetSpawnNodes()[0].Frontline).ToList();

				List<DefensiveUnitRef> defensiveUnits = new List<DefensiveUnitRef>();

				foreach (KeyValuePair<string, DefensiveUnitRef> p in specialUnits)
				{
					string refId = p.Key;
					// Only the dictionary keys are used; each unit is looked up again in the
					// reference data by id.
					defensiveUnits.Add(Env.play.reference.Get<DefensiveUnitRef>(refId));
				}

				Utils.Shuffle(defensiveUnits);

				foreach (DefensiveUnitRef defUnit in defensiveUnits.OrderByDescending(u => PrototypeGame.Mission.GetTemplateRef(u).power))
				{
					var eClass = PrototypeGame.Mission.GetTemplateRef(defUnit).enemyClass;

					global::SS.Action_Spawn spawn = allSpawnActions.Find(s => s.GetEnemyClasses().Contains(eClass));

					if(spawn != null)
					{
						if(spawn is global::SS.Action_SpawnSpecialistsByTypeOnSet)
						{
							(spawn as global::SS.Action_SpawnSpecialistsByTypeOnSet).AddEnemy(defUnit.id);
							// Removing the action means a later unit of the same class goes to the
							// next matching action, or to none.
							allSpawnActions.Remove(spawn);
						}
						else if(spawn is global::SS.Action_SpawnSpecialistsByTypeOnNodes)
						{
							(spawn as global::SS.Action_SpawnSpecialistsByTypeOnNodes).AddEnemy(defUnit.id);
							allSpawnActions.Remove(spawn);
						}
					}
				}

				defensiveUnits.Clear();
				allSpawnActions.Clear();
			}
			catch (System.Exception e)
			{
				// Any failure is reported as a handled exception, so remaining specialists stay
				// unassigned but the loading coroutine continues.
				Zenmetor.Crittercism.Crittercism.LogHandledException(e);
			}
		}

		private void OverrideUnits()
		{
			List<string> overrideUnits = null;

			if(overrideUnits == null || overrideUnits.Count == 0)
			{
				return;
			}

			List<global::SS.Action_Spawn> allSpawnActions = new List<global::SS.Action_Spawn>();
			foreach(Room room in Level.Instance.Rooms)
			{
				allSpawnActions.AddRange(room.allSpawnActions);
			}

			List<string> allEnemiesClasses = new List<string>();
			foreach(global::SS.Action_Spawn spawn in allSpawnActions)
			{
				allEnemiesClasses.AddRange(spawn.GetEnemyClasses());
			}

			List<DefensiveUnitRef> defensiveUnits = overrideUnits.ConvertAll(u => Env.play.reference.Get<DefensiveUnitRef>(u));
			// This OrderBy result is discarded, so units are processed in the order they were
			// converted.
			defensiveUnits.OrderBy(e => allEnemiesClasses.Count(c => (InternedString)c == PrototypeGame.Mission.GetTemplateRef(e).enemyClass));

			foreach(DefensiveUnitRef defUnit in defensiveUnits)
			{
				InternedString eClass = PrototypeGame.Mission.GetTemplateRef(defUnit).enemyClass;
				foreach(global::SS.Action_Spawn spawn in allSpawnActions)
				{
					int idx = spawn.GetEnemyClasses().IndexOf(eClass);

					if(idx >= 0)
					{
						spawn.OverrideEnemy(defUnit.id, idx);
						allSpawnActions.Remove(spawn);
						break;
					}
				}
			}

			allSpawnActions.Clear();
			allSpawnActions = null;
			defensiveUnits.Clear();
			defensiveUnits = null;
			allEnemiesClasses.Clear();
			allEnemiesClasses = null;
		}

		/// <summary>
		/// The elite flag defaults to the mission's and is replaced by the flag of a "Full" spawn
		/// action. Non-invasion missions cache the types of each spawn action separately. Invasion
		/// missions gather a room's types by elite flag and cache them in one call per room. Each
		/// room is followed by an end-of-frame wait.
		/// </summary>
		private IEnumerator PrefetchUnits()
		{
			bool needCacheOnEachSpawnPoint = !PrototypeGame.Mission.IsInvasionMission;

			foreach (Room room in Level.Instance.Rooms)
			{
				// A new dictionary for each room, so invasion caching is grouped per room, not
				// across the level.
				Dictionary<bool, List<string>> unitIdsByElite = new Dictionary<bool, List<string>>();

				foreach (global::SS.Action_Spawn s in room.allSpawnActions)
				{
					bool elite = PrototypeGame.Mission.IsElite;

					if (s is global::SS.Action_SpawnEnemiesByTypeOnSetFull)
					{
						elite = (s as global::SS.Action_SpawnEnemiesByTypeOnSetFull).elite;
					}
					else if (s is global::SS.Action_SpawnEnemiesByTypeOnNodesFull)
					{
						elite = (s as global::SS.Action_SpawnEnemiesByTypeOnNodesFull).elite;
					}

					if (needCacheOnEachSpawnPoint)
					{
						Level.Instance.UnitsPool.CacheUnits(s.GetEnemyTypes(), elite);
					}
					else
					{
						List<string> unitsPool;
						if (!unitIdsByElite.TryGetValue(elite, out unitsPool))
						{
							unitsPool = new List<string>();
							unitIdsByElite.Add(elite, unitsPool);
						}

						unitsPool.AddRange(s.GetEnemyTypes());
					}
				}

				if (!needCacheOnEachSpawnPoint)
				{
					Level.Instance.UnitsPool.CacheUnits(unitIdsByElite);
				}

				yield return YieldWaiters.WaitForEndOfFrame;
			}
		}

		private void LoadRooms(List<RoomWaveSetRef> waveSets)
		{
			foreach (RoomWaveSetRef ws in waveSets)
			{
				Room.LoadAdditive(ws.Room);
			}
		}

		/// <summary>
		/// Returns an empty dictionary unless the opponent skin has an appearance. With one, every
		/// appearance sharing that appearance's tag maps to it by id, including the skin appearance
		/// itself.
		/// </summary>
		private Dictionary<InternedString, EnemyAppearanceRef> GetEnemiesAppearanceOverrides()
		{
			Dictionary<InternedString, EnemyAppearanceRef> dict = new Dictionary<InternedString, EnemyAppearanceRef>();

            if (!string.IsNullOrEmpty(PrototypeGame.Mission.OpponentSkinId))
            {
                PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>(PrototypeGame.Mission.OpponentSkinId);

                if (!InternedString.IsNullOrEmpty(skin.skinAppearance))
                {
                    EnemyAppearanceRef skinEnemyAppearance = Env.play.reference.Get<EnemyAppearanceRef>(skin.skinAppearance);

                    IEnumerable<EnemyAppearanceRef> affectedAppearances = Env.play.reference.GetAll<EnemyAppearanceRef>()
                        .Where(ea => ea.enemy_appearance_tag == skinEnemyAppearance.enemy_appearance_tag);
                    foreach (EnemyAppearanceRef affectedAppearance in affectedAppearances)
                    {
                        dict.Add(affectedAppearance.id, skinEnemyAppearance);
                    }
                }
            }

			return dict;
		}

		/// <summary>
		/// Loads, for this level only, the packs that hold the mission, the scenes of its rooms and
		/// the appearances that replace its enemies. Without asset bundles everything is at hand.
		/// </summary>
		private IEnumerator LoadNeededPacksCoroutine(List<RoomWaveSetRef> waveSets, Dictionary<InternedString, EnemyAppearanceRef> enemyOverrides)
		{
			if (!Env.props.UseAssetBundles)
			{
				yield break;
			}

			var packs = new List<InternedString>();
			var mission = PrototypeGame.Mission.Ref;
			// Pack ids come from the mission, the pack holding each room's scene and each
			// replacement appearance. Empty ids are dropped and duplicates removed before a single
			// Load call.
			if (mission.pack_id != null)
			{
				packs.AddRange(mission.pack_id);
			}
			foreach (RoomWaveSetRef ws in waveSets)
			{
				packs.Add(Env.dlc.dlc.GetPackIdWithScene(ws.Room));
			}
			foreach (EnemyAppearanceRef appearance in enemyOverrides.Values)
			{
				packs.AddRange(appearance.pack_id);
			}

			bool loaded = false;
			Env.dlc.dlc.Load(packs.Where(p => !InternedString.IsNullOrEmpty(p)).Distinct().ToList(), () => loaded = true, false, true);
			// The completion callback only flips the local flag, and this loop polls it once per
			// frame.
			while (!loaded)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Runs only when the mission has specialists. In each found room, a set named NodeSet plus
		/// the postfix takes the default name and the default set is destroyed. Example: with
		/// NodeSet "set_a", "set_a_robot" becomes "set_a". Rooms not found by name are skipped.
		/// </summary>
		private void UpdateRoomsForSpecialUnits(List<RoomWaveSetRef> waveSets)
		{
			Dictionary<string, DefensiveUnitRef> specialUnits = PrototypeGame.Mission.GetEnemySpecialists();

			if (specialUnits == null || specialUnits.Count == 0)
			{
				return;
			}

			// The specialists' node set (robots by default) is named as the default set plus this postfix.
			string postfix = RefUtils.GetStringOrDefault(Env.play.reference, "specialists_set_postfix", "_robot");

			List<Room> rooms = new List<Room>(Level.Instance.Rooms);

			for (int i = 0; i < waveSets.Count; i++)
			{
				RoomWaveSetRef roomID = waveSets[i];
				Room room = rooms.Find(r => r.name.Equals(roomID.Room));

				if (room == null)
				{
					continue;
				}

				UnitNodesSet[] unitNodesSets = room.GetComponentsInChildren<UnitNodesSet>();
				UnitNodesSet defaultUnitNodesSet = null;
				UnitNodesSet specialUnitNodesSet = null;

				for (int j = 0; j < unitNodesSets.Length; j++)
				{
					if (unitNodesSets[j].name == roomID.NodeSet)
					{
						defaultUnitNodesSet = unitNodesSets[j];
					}
					else if (unitNodesSets[j].name == (roomID.NodeSet + postfix))
					{
						specialUnitNodesSet = unitNodesSets[j];
					}
				}

				if (specialUnitNodesSet != null)
				{
					specialUnitNodesSet.name = roomID.NodeSet;

					if (defaultUnitNodesSet != null)
					{
						// Destroy is deferred to the end of the frame, so both sets share the name
						// until then; the coroutine yields a frame after this method.
						Object.Destroy(defaultUnitNodesSet.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Walks the wave sets in order, sets up each matching room, initialises it and connects it
		/// to the previous one. In endless mode only the first uniqueRoomsCount rooms use the entry
		/// pivot. For example, with a count of 2, rooms 0 and 1 use it and later rooms do not;
		/// other missions use it for every room.
		/// </summary>
		private void LinkRooms(List<RoomWaveSetRef> waveSets)
		{
			List<Room> rooms = new List<Room>(Level.Instance.Rooms);
			Room prevRoom = null;

			for (int i = 0; i < waveSets.Count; i++)
			{
				RoomWaveSetRef roomID = waveSets[i];
				Room room = rooms.Find(r => r.name.Equals(roomID.Room));
				room.Setup(roomID);

				bool usePivotIn = true;

				if (PrototypeGame.Mission.IsEndless)
				{
					usePivotIn = i < PrototypeGame.Mission.uniqueRoomsCount;
				}

				room.Init(usePivotIn);

				if (prevRoom != null)
				{
					room.ConnectTo(prevRoom);
				}

				// Removing the matched room lets a room name that repeats in the wave sets pick
				// the next loaded instance.
				rooms.Remove(room);
				prevRoom = room;
			}
		}

		/// <summary>
		/// For each room after the first, the previous room's Finish player node, or the node its
		/// first link leads to, is connected to this room's Start node. The first link of that node
		/// is then marked not to use the nav mesh. The Unity bool test on prevRoom is false for the
		/// first room.
		/// </summary>
		private void ConnectRoomsPlayerNodes()
		{
			Room prevRoom = null;

			foreach (Room room in Level.Instance.Rooms)
			{
				if (prevRoom)
				{
					UnitNode prevNode = prevRoom.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
					if (prevNode.Links.Count > 0)
					{
						prevNode = prevNode.Links[0].LinkedNode;
					}
					UnitNode.Connect(prevNode, room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)));
					prevNode.Links[0].UseNavMesh = false;
				}

				prevRoom = room;
			}
		}

		/// <summary>
		/// Follows first links while the next node is transitional. Returns the input node when it
		/// has no links or its first linked node is not transitional.
		/// </summary>
		private static UnitNode FindLastTransitionalNode(UnitNode node)
		{
			while (node.Links.Count > 0)
			{
				UnitNode nextNode = node.Links[0].LinkedNode;
				if (nextNode.IsTransitional)
				{
					node = nextNode;
				}
				else
				{
					break;
				}
			}
			return node;
		}

		private void SpawnRoomDoors()
		{
			foreach (Room room in Level.Instance.Rooms)
			{
				room.SpawnDoors();
			}
		}

		private void FillRoomsNavigationPivots()
		{
			foreach (Room room in Level.Instance.Rooms)
			{
				// Pivots are matched by the room object's name.
				NavigationPivot pivot = Navigation.GetPivotForRoom(room.name);
				room.SetNavigationPivot(pivot);
			}
		}

		/// <summary>
		/// Collects distinct nav mesh names in wave-set order and returns the first. Example: A
		/// lists [m1, m2] and B lists [m2, m3], giving [m1, m2, m3] and returning m1. If no room
		/// lists any, indexing the empty list throws.
		/// </summary>
		private static string GetNavMesh(IReference reference, List<RoomWaveSetRef> waveSets)
		{
			List<string> navMeshes = new List<string>();
			foreach (RoomWaveSetRef r in waveSets)
			{
				RoomRef roomRef = reference.Get<RoomRef>(r.Room);
				string[] roomNavs = roomRef.GetNavMeshes();
				foreach (string n in roomNavs)
				{
					if (!navMeshes.Contains(n))
					{
						navMeshes.Add(n);
					}
				}
			}
			return navMeshes[0];
		}
	}
}
