/*
 * Runs one two-player real-time PvP session over Photon, from region pinging and room matchmaking
 * through level loading, gameplay, reconnection and teardown. Public calls and Photon callbacks
 * never act directly: each dispatches an event into a hierarchical state machine built in InitFsm,
 * whose handlers do the work and complete the pending operation held in the shared FsmContext.
 * Players exchange weapon and skin data by RPC, then coordinate through room and player custom
 * properties keyed by a prefix plus a player id, polled by coroutines or routed through the
 * property-action tables. Callers must follow the order Connect, JoinRoom, WaitForOpponent,
 * SyncInitData, LoadingStarted, HandleLevelLoaded, SyncPlayer, WaitForAllReady, since most steps
 * check the current state and otherwise fail at once.
 */
namespace Zenmetor.ContractKiller3.SyncPvP
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using ExitGames.PUN;
	using Zenmetor.AOps;
	using Env = global::Env;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ObjectFsm;
	using Photon;
	using UnityEngine;
	using Hashtable = ExitGames.Client.Photon.Hashtable;
	using Op = Zenmetor.ContractKiller3.PackagesExtensions.AOps;

	/// <summary>
	/// Lives on one persistent GameObject shared by every session; the FSM field is the only path
	/// through which behaviour changes, and FsmContext carries the data its states share.
	/// </summary>
	public class PhotonSyncPvPMatch : PunBehaviour, IDisposable, IMatchState, ISyncPvpSession, IPhotonFlow
	{
		/// <summary>
		/// Задержка 6 секунд, чтобы не было спама reconnect.
		/// </summary>
		private const float ReconnectDelay = 6f;

		/// <summary>
		/// Entering Reconnecting increments the counter before this check and GameplayConnected
		/// resets it to 0, so up to 10 Reconnect calls run in a row; the 11th entry sends a loss
		/// and does not reconnect.
		/// </summary>
		private const float ReconnectAttempts = 10f;

		/// <summary>
		/// Starting health given both to the local and opponent host models and to the remote
		/// player view, so both sides begin from the same value.
		/// </summary>
		private const float InitialHealth = 100f;

		private const string GAME_OBJECT_NAME = "SyncPvpMatchGameObject";

		/// <summary>
		/// Препикс для ключа в CustomProperties. Если true, WeaponData и SkinData от игрока уже синхронизированы
		/// </summary>
		private const string INIT_SYNCED = "is";

		/// <summary>
		/// Префикс для ключа в RoomProperties. Если true, игрок уже заспавнен, и готов начинать.
		/// </summary>
		private const string REMOTE_SYNCED = "rs";

		/// <summary>
		/// Ключ в RoomProperties. Значение - серверное время Photon последней отметки игрока.
		/// </summary>
		private const string REMOTE_SYNCED_TIME = "rst";

		/// <summary>
		/// Префикс для ключа в Room проперти. Значения - индекс локации
		/// </summary>
		private const string LOCATION_INDEX = "li";

		/// <summary>
		/// Префикс для ключа в Player проперти. Значения - viewId для полной синхронизации игрока
		/// </summary>
		private const string VIEW_ID = "vid";

		/// <summary>
		/// Префикс для ключа в Room проперти. Если true, то игрок сдался.
		/// </summary>
		private const string FORFEIT_FLAG = "ff";

		/// <summary>
		/// Logging wrapper around the base Fsm; every Dispatch in this class goes through it, while
		/// InitFsm configures the unwrapped instance.
		/// </summary>
		private Zenmetor.ObjectFsm.IFsmControl<State> _fsm;

		/// <summary>
		/// Host model of the local protagonist, created in Spawn; it checks hits against the "Ally"
		/// layer and raises fired when the local player shoots.
		/// </summary>
		private IHostSyncPvPPlayer _host;

		/// <summary>
		/// Host model of the opponent, created in Spawn with the opponent's weapon; it checks hits
		/// against the "Enemy" layer.
		/// </summary>
		private IHostSyncPvPPlayer _opponentHost;

		private ILocalSyncPvPPlayer _localPlayer;

		private IRemoteSyncPvPPlayer _remotePlayer;

		private string _gameVersion;

		/// <summary>
		/// Runs the WaitForCommandsSent routines wrapped as operations, separate from this
		/// behaviour's own StartCoroutine calls.
		/// </summary>
		private readonly Zenmetor.AOps.Coroutines.CoroutineStarter _coroutineStarter = new Zenmetor.AOps.Coroutines.CoroutineStarter();

		private Func<IGroupLocationProvider> _groupLocationProviderFactory;

		private Action<string, int> _placeProtagonistInGroup;

		/// <summary>
		/// Общие данные для стейт машины
		/// </summary>
		private FsmContext _fsmContext = new FsmContext();

		/// <summary>
		/// Sync components added during the match, held weakly so destroyed ones are skipped; all
		/// live ones are disposed and the list cleared when gameplay finishes.
		/// </summary>
		private List<WeakReference> _disposables = new List<WeakReference>();

		/// <summary>
		/// Maps a room property key such as "li2" to the handler run when that key changes; filled
		/// once by InitPropertiesActions on entering loading.
		/// </summary>
		private Dictionary<string, Action<object>> _roomPropertiesActions = new Dictionary<string, Action<object>>();

		/// <summary>
		/// Same as the room table but for player properties; handlers also receive the player whose
		/// properties changed.
		/// </summary>
		private Dictionary<string, Action<PhotonPlayer, object>> _playerPropertiesActions = new Dictionary<string, Action<PhotonPlayer, object>>();

		/// <summary>
		/// Создает SyncPvpSession
		/// </summary>
		public static PhotonSyncPvPMatch Create(
			string gameVersion,
			Func<IGroupLocationProvider> groupLocationProviderFactory,
			Action<string, int> placeProtagonistInGroup)
		{
			// The leading slash limits the search to a root object, so a match surviving from an
			// earlier scene is reused rather than duplicated.
			GameObject gameObj = GameObject.Find("/" + GAME_OBJECT_NAME);

			if (gameObj == null)
			{
				gameObj = new GameObject(GAME_OBJECT_NAME);
				// A fixed view id that is the same on every client, so RPCs sent through this
				// view, such as SyncInitDataRPC, reach the match object on the other side.
				PhotonView photonView = gameObj.AddComponent<PhotonView>();
				photonView.viewID = 101;

				// Keeps the match and its Photon view alive across the level loads that happen
				// between matchmaking and gameplay.
				UnityEngine.Object.DontDestroyOnLoad(gameObj);
			}

			// The component and FSM are set up only once; a later Create returns the existing
			// match and ignores the new arguments.
			var match = gameObj.GetComponent<PhotonSyncPvPMatch>();
			if (match == null)
			{
				match = gameObj.AddComponent<PhotonSyncPvPMatch>();

				Fsm<State> baseFsm = new Fsm<State>(new Zenmetor.ObjectFsm.ActionQueue());
				match._fsm = new FsmLoggingWrapper<Logger, State>(baseFsm);
				// InitFsm configures the unwrapped machine and enters it, so the wrapper's first
				// dispatch already finds the matchmaking start state.
				match.InitFsm(baseFsm);

				match._gameVersion = gameVersion;
				match._groupLocationProviderFactory = groupLocationProviderFactory;
				match._placeProtagonistInGroup = placeProtagonistInGroup;
			}

			return match;
		}

		///---- IMatchState -----
		public event Action<IMatchState> connectedChanged
		{
			add { _connectedChanged += value; }
			remove { _connectedChanged -= value; }
		}

		public event Action<IMatchState> opponentConnectedChanged
		{
			add { _opponentConnectedChanged += value; }
			remove { _opponentConnectedChanged -= value; }
		}

		/// <summary>
		/// Initialised to no-op delegates so the setters can invoke them with no subscribers and no
		/// null check.
		/// </summary>
		private Action<IMatchState> _connectedChanged = _ => { };

		private Action<IMatchState> _opponentConnectedChanged = _ => { };

		/// <summary>
		/// Both flags start true and raise change events only on a real transition, so the first
		/// disconnect produces exactly one notification.
		/// </summary>
		private bool _connected = true;

		public bool connected
		{
			get { return _connected; }
			set
			{
				if (_connected != value)
				{
					_connected = value;
					_connectedChanged(this);
				}
			}
		}

		private bool _opponentConnected = true;

		public bool opponentConnected
		{
			get { return _opponentConnected; }
			set
			{
				if (_opponentConnected != value)
				{
					_opponentConnected = value;
					_opponentConnectedChanged(this);
				}
			}
		}

		public string opponentWeaponId
		{
			// Valid only after the opponent's init data has arrived by RPC during the SyncInitData
			// state.
			get { return _fsmContext.opponentInitData.weaponId; }
		}

		//---- ISyncPvpSession ----
		public IFunc<Dictionary<CloudRegionCode, int>> PingRegions(string userId)
		{
			// Known regions mean a Photon master connection has already reported pings, so no new
			// connection is needed unless a ping connection is still pending.
			if (PhotonNetwork.networkingPeer.AvailableRegions != null && PhotonNetwork.networkingPeer.AvailableRegions.Count > 0)
			{
				// A ping connection was cancelled by Dispose but has not yet resolved; dispatching
				// EventConnectForPing moves back to ConnectingForPing so this new operation
				// receives the pings instead.
				if (_fsm.GetState() == State.FinishWhilePing)
				{
					var op = new SpvpFunc<Dictionary<CloudRegionCode, int>>();
					_fsmContext.operation = op;
					_fsm.Dispatch<EventConnectForPing>();
					return op.Finally(_ => { _fsmContext.operation = null; });
				}
				else
				{
					// Returns an already completed result built from the region list Photon has
					// cached.
					return Operation.ConstantFunc(RegionPings());
				}
			}
			
			// Custom authentication with the caller's user id, set before every connect so
			// reconnects and later room joins carry the same identity.
			PhotonNetwork.AuthValues = new AuthenticationValues();
			PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
			PhotonNetwork.AuthValues.UserId = userId;

			// Clearing the stored preferred region makes ConnectToBestCloudServer ping every
			// region instead of reusing a remembered best one.
			PhotonHandler.BestRegionCodeInPreferences = CloudRegionCode.none;
			bool connectionCalled = PhotonNetwork.ConnectToBestCloudServer(_gameVersion);
			if (!connectionCalled)
			{
				// Photon refused to start connecting, so a failed result is returned and no FSM
				// event is dispatched.
				return Operation.ConstantFunc<Dictionary<CloudRegionCode, int>>(null, new CantConnectPhotonSyncPvPException());
			}

			// The result arrives later: ConnectingForPing disconnects as soon as the master
			// connection succeeds, and DisconnectingAfterPing completes this function with
			// RegionPings().
			var operation = new SpvpFunc<Dictionary<CloudRegionCode, int>>();
			_fsmContext.operation = operation;
			_fsm.Dispatch<EventConnectForPing>();
			return operation.Finally(_ => { _fsmContext.operation = null; });
		}

		public IOperation Connect(CloudRegionCode region, string userId)
		{
			PhotonNetwork.AuthValues = new AuthenticationValues();
			PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
			PhotonNetwork.AuthValues.UserId = userId;

			bool connectionCalled = PhotonNetwork.ConnectToRegion(region, _gameVersion);
			if (connectionCalled)
			{
				var operation = new SpvpOperation();
				_fsmContext.operation = operation;
				_fsm.Dispatch<EventConnect>();
				return operation.Finally(_ => { _fsmContext.operation = null; });
			}
			else
			{
				return Operation.ConstantOperation(new CantConnectPhotonSyncPvPException());
			}
		}

		public IOperation JoinRoom(string name, float matchTime)
		{
			// Rooms can be joined only from the Connected state of the matchmaking sub-machine,
			// that is after a successful Connect.
			if (_fsm.GetState() != State.Connected)
			{
				return Operation.ConstantOperation(new CantJoinRoomPhotonSyncPvPException());
			}

			RoomOptions roomOptions = new RoomOptions();
			roomOptions.MaxPlayers = 2;
			// Photon takes the empty-room lifetime in milliseconds, so matchTime 90.3 seconds
			// becomes CeilToInt(90300.0) = 90300; the room outlives its players long enough for
			// ReconnectingToRoom to rejoin it by name.
			roomOptions.EmptyRoomTtl = Mathf.CeilToInt(matchTime * 1000);
			bool connectionCalled = PhotonNetwork.JoinOrCreateRoom(name, roomOptions, PhotonNetwork.lobby);
			if (connectionCalled)
			{
				var operation = new SpvpOperation();
				_fsmContext.operation = operation;
				_fsm.Dispatch(new EventJoinRoom() { roomName = name });
				return operation.Finally(_ => { _fsmContext.operation = null; });
			}
			else
			{
				return Operation.ConstantOperation(new CantJoinRoomPhotonSyncPvPException());
			}
		}

		public IOperation WaitForOpponent()
		{
			if (_fsm.GetState() != State.InRoom)
			{
				return Operation.ConstantOperation(new CantWaitForOpponentPhotonSyncPvPException());
			}

			// With two players already present, PhotonPlayerConnected will not fire again, so the
			// state moves straight to SyncInitData and the returned operation is already complete.
			if (PhotonNetwork.room.playerCount == PhotonNetwork.room.maxPlayers)
			{
				_fsm.Dispatch<EventAnotherPlayerAlreadyInRoom>();
				return Operation.ConstantOperation(null);
			}

			var operation = new SpvpOperation();
			_fsmContext.operation = operation;
			_fsm.Dispatch<EventWaitAnotherPlayer>();
			return operation.Finally(_ => { _fsmContext.operation = null; });
		}

		public IOperation SyncInitData(WeaponParameters weaponParameters, string groupId, string skinId, string weaponId, int playerId)
		{
			if (_fsm.GetState() != State.SyncInitData)
			{
				return Operation.ConstantOperation(new CantSyncInitDataPhotonSyncPvPException());
			}

			//Делаем это здесь, чтобы он не мог быть синкед без того, чтобы локация была объявлена. Мэйби факинг оверенжениринг, но пусть будет
			PhotonRoomUtils.SetCustomProperty(LOCATION_INDEX + playerId, -1);

			// Weapon parameters are sent as separate primitives so the RPC carries only types
			// Photon serialises; SyncInitDataRPC rebuilds the structure on the receiving side.
			photonView.RPC("SyncInitDataRPC", PhotonTargets.Others,
				weaponParameters.clipSize,
				weaponParameters.damage,
				weaponParameters.reloadTime,
				weaponParameters.boltTime,
				groupId,
				skinId,
				weaponId,
				playerId);

			//Оповещаем что мы загрузили, закэшили, и готовы начинать все дальнейшие операции
			PhotonRoomUtils.SetCustomProperty(INIT_SYNCED + PhotonNetwork.player.ID, true);

			var initData = new InitData() { weaponParameters = weaponParameters, groupId = groupId, skinId = skinId, weaponId = weaponId, playerId = playerId };
			var operation = new SpvpOperation();
			_fsmContext.operation = operation;
			// The operation completes when WaitForSyncInitData sees every player's flag and the
			// local init data has been stored by this event.
			_fsm.Dispatch(new EventSyncInitData() { initData = initData });
			return operation.Finally(_ => { _fsmContext.operation = null; });
		}

		public void LoadingStarted()
		{
			_fsm.Dispatch<EventStartLoading>();
		}

		public void HandleLevelLoaded()
		{
			_fsm.Dispatch<EventLevelLoaded>();
		}

		public void GameplayStarted()
		{
			_fsm.Dispatch<EventStartGameplay>();
		}

		public void SyncPlayer(ILocalSyncPvPPlayer player, int locationIndex)
		{
			// The local player must be stored before dispatch because the LoadingConnected handler
			// calls DoSyncPlayer, which reads it.
			_localPlayer = player;
			_fsm.Dispatch(new EventSyncPlayer() { locationIndex = locationIndex });
		}

		/// <summary>
		/// Возвращает операцию, которая завершится когда оба игрока отметятся Ready
		/// </summary>
		public IOperation WaitForAllReady()
		{
			// If the local client is disconnected, LoadingDisconnected finishes this operation
			// right away rather than waiting for both players.
			var operation = new SpvpOperation();
			_fsmContext.operation = operation;
			// The cleanup is attached before dispatch, since the dispatch itself can finish the
			// operation synchronously.
			operation.Finally(_ => { _fsmContext.operation = null; });
			_fsm.Dispatch<EventWaitAllReady>();
			return operation;
		}

		public void HandleForfeit()
		{
			// Handled only in GameplayConnected, where it sets this player's forfeit room
			// property; the opponent's handler for that key reports a win.
			_fsm.Dispatch<EventForfeit>();
		}

		public void Dispose()
		{
			// Disposal is a state transition: depending on the current state it waits for outgoing
			// commands, disconnects and finally destroys the GameObject.
			_fsm.Dispatch<EventFinish>();
		}

		//---- PunBehaviour private ----
		public override void OnJoinedLobby()
		{
			// Joining the lobby and reaching the master server both count as connected for the
			// state machine.
			_fsm.Dispatch<EventConnected>();
		}

		public override void OnConnectedToMaster()
		{
			_fsm.Dispatch<EventConnected>();
		}

		public override void OnDisconnectedFromPhoton()
		{
			_fsm.Dispatch<EventDisconnected>();
		}

		public override void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
			_fsm.Dispatch(new EventFailedToConnect() { cause = cause });
		}

		public override void OnJoinedRoom()
		{
			_fsm.Dispatch<EventJoinedRoom>();
		}

		public override void OnLeftRoom()
		{
			_fsm.Dispatch<EventLeftRoom>();
		}

		public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
		{
			// Photon passes an error code and a message; only the message at index 1 is kept for
			// the exception.
			_fsm.Dispatch(new EventJoinRoomFailed() { message = codeAndMsg[1] as string });
		}

		public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
		{
			_fsm.Dispatch(new EventJoinRoomFailed() { message = codeAndMsg[1] as string });
		}

		public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
		{
			_fsm.Dispatch<EventPhotonPlayerConnected>();
		}

		public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
		{
			_fsm.Dispatch<EventPhotonPlayerDisconnected>();
		}

		public override void OnMasterClientSwitched(PhotonPlayer newMasterClient)
		{
			// Dispatched only when the local client itself becomes master; other master changes
			// are ignored.
			if (newMasterClient == PhotonNetwork.player)
			{
				_fsm.Dispatch<EventAssignedToMaster>();
			}
		}

		public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
		{
			// Every changed key in the batch is checked separately, so one property update can
			// trigger several registered handlers.
			foreach (DictionaryEntry entry in propertiesThatChanged)
			{
				// Photon property keys can be non-string types; only string keys can match the
				// prefix-plus-id keys used here.
				string key = entry.Key as string;
				if (key == null)
				{
					continue;
				}

				Action<object> roomPropertyAction;
				if (_roomPropertiesActions.TryGetValue(key, out roomPropertyAction))
				{
					UnityEngine.Debug.Log(string.Format("Action for {0} called", key));
					roomPropertyAction(entry.Value);
				}
			}
		}

		public override void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
		{
			// Photon delivers the changed player at index 0 and that player's updated properties
			// at index 1.
			PhotonPlayer player = (PhotonPlayer)playerAndUpdatedProps[0];
			ExitGames.Client.Photon.Hashtable props = (ExitGames.Client.Photon.Hashtable)playerAndUpdatedProps[1];

			foreach (DictionaryEntry entry in props)
			{
				string key = entry.Key as string;
				if (key == null)
				{
					continue;
				}

				Action<PhotonPlayer, object> playerPropertyAction;
				if (_playerPropertiesActions.TryGetValue(key, out playerPropertyAction))
				{
					UnityEngine.Debug.Log(string.Format("Action for {0}:{1} called", player, key));
					playerPropertyAction(player, entry.Value);
				}
			}
		}

		//RPC

		[PunRPC]
		private void SyncInitDataRPC(int clipSize, float damage, float reloadTime, float boltTime, string groupId, string skinId, string weaponId, int playerId)
		{
			// Rebuilds the opponent's init data from the RPC arguments and passes it to the FSM,
			// which stores it only while in the SyncInitData state.
			var weaponParameters = new WeaponParameters() { clipSize = clipSize, damage = damage, reloadTime = reloadTime, boltTime = boltTime };

			var initData = new InitData() { weaponParameters = weaponParameters, groupId = groupId, skinId = skinId, weaponId = weaponId, playerId = playerId };
			_fsm.Dispatch(new EventInitDataReceived() { opponentInitData = initData });
		}

		//-----

		private static System.Collections.IEnumerator WaitForCommandsSent()
		{
			// SendOutgoingCommands returns true while commands remain queued, so the routine
			// yields one frame per batch until the queue is empty.
			while (PhotonNetwork.networkingPeer.SendOutgoingCommands())
			{
				yield return null;
			}
		}

		private Dictionary<CloudRegionCode, int> RegionPings()
		{
			// Converts Photon's region list into a region-to-ping map; duplicate region codes
			// would make ToDictionary throw.
			return PhotonNetwork.networkingPeer.AvailableRegions.ToDictionary(item => item.Code, item => item.Ping);
		}

		//Actions

		//Протаго

		/// <summary>
		/// Передаем выстрел протагониста на обработку хосту оппонента
		/// </summary>
		private void OnPlayerFired(UnityEngine.Vector3 position, UnityEngine.Vector3 direction, bool isLastAmmo)
		{
			// A local shot is hit-tested against the opponent's host model using the local
			// player's weapon, so the damage stays the shooter's.
			_opponentHost.ProcessShot(position, direction, _host.weapon);
		}

		/// <summary>
		/// Передаем выстрел оппонента на обработку хосту протагониста
		/// </summary>
		private void OnOpponentFired(UnityEngine.Vector3 position, UnityEngine.Vector3 direction, bool isLastAmmo)
		{
			// An opponent shot is hit-tested against the local host model using the opponent's
			// weapon.
			_host.ProcessShot(position, direction, _opponentHost.weapon);
		}

		private void OnPlayerDied(bool isHeadshot)
		{
			// Handed to the local host sync as its death callback, so the local player's death
			// reports a loss.
			GameMessenger.Get<MessageSyncPvpPlayerKilled>().SendLose(isHeadshot);
		}

		private void OnOpponetDied(bool isHeadshot)
		{
			GameMessenger.Get<MessageSyncPvpPlayerKilled>().SendWin(isHeadshot);
		}

		#region Spawn

		/// <summary>
		/// Создает синхронизацию протагониста и публикует ViewId для удаленной синхронизации.
		/// </summary>
		private IDisposable DoSyncPlayer()
		{			
			// A fresh view id is allocated on every call, including after a reconnect, so the
			// opponent must receive the newly published id to follow again.
			int syncViewID = PhotonNetwork.AllocateViewID();

			// Local state is sent as an observed, unreliable stream; the host sync shares the same
			// view and child object through GetSyncPhotonView.
			PhotonPlayerLocalSync localSync = InitObservedSync<PhotonPlayerLocalSync>(syncViewID, ViewSynchronization.Unreliable);
			localSync.Init(_localPlayer);

			PhotonPlayerHostSync hostSync = InitSync<PhotonPlayerHostSync>(syncViewID);
			hostSync.Init(_host, OnPlayerDied);

			_disposables.Add(new WeakReference(localSync));
			_disposables.Add(new WeakReference(hostSync));

			// Publishing "vid" plus playerId lets the opponent's VIEW_ID handler build a matching
			// object with this id via DoSyncOpponent.
			PhotonPlayerUtils.SetCustomProperty(PhotonNetwork.player, VIEW_ID + _fsmContext.initData.playerId, syncViewID);

			// Only the local sync is returned as playerSync, so a disconnect stops streaming while
			// the host sync stays until gameplay finishes.
			return localSync;
		}

		/// <summary>
		/// Спавнит оппонента в текущей комнате и создает хост-модели обоих игроков.
		/// </summary>
		private void Spawn(InitData selfInitData, InitData opponentInitData)
		{
			SyncPvpPlayerWeapon playerWeapon = new SyncPvpPlayerWeapon(selfInitData.weaponParameters.clipSize, selfInitData.weaponParameters.damage, selfInitData.weaponParameters.reloadTime, selfInitData.weaponParameters.boltTime);
			// The local host model is created here as well, so SyncPlayer must arrive before any
			// shot or sync code touches _host.
			_host = new HostSyncPvPPlayer(InitialHealth, playerWeapon, new SyncPvpSceneTracer(LayerMask.GetMask("Ally")));
			_host.fired += OnPlayerFired;

			var opponentSpawnNode = new GameObject("OpponentSpawn");
			opponentSpawnNode.transform.parent = GameplayController.CurrentRoom.gameObject.transform;
			var opponentEnemySpawnNode = opponentSpawnNode.AddComponent<EnemySpawnNode>();

			opponentEnemySpawnNode.SetParentRoom(GameplayController.CurrentRoom.gameObject);

			var pool = Level.Instance.UnitsPool;

			// The opponent is spawned as a pooled "sniper_1" unit on a spawn node in the current
			// room, with carcass, renderer and weapon prefabs taken from the opponent's skin and
			// weapon ids.
			pool.CacheUnits(new List<string>() { "sniper_1" });

			var skinInfo = Env.play.reference.Get<PlayerBodySkinRef>(opponentInitData.skinId);

			var carcasePath = skinInfo.spvpOppCarcassPrefab;
			var rendererPath = skinInfo.rendererPrefab;
			var weaponPrefab = Env.play.reference.Get<PlayerWeaponRef>(opponentInitData.weaponId).GetPrefabForOppponent();
			var unit = Level.Instance.Rooms[0].UnitController.SpawnUnitOnNode("sniper_1", opponentEnemySpawnNode, false, false, carcasePath, rendererPath, weaponPrefab);

			// Uses the tracer marker the unit prefab already has, or adds one to the unit root.
			SyncPvpSceneTracerMarker tracerMarker = unit.gameObject.GetComponentInChildren<SyncPvpSceneTracerMarker>()
				?? unit.gameObject.AddComponent<SyncPvpSceneTracerMarker>();

			unit.Activate();

			GameMessenger.Get<MessageUnitBorn>().Send(unit, false);
			// Deferred death on the unit's destructible; the opponent's death is reported through
			// OnOpponetDied from the host sync instead.
			unit.destructible.useDefferedDeath = true;

			RemoteSyncPvPPlayer remotePlayer = unit.gameObject.AddComponent<RemoteSyncPvPPlayer>();
			// The vector 2·up + forward is passed to the remote player's Init unchanged, together
			// with the shared starting health.
			remotePlayer.Init(InitialHealth, 2f * Vector3.up + Vector3.forward);
			_remotePlayer = remotePlayer;

			SyncPvpPlayerWeapon opponentWeapon = new SyncPvpPlayerWeapon(opponentInitData.weaponParameters.clipSize, opponentInitData.weaponParameters.damage, opponentInitData.weaponParameters.reloadTime, opponentInitData.weaponParameters.boltTime);
			_opponentHost = new HostSyncPvPPlayer(InitialHealth, opponentWeapon, new SyncPvpSceneTracer(LayerMask.GetMask("Enemy")));
			_opponentHost.fired += OnOpponentFired;
		}

		#endregion

		#region Sync
		private void SyncLocationIndex(int locationIndex, int playerId)
		{
			// The location index and the current Photon time are written in one batch, so
			// REMOTE_SYNCED_TIME also moves with each location write.
			Hashtable roomProps = new Hashtable();
			roomProps.Add(LOCATION_INDEX + playerId, locationIndex);
			roomProps.Add(REMOTE_SYNCED_TIME, PhotonNetwork.time);

			// Photon's expected-properties check applies the write only if the key still holds -1,
			// so the first location assigned for a player wins and later attempts are dropped.
			Hashtable roomPropsToExpect = new Hashtable();
			roomPropsToExpect.Add(LOCATION_INDEX + playerId, -1);

			// SyncInitData writes -1 under this key beforehand, giving this compare-and-set a
			// value to match.
			PhotonRoomUtils.SetCustomProperties(roomProps, roomPropsToExpect);
		}

		private void SyncOpponentLocation(int opponentLocationIndex)
		{
			// A new provider is taken from the factory on every call; the local location is
			// included so the remote player can aim at it.
			var groupLocationProvider = _groupLocationProviderFactory();
			Location location = groupLocationProvider.GetLocation(_fsmContext.initData.groupId, _fsmContext.playerLocationIndex);
			Location oppLocation = groupLocationProvider.GetLocation(_fsmContext.opponentInitData.groupId, opponentLocationIndex);

			DoSyncOpponentLocation(oppLocation, location.position);
		}

		private void InitPropertiesActions()
		{
			// Follows the opponent's published view id; updates for the local player and the -1
			// placeholder are ignored, so only a real id builds the remote sync.
			_playerPropertiesActions.Add(VIEW_ID + _fsmContext.opponentInitData.playerId, (player, item) =>
			{
				if (player == PhotonNetwork.player)
				{
					return;
				}

				int viewId = (int)item;
				if (viewId == -1)
				{
					return;
				}

				DoSyncOpponent(viewId);
			});

			// Moves the protagonist when the room holds a location for it that differs from the
			// current one, for example a random index assigned by the opponent's client while this
			// one was offline.
			_roomPropertiesActions.Add(LOCATION_INDEX + _fsmContext.initData.playerId, item =>
			{
				int locationIndex = (int)item;
				// The equality check stops our own SyncLocationIndex write, echoed back by Photon,
				// from placing the protagonist a second time.
				if (locationIndex == -1 || locationIndex == _fsmContext.playerLocationIndex)
				{
					return;
				}

				_fsmContext.playerLocationIndex = locationIndex;
				_placeProtagonistInGroup(_fsmContext.initData.groupId, locationIndex);
			});

			// Records the opponent's location and teleports the remote player there, aiming at the
			// protagonist's position.
			_roomPropertiesActions.Add(LOCATION_INDEX + _fsmContext.opponentInitData.playerId, item =>
			{
				int locationIndex = (int)item;
				if (locationIndex == -1)
				{
					return;
				}

				_fsmContext.opponentLocationIndex = locationIndex;
				SyncOpponentLocation(_fsmContext.opponentLocationIndex);
			});

			// The opponent's forfeit flag set to true reports a win through the disconnect
			// message.
			_roomPropertiesActions.Add(FORFEIT_FLAG + _fsmContext.opponentInitData.playerId, item =>
			{
				if ((bool)item)
				{
					GameMessenger.Get<MessageSyncPvpPlayerDisconnected>().SendWin();
				}
			});
		}

		#endregion

		/// <summary>
		/// Тебулирует синхронизацию удаленного оппонента в текущей локации: телепорт, поворот базового тела, поворот переда тела.
		/// </summary>
		private void DoSyncOpponentLocation(Location location, Vector3 aimPoint)
		{
			// Teleports to the location's stored position and rotation, then turns the body toward
			// the aim point.
			_remotePlayer.TeleportTo(location.position, location.rotation);
			_remotePlayer.AimTo(aimPoint);
		}

		/// <summary>
		/// Синхронизирует удаленного игрока в комнате. 
		/// Вешает на объект синхронизации необходимые компоненты, добавляет их в _disposables.
		/// </summary>
		private void DoSyncOpponent(int viewId)
		{
			//Единожды синкаем факт, что игрок дошел до этой точки (доехал полностью)
			//чтобы можно было триггерить начало анимаций у данного игрока, когда второй игрок именно доехал
			PhotonRoomUtils.SetCustomProperty(REMOTE_SYNCED + PhotonNetwork.player.ID, true);
			// Marks this client as having received the opponent's sync view, with the Photon time
			// of that mark; WaitForAllSpawned polls both values.
			PhotonRoomUtils.SetCustomProperty<double>(REMOTE_SYNCED_TIME, PhotonNetwork.time);

			// Builds the same child object and view id the opponent created in DoSyncPlayer, so
			// the opponent's unreliable stream is received here.
			PhotonPlayerRemoteSync remoteSync = InitObservedSync<PhotonPlayerRemoteSync>(viewId, ViewSynchronization.Unreliable);
			remoteSync.Init(_remotePlayer);

			PhotonPlayerHostSync hostSync = InitSync<PhotonPlayerHostSync>(viewId);
			hostSync.Init(_opponentHost, OnOpponetDied);

			_disposables.Add(new WeakReference(remoteSync));
			_disposables.Add(new WeakReference(hostSync));
		}

		private T InitSync<T>(int syncViewID)
			where T : UnityEngine.Component
		{
			// Every component for one view id lands on the same child object, because
			// GetSyncPhotonView reuses it by name.
			var photonView = GetSyncPhotonView(syncViewID);
			return photonView.gameObject.AddComponent<T>();
		}

		private T InitObservedSync<T>(int syncViewID, ViewSynchronization viewSynchronization)
			where T : UnityEngine.Component
		{
			var syncComp = InitSync<T>(syncViewID);
			var descView = syncComp.gameObject.GetComponent<PhotonView>();
			// Only the first observed component sets the synchronization mode; later components on
			// the same view are appended and inherit it.
			if (descView.ObservedComponents == null)
			{
				descView.ObservedComponents = new List<Component>();
				descView.synchronization = viewSynchronization;
			}

			descView.ObservedComponents.Add(syncComp);
			return syncComp;
		}

		private PhotonView GetSyncPhotonView(int syncID)
		{
			// For view id 1001 the child is named "ProtagonistSync1001"; both the lookup and the
			// creation use that name under this object.
			string syncObjectName = "ProtagonistSync" + syncID;
			var protaComp = transform.Find(syncObjectName);

			if (protaComp == null)
			{
				protaComp = new GameObject(syncObjectName).transform;
				protaComp.SetParent(transform, false);
			}

			// A reused child keeps its existing view and id; a new view gets the requested id so
			// it matches the id on the other client.
			var photonView = protaComp.GetComponent<PhotonView>();
			if (photonView == null)
			{
				photonView = protaComp.gameObject.AddComponent<PhotonView>();
				photonView.viewID = syncID;
			}

			return photonView;
		}

		private void OnApplicationQuit()
		{
			//Покидаем комнату при выходе из приложения
			if (PhotonNetwork.room != null)
			{
				// Leaving only while in a room, as Photon's LeaveRoom applies only there.
				PhotonNetwork.LeaveRoom();
			}
		}

		private void OnApplicationFocus(bool state)
		{
			// Losing focus is sent as EventInterrupt, which disconnects; regaining it is sent as
			// EventResume, which during gameplay reconnects without waiting.
			if (state)
			{
				_fsm.Dispatch<EventResume>();
			}
			else
			{
				_fsm.Dispatch<EventInterrupt>();
			}
		}

		private void OnApplicationPause(bool state)
		{
			// Pause state is dispatched as an event; none of the states configured in InitFsm
			// handles EventPause.
			_fsm.Dispatch(new EventPause() { state = state });
		}

		#region FSM

		private void InitFsm(IFsm<State> fsm)
		{
			#region Init

			// Three sub-machines cover matchmaking, loading and gameplay; the entry points let a
			// transition land in a chosen inner state instead of the default one.
			var matchmakingFsm = new Fsm<State>();

			var loadingFsm = new Fsm<State>();
			var loadingConnectedEntryPoint = loadingFsm.HasEntryPoint(State.LoadingConnected);
			var loadingDisconnectedEntryPoint = loadingFsm.HasEntryPoint(State.LoadingDisconnected);

			var gameplayFsm = new Fsm<State>();
			var gameplayConnectedEntryPoint = gameplayFsm.HasEntryPoint(State.GameplayConnected);
			var gameplayReconnectingEntryPoint = gameplayFsm.HasEntryPoint(State.Reconnecting);

			// The outer machine starts in matchmaking, whose own start state is Start.
			fsm.StartsIn(matchmakingFsm);

			//Forced Finish
			fsm.On<EventInterrupt>(tc => PhotonNetwork.Disconnect());

			#region Matchmaking

			// Before loading, the state waits for queued Photon commands to go out, since the
			// loading states pause the message queue.
			fsm.In(matchmakingFsm)
				.On<EventStartLoading>(tc =>
				{
					tc.Transit(State.MatchmakingCompleted);
					UnityOperations.FromRoutine(WaitForCommandsSent(), _coroutineStarter).Finally(_ => _fsm.Dispatch<EventCommandsSended>());
				})
				.On<EventFinish>(tc =>
				{
					// In FinishWhilePing the finish is put off until the pending ping connection
					// resolves; FinishWhilePing then re-dispatches EventFinish from Start.
					if (matchmakingFsm.GetState() != State.FinishWhilePing)
					{
						tc.Transit(State.Finished);
					}
				});
			#endregion

			#region MatchmakingCompleted

			fsm.In(State.MatchmakingCompleted).On<EventCommandsSended>(tc =>
			{
				// The connection state at the moment the queue drained picks the loading entry:
				// with it the protagonist is synced, without it the spawn is only local.
				if (PhotonNetwork.connected)
				{
					tc.Transit(loadingFsm, loadingConnectedEntryPoint);
				}
				else
				{
					tc.Transit(loadingFsm, loadingDisconnectedEntryPoint);
				}
			});
			#endregion

			#region Loading

			fsm.In(loadingFsm)
				.OnEnter(() =>
				{
					//Запрещаем трафик
					PhotonNetwork.isMessageQueueRunning = false;

					// Both players' init data is known at this point, so the property keys built
					// from their playerIds can be registered.
					InitPropertiesActions();
				})
				.On<EventLevelLoaded>(() => PhotonNetwork.isMessageQueueRunning = true)
				.On<EventWaitAllReady>(tc =>
				{
					// A disconnected client cannot wait for the opponent, so it goes straight into
					// gameplay at Reconnecting.
					if (connected)
					{
						tc.Transit(State.LoadingCompleted);
					}
					else
					{
						tc.Transit(gameplayFsm, gameplayReconnectingEntryPoint);
					}
				})
				.On<EventFinish>(tc => tc.Transit(State.Finished));

			fsm.In(State.LoadingCompleted)
				.OnEnter(() =>
				{
					// Waits until both clients have marked REMOTE_SYNCED and both location indexes
					// are set, then dispatches EventAllReady.
					StartCoroutine(WaitForAllSpawned(_fsmContext.initData.playerId, _fsmContext.opponentInitData.playerId));

					//Теоретически, он может уже успеть прилететь, проверяем
					_fsmContext.opponentLocationIndex = PhotonRoomUtils.GetCustomProperty(LOCATION_INDEX + _fsmContext.opponentInitData.playerId, -1);

					// If the opponent has already left and never chose a location, one is picked
					// at random for it so the location checks in WaitForAllSpawned can pass.
					if (_fsmContext.opponentLocationIndex == -1 && !opponentConnected)
					{
						var groupLocationProvider = _groupLocationProviderFactory();
						var rndIndex = groupLocationProvider.GetRandomLocationIndex(_fsmContext.opponentInitData.groupId);
						SyncLocationIndex(rndIndex, _fsmContext.opponentInitData.playerId);
					}
				})
				.On<EventPhotonPlayerDisconnected>(() =>
				{
					// The opponent leaving finishes the WaitForAllReady operation instead of
					// waiting; a random location is assigned only if none was set.
					opponentConnected = false;
					if (_fsmContext.opponentLocationIndex == -1)
					{
						var groupLocationProvider = _groupLocationProviderFactory();
						var rndIndex = groupLocationProvider.GetRandomLocationIndex(_fsmContext.opponentInitData.groupId);
						SyncLocationIndex(rndIndex, _fsmContext.opponentInitData.playerId);
					}

					if (_fsmContext.operation != null)
					{
						_fsmContext.operation.ToOp().Finish();
					}
				})
				.On<EventDisconnected>(() =>
				{
					// The local sync stops streaming and the pending WaitForAllReady fails with a
					// disconnect exception.
					connected = false;
					if (_fsmContext.playerSync != null)
					{
						_fsmContext.playerSync.Dispose();
						_fsmContext.playerSync = null;
					}

					if (_fsmContext.operation != null)
					{
						_fsmContext.operation.Interrupt(new DisconnectedPhotonSyncPvPException());
					}
				})
				.On<EventAllReady>(tc =>
				{
					// The connection state when everyone is ready chooses between normal gameplay
					// and the reconnect path.
					if (PhotonNetwork.connected)
					{
						tc.Transit(gameplayFsm, gameplayConnectedEntryPoint);
					}
					else
					{
						tc.Transit(gameplayFsm, gameplayReconnectingEntryPoint);
					}

					if (_fsmContext.operation != null)
					{
						_fsmContext.operation.ToOp().Finish();
					}
				});

			#endregion

			#region Gameplay

			fsm.In(gameplayFsm)
				.On<EventFinish>(tc =>
				{
					tc.Transit(State.WaitForCommandsSend);
					// Waits for outgoing commands so a final property write, such as a forfeit
					// flag, is sent before cleanup and disconnection.
					UnityOperations.FromRoutine(WaitForCommandsSent(), _coroutineStarter).Finally(_ => _fsm.Dispatch<EventCommandsSended>());
				});

			#endregion

			#region WaitForCommandsSend

			fsm.In(State.WaitForCommandsSend)
				.On<EventCommandsSended>(tc =>
				{
					if (_host != null)
					{
						_host.fired -= OnPlayerFired;
					}

					if (_opponentHost != null)
					{
						_opponentHost.fired -= OnOpponentFired;
					}

					// Weak references whose targets are gone are skipped; live ones are cast to
					// IDisposable, which every sync component added through DoSyncPlayer and
					// DoSyncOpponent implements.
					foreach (var item in _disposables)
					{
						if (item.IsAlive)
						{
							((IDisposable)item.Target).Dispose();
						}
					}

					_disposables.Clear();

					tc.Transit(State.Finished);
				});

			#endregion

			#region Finished

			fsm.In(State.Finished).OnEnter(() =>
			{
				// A connected or connecting client disconnects first, and the EventDisconnected
				// handler below destroys the GameObject; otherwise it is destroyed at once.
				if (PhotonNetwork.connected || PhotonNetwork.connecting)
				{
					PhotonNetwork.Disconnect();
				}
				else
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			})
				.On<EventDisconnected>(() => UnityEngine.Object.Destroy(gameObject));

			#endregion

			//--------

			matchmakingFsm.StartsIn(State.Start);

			// Any disconnect during matchmaking fails the pending operation, whichever inner state
			// is active.
			matchmakingFsm.On<EventDisconnected>(() =>
			{
				if (_fsmContext.operation != null)
				{
					_fsmContext.operation.Interrupt(new DisconnectedPhotonSyncPvPException());
				}
			});

			matchmakingFsm.In(State.Start)
				.On<EventConnect>(tc => tc.Transit(State.Connecting))
				.On<EventConnectForPing>(tc => tc.Transit(State.ConnectingForPing));

			// A failed connect returns to Start and fails the operation for both a normal connect
			// and a ping connect.
			matchmakingFsm.InSet().In(State.Connecting).In(State.ConnectingForPing).On<EventFailedToConnect>((tc, evt) =>
			{
				tc.Transit(State.Start);
				_fsmContext.operation.Interrupt(new FailedToConnectPhotonSyncPvPException(evt.cause));
			});

			matchmakingFsm.In(State.Connecting).On<EventConnected>(tc =>
			{
				tc.Transit(State.Connected);
				_fsmContext.operation.ToOp().Finish();
			});

			matchmakingFsm.In(State.ConnectingForPing)
				.On<EventFinish>(tc =>
				{
					tc.Transit(State.FinishWhilePing);
				})
				.On<EventConnected>(tc =>
				{
					// The ping connection exists only to get region pings, so it disconnects right
					// away; the result is delivered in DisconnectingAfterPing.
					tc.Transit(State.DisconnectingAfterPing);
					PhotonNetwork.Disconnect();
				});

			matchmakingFsm.In(State.FinishWhilePing)
				.On<EventConnectForPing>(tc => tc.Transit(State.ConnectingForPing))
				.On<EventConnected>(tc =>
				{
					// The pending connection has resolved, so the put-off finish is re-dispatched
					// from Start, where the outer handler now reaches Finished.
					tc.Transit(State.Start);
					_fsm.Dispatch<EventFinish>();
				})
				.On<EventFailedToConnect>(tc =>
				{
					tc.Transit(State.Start);
					_fsm.Dispatch<EventFinish>();
				});

			matchmakingFsm.In(State.DisconnectingAfterPing)
				.On<EventDisconnected>(tc =>
				{
					tc.Transit(State.Start);
					// The operation here is always an SpvpFunc from PingRegions, so ToFunc yields
					// the function that receives the ping map.
					_fsmContext.operation.ToFunc<Dictionary<CloudRegionCode, int>>().Finish(RegionPings());
				});

			matchmakingFsm.In(State.Connected)
				.On<EventJoinRoom>((tc, evt) =>
				{
					_fsmContext.roomName = evt.roomName;
					tc.Transit(State.JoiningRoom);
				});

			matchmakingFsm.In(State.JoiningRoom)
				.On<EventJoinedRoom>(tc =>
				{
					tc.Transit(State.InRoom);
					_fsmContext.operation.ToOp().Finish();
				}).On<EventJoinRoomFailed>((tc, evt) =>
				{
					tc.Transit(State.Connected);
					_fsmContext.operation.Interrupt(new JoinRoomFailedPhotonSyncPvPException(evt.message));
				});

			matchmakingFsm.In(State.InRoom)
				.On<EventAnotherPlayerAlreadyInRoom>(tc => tc.Transit(State.SyncInitData))
				.On<EventWaitAnotherPlayer>(tc => tc.Transit(State.WaitAnotherPlayer));

			// Completes WaitForOpponent once the second player joins; SyncInitData then starts
			// polling the init-data flags on entry.
			matchmakingFsm.In(State.WaitAnotherPlayer)
				.On<EventPhotonPlayerConnected>(tc =>
				{
					tc.Transit(State.SyncInitData);
					_fsmContext.operation.ToOp().Finish();
				});

			matchmakingFsm.In(State.SyncInitData)
				.OnEnter(() => StartCoroutine(WaitForSyncInitData()))
				.On<EventSyncInitData>((tc, evt) => _fsmContext.initData = evt.initData)
				.On<EventInitDataReceived>((tc, evt) => _fsmContext.opponentInitData = evt.opponentInitData)
				.On<EventAllInitDataSynced>(() =>
				{
					// Every player's flag can be seen before this client's SyncInitData has stored
					// the local data; the operation then finishes only when the local data is
					// present.
					if (_fsmContext.initData != null)
					{
						_fsmContext.operation.ToOp().Finish();
					}
				})
				.On<EventPhotonPlayerDisconnected>(() =>
				{
					if (_fsmContext.operation != null)
					{
						_fsmContext.operation.Interrupt(new AnotherPlayerDisconnectedPhotonSyncPvPException());
					}
				});

			// These handlers apply in every loading state, so the opponent flag is tracked and a
			// disconnect from any loading state ends in LoadingDisconnected.
			loadingFsm
				.On<EventPhotonPlayerDisconnected>(() => opponentConnected = false)
				.On<EventPhotonPlayerConnected>(() => opponentConnected = true)
				.On<EventDisconnected>(tc => tc.Transit(State.LoadingDisconnected));

			loadingFsm.In(State.LoadingConnected)
				.On<EventSyncPlayer>((tc, evt) =>
				{
					// Spawning must come before DoSyncPlayer, which hands _host to the host sync,
					// and before the location write that other handlers act on.
					Spawn(_fsmContext.initData, _fsmContext.opponentInitData);
					_fsmContext.playerLocationIndex = evt.locationIndex;
					_fsmContext.playerSync = DoSyncPlayer();
					SyncLocationIndex(_fsmContext.playerLocationIndex, _fsmContext.initData.playerId);

					tc.Transit(State.LoadingConnectedSynced);
				});

			// Only in this state does a playerSync exist to dispose when the connection drops
			// during loading.
			loadingFsm.In(State.LoadingConnectedSynced)
				.On<EventDisconnected>(tc =>
				{
					_fsmContext.playerSync.Dispose();
					_fsmContext.playerSync = null;

					tc.Transit(State.LoadingDisconnected);
				});

			loadingFsm.In(State.LoadingDisconnected)
				.OnEnter(() => connected = false)
				.On<EventSyncPlayer>((tc, evt) =>
				{
					// Offline, the opponent is still spawned so gameplay has both models, but no
					// view id or location is published until a reconnect.
					Spawn(_fsmContext.initData, _fsmContext.opponentInitData);
					_fsmContext.playerLocationIndex = evt.locationIndex;
				})
				.On<EventWaitAllReady>(() => _fsmContext.operation.ToOp().Finish());

			#region WaitingAllReady

			// The gameplay sub-machine tracks the opponent's presence in every inner state.
			gameplayFsm.On<EventPhotonPlayerDisconnected>(() => opponentConnected = false);
			gameplayFsm.On<EventPhotonPlayerConnected>(() => opponentConnected = true);

			gameplayFsm.In(State.GameplayConnected)
				.OnEnter(() =>
				{
					connected = true;
					// A successful connection resets the attempt counter so each later outage gets
					// the full attempt budget.
					_fsmContext.currentRecconectCount = 0;
				})
				.OnExit(() => connected = false)
				.On<EventForfeit>(() => PhotonRoomUtils.SetCustomProperty(FORFEIT_FLAG + _fsmContext.initData.playerId, true))
				.On<EventInterrupt>(tc =>
				{
					PhotonNetwork.Disconnect();
					tc.Transit(State.GameplayWaitForReconnect);
				})
				.On<EventDisconnected>(tc =>
				{
					if (_fsmContext.playerSync != null)
					{
						_fsmContext.playerSync.Dispose();
						_fsmContext.playerSync = null;
					}
					tc.Transit(State.GameplayWaitForReconnect);
				});

			gameplayFsm.In(State.GameplayWaitForReconnect)
				.OnEnter(() =>
				{
					// A new guard per wait lets a resume cancel only the delay started for this
					// wait, so a stale coroutine cannot dispatch EventReconnect later.
					_fsmContext.reconnectGuard = new Zenmetor.SystemUtils.CoroutineCancelGuard();
					StartCoroutine(ReconnectDelayCoroutine(_fsmContext.reconnectGuard));
				})
				.OnExit(() => _fsmContext.reconnectGuard = null)
				.On<EventReconnect>(tc => tc.Transit(State.Reconnecting))
				.On<EventResume>(tc =>
				{
					// Resuming the app skips the remaining delay and reconnects at once; the
					// cancelled guard keeps the pending coroutine silent.
					_fsmContext.reconnectGuard.cancelled = true;
					tc.Transit(State.Reconnecting);
				});

			gameplayFsm.In(State.Reconnecting)
				.OnEnter(() =>
				{
					_fsmContext.currentRecconectCount++;

					// With more than ten attempts the loss is reported and the state stays in
					// Reconnecting without calling Photon.
					if (_fsmContext.currentRecconectCount > ReconnectAttempts)
					{
						GameMessenger.Get<MessageSyncPvpPlayerDisconnected>().SendLose();
						return;
					}

					// Photon Reconnect returns to the master server; EventConnected then leads to
					// rejoining the saved room by name.
					PhotonNetwork.Reconnect();
				})
				.On<EventConnected>(tc => tc.Transit(State.ReconnectingToRoom))
				.On<EventFailedToConnect>(tc => tc.Transit(State.GameplayWaitForReconnect));

			//Бывают случаи когда мы переоткрываем игру и один из игроков с нами не успевает.
			//Поэтому ресинкаем ему локацию+инстанс
			gameplayFsm.In(State.ReconnectingToRoom)
				.OnEnter(() => PhotonNetwork.JoinRoom(_fsmContext.roomName))
				.On<EventJoinedRoom>(tc =>
				{
					// The room may have lost location entries while this client was away; -1 marks
					// a missing one and triggers a fresh write.
					var self = PhotonRoomUtils.GetCustomProperty(LOCATION_INDEX + _fsmContext.initData.playerId, -1);
					var opponent = PhotonRoomUtils.GetCustomProperty(LOCATION_INDEX + _fsmContext.opponentInitData.playerId, -1);

					if (self == -1)
					{
						SyncLocationIndex(_fsmContext.playerLocationIndex, _fsmContext.initData.playerId);
					}

					// The opponent gets a random location only if none was ever written, through
					// the same compare-and-set as the first assignment.
					if (opponent == -1)
					{
						var groupLocationProvider = _groupLocationProviderFactory();
						var rndIndex = groupLocationProvider.GetRandomLocationIndex(_fsmContext.opponentInitData.groupId);
						SyncLocationIndex(rndIndex, _fsmContext.opponentInitData.playerId);
					}

					// A new view id is allocated and published, so the opponent rebuilds its
					// remote sync for this player.
					_fsmContext.playerSync = DoSyncPlayer();
					tc.Transit(State.GameplayConnected);
				})
				.On<EventJoinRoomFailed>(tc => tc.Transit(State.GameplayWaitForReconnect))
				.On<EventDisconnected>(tc => tc.Transit(State.GameplayWaitForReconnect));

			gameplayFsm.In(State.ReconnectingToRoomWaitLocation);

			#endregion

			// Enters the outer machine, which in turn enters the matchmaking sub-machine at Start.
			fsm.Enter();

			#endregion
		}

		private System.Collections.IEnumerator ReconnectDelayCoroutine(Zenmetor.SystemUtils.CoroutineCancelGuard guard)
		{
			yield return new WaitForSeconds(ReconnectDelay);
			// The guard is checked after the delay because a resume may have already moved the
			// state on.
			if (!guard.cancelled)
			{
				_fsm.Dispatch<EventReconnect>();
			}
		}

		private System.Collections.IEnumerator WaitForAllSpawned(int playerId, int opponentId)
		{
			// Polls once per frame until every player in the room has its REMOTE_SYNCED flag and
			// both location indexes are set.
			while (!(CheckPropertyOnAll(REMOTE_SYNCED) && CheckLocationSync(playerId) && CheckLocationSync(opponentId)))
			{
				yield return null;
			}

			// REMOTE_SYNCED_TIME holds the latest mark, defaulting to the current time, so the
			// wait below is at least 0.25 seconds.
			double spawnedTime = PhotonRoomUtils.GetCustomProperty<double>(REMOTE_SYNCED_TIME, PhotonNetwork.time);
			// The wait is the time since the last mark plus 0.25 seconds: a mark at Photon time
			// 50.0 seen at 50.4 gives 0.4 + 0.25 = 0.65 seconds.
			yield return new WaitForSeconds((float)(PhotonNetwork.time - spawnedTime + 0.25));

			_fsm.Dispatch<EventAllReady>();
		}

		/// <summary>
		/// Started on entering SyncInitData; polls once per frame until every player in the room
		/// has set its INIT_SYNCED flag.
		/// </summary>
		private System.Collections.IEnumerator WaitForSyncInitData()
		{
			while (!CheckPropertyOnAll(INIT_SYNCED))
			{
				yield return null;
			}

			_fsm.Dispatch<EventAllInitDataSynced>();
		}

		/// <summary>
		/// A missing key reads as -1, the same value SyncInitData writes as a placeholder, so both
		/// count as unset.
		/// </summary>
		private bool CheckLocationSync(int id)
		{
			var sync = PhotonRoomUtils.GetCustomProperty(LOCATION_INDEX + id, -1);
			return sync != -1;
		}

		/// <summary>
		/// With actor ids 1 and 2 and the prefix "is", checks room keys "is1" and "is2"; a single
		/// player left in the room only needs its own key.
		/// </summary>
		private bool CheckPropertyOnAll(string property)
		{
			foreach (PhotonPlayer player in PhotonNetwork.playerList)
			{
				// A missing key counts as false, so a player that has not written yet holds the
				// loop.
				bool synced = PhotonRoomUtils.GetCustomProperty(property + player.ID, false);
				if (!synced)
				{
					return false;
				}
			}

			return true;
		}
		#endregion

		#region Events
		/// <summary>
		/// Event classes are markers dispatched into the FSM; fields carry the data a handler
		/// needs, such as the room name or the failure cause.
		/// </summary>
		private class EventStartLoading
		{
		}

		private class EventLevelLoaded
		{
		}

		private class EventStartGameplay
		{
		}

		private class EventConnect
		{
		}

		private class EventConnected
		{
		}

		private class EventJoinRoom
		{
			public string roomName;
		}

		private class EventJoinedRoom
		{
		}

		private class EventLeftRoom
		{
		}

		private class EventWaitAnotherPlayer
		{
		}

		private class EventAnotherPlayerAlreadyInRoom
		{
		}

		private class EventSyncInitData
		{
			public InitData initData;
		}

		private class EventInitDataReceived
		{
			public InitData opponentInitData;
		}

		private class EventAllInitDataSynced
		{
		}

		private class EventPhotonPlayerConnected
		{
		}

		private class EventPhotonPlayerDisconnected
		{
		}

		private class EventAssignedToMaster
		{
		}

		private class EventWaitAllReady
		{
		}

		private class EventAllReady
		{
		}

		private class EventSyncPlayer
		{
			public int locationIndex;
		}

		private class EventFailedToConnect
		{
			public DisconnectCause cause;
		}

		private class EventJoinRoomFailed
		{
			public string message;
		}

		private class EventCommandsSended
		{
		}

		private class EventFinish
		{
		}

		private class EventDisconnected
		{
		}

		private class EventReconnect
		{
		}

		private class EventReconnectToRoom
		{
		}

		private class EventConnectForPing
		{
		}

		private class EventInterrupt
		{
		}

		private class EventResume
		{
		}

		private class EventPause
		{
			public bool state;
		}

		public class EventForfeit
		{
		}
		#endregion

		/// <summary>
		/// Синхронизируемые между пользователями данные инициализации
		/// </summary>
		private class InitData
		{
			/// <summary>
			/// Weapon values sent field by field in SyncInitDataRPC and used to build both players'
			/// SyncPvpPlayerWeapon.
			/// </summary>
			public WeaponParameters weaponParameters;
			public string groupId;
			public string skinId;
			public string weaponId;
			/// <summary>
			/// Game-level id used in the "li", "vid" and "ff" keys; the "is" and "rs" keys use the
			/// Photon actor id instead.
			/// </summary>
			public int playerId;
		}

		/// <summary>
		/// Контекст FSM
		/// </summary>
		private class FsmContext
		{
			/// <summary>
			/// The operation currently awaited by a public call; each call replaces it and clears
			/// it through Finally when it completes.
			/// </summary>
			public ISpvpOperation operation;
			public string roomName;
			/// <summary>
			/// -1 means no location known yet, the same placeholder value used in the room
			/// properties.
			/// </summary>
			public int playerLocationIndex = -1;
			public int opponentLocationIndex = -1;
			/// <summary>
			/// Set only while waiting to reconnect, for cancelling that wait's delay coroutine.
			/// </summary>
			public Zenmetor.SystemUtils.CoroutineCancelGuard reconnectGuard;
			public int currentRecconectCount;

			public InitData initData;
			public InitData opponentInitData;

			/// <summary>
			/// Disposable local sync from DoSyncPlayer; disposed and set to null whenever the
			/// connection drops.
			/// </summary>
			public IDisposable playerSync;
		}

		/// <summary>
		/// Multi-state that reports LoadingConnected from both GetState overloads whatever its
		/// inner machines hold.
		/// </summary>
		private class LoadingMultiState : MultiState, IFsmControl<State>
		{
			public LoadingMultiState(params IFsmControl[] fsms) : base(fsms)
			{
			}

			State IFsmControl<State>.GetState()
			{
				return State.LoadingConnected;
			}

			public override object GetState()
			{
				return State.LoadingConnected;
			}
		}

		/// <summary>
		/// Lets FSM handlers finish or interrupt the pending work without knowing whether it
		/// returns a value.
		/// </summary>
		private interface ISpvpOperation
		{
			void Interrupt(PhotonSyncPvPException ex);

			Op.FutureFunc<TResult> ToFunc<TResult>();

			Op.FutureOperation ToOp();
		}

		/// <summary>
		/// For plain operations: ToOp returns the operation itself and ToFunc returns null;
		/// Interrupt finishes it with the given exception.
		/// </summary>
		private class SpvpOperation : Op.FutureOperation, ISpvpOperation
		{
			public Op.FutureFunc<TResult> ToFunc<TResult>()
			{
				return null;
			}

			public Op.FutureOperation ToOp()
			{
				return this;
			}

			public void Interrupt(PhotonSyncPvPException ex)
			{
				Finish(ex);
			}
		}

		/// <summary>
		/// For value-returning work such as region pinging: ToFunc casts to the requested result
		/// type, so that type must match TResult, and ToOp returns null.
		/// </summary>
		private class SpvpFunc<TResult> : Op.FutureFunc<TResult>, ISpvpOperation
		{
			public Op.FutureFunc<TOpResult> ToFunc<TOpResult>()
			{
				return (Op.FutureFunc<TOpResult>)(object)this;
			}

			public Op.FutureOperation ToOp()
			{
				return null;
			}

			public void Interrupt(PhotonSyncPvPException ex)
			{
				Finish(ex);
			}
		}

		/// <summary>
		/// States grouped by phase: matchmaking, the step before loading, loading, gameplay with
		/// reconnection, and shutdown.
		/// </summary>
		private enum State
		{
			Start,
			Connecting,
			ConnectingForPing,
			FinishWhilePing,
			DisconnectingAfterPing,
			Connected,
			JoiningRoom,
			InRoom,
			WaitAnotherPlayer,
			SyncInitData,

			MatchmakingCompleted,

			LoadingConnected,
			LoadingConnectedSynced,
			LoadingDisconnected,
			LoadingCompleted,

			WaitingAllReady,

			GameplayConnected,
			GameplayWaitForReconnect,
			Reconnecting,
			ReconnectingToRoom,
			ReconnectingToRoomWaitLocation,

			WaitForCommandsSend,
			Finished
		}

		/// <summary>
		/// Named logger handed to FsmLoggingWrapper for logging state-machine activity.
		/// </summary>
		private class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.SyncPvPMatch.Fsm");
			}
		}
	}
}
