/*
 * Drives startup asset-bundle pack loading as a state machine that advances at most one step per
 * Update. StartGame goes from Start through CollectPacks, which initialises the DLC object with an
 * online or offline packs provider. It then gathers pack ids from equipped weapons, drone weapons,
 * body skin, config and locale into _packsToLoad, or gathers only the locale pack when
 * processLocalizationOnly is set. Load then requests every collected pack. Each step calls
 * CompleteState when done, and UpdateState picks the next state on the following frame. Reaching
 * Idle runs the caller's completion callback once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using DLC;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using Zenmetor.Localization;
using System.Collections;

namespace Services
{
	public partial class DLCFlow : Service
	{
		/// <summary>
		/// Common-ref key whose comma-separated value names the packs that CollectPacksFromConfig
		/// always adds.
		/// </summary>
		private const string PACKS_COMMON_REF_ID = "packs_to_load";
		/// <summary>
		/// Common-ref key whose comma-separated value is read in Load to tell each pack request
		/// whether that pack is listed there.
		/// </summary>
		private const string PACKS_IN_BINARY_COMMON_REF_ID = "packs_in_binary";
		
		public class Logger : LoggerSingleton<DLCFlow.Logger>
		{
			public Logger() { LoggerSingleton<DLCFlow.Logger>.SetLoggerName("DLC.Flow"); }
		}
		
		
		public DLCFlow()
		{
			_dlc = new DLC.DLC();
			_dlc.OnError += OnError;
		}
		
		public DLC.DLC dlc
		{
			get
			{
				return _dlc;
			}
		}
		
		/// <summary>
		/// The flag is stored before the first state starts, because UpdateState reads it when
		/// leaving CollectPacks to choose between the full collection chain and the locale pack
		/// alone.
		/// </summary>
		public void StartGame( bool processLocalizationOnly, System.Action onGameStateSequenceCompleted )
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			_processLocalizationOnly = processLocalizationOnly;
			SetState( State.Start );
		}
		
		/// <summary>
		/// Skips collection and loading: CheckStatusForUnknown completes when the DLC status check
		/// calls back, and the next Update moves to Idle and fires the callback.
		/// </summary>
		public void StartGameAfterSoftRestart( System.Action onGameStateSequenceCompleted )
		{
			_onIdleHandler = onGameStateSequenceCompleted;
			SetState( State.CheckStatusForUnknown );
		}
		
        /// <summary>
        /// Splits the config value on commas without trimming or filtering. For example, "a,,b"
        /// yields "a", "", "b", and CollectPacksFromConfig drops the empty entry. A missing ref or
        /// null value gives an empty sequence.
        /// </summary>
        public static IEnumerable<InternedString> GetMandatoryPacksToLoad()
        {
			CommonRef common_info = Env.play.reference.Get<CommonRef>( new InternedString( PACKS_COMMON_REF_ID ) );
			if ( common_info != null )
			{
				string info = common_info.value;
				if ( info != null )
				{
					return info.Split( ',' ).Select( s => new InternedString( s ) );
				}
			}
			return new List<InternedString>();
        }
		
        public static IEnumerable<InternedString> GetAllPacksFromBinary()
        {
			CommonRef common_info = Env.play.reference.Get<CommonRef>( new InternedString( PACKS_IN_BINARY_COMMON_REF_ID ) );
			if ( common_info != null )
			{
				string info = common_info.value;
				if ( info != null )
				{
					return info.Split( ',' ).Select( s => new InternedString( s ) );
				}
			}
			return new List<InternedString>();
        }
		
        public override void Update()
		{
			base.Update();
			UpdateState();
		}
		
		/// <summary>
		/// A step that completes synchronously inside StartState sets _stateCompleted, but the next
		/// SetState happens only on the following Update, so the chain advances one state per
		/// frame.
		/// </summary>
		private void UpdateState()
		{
			switch ( _state )
			{
			// Load is the only state with per-frame work; all other states wait for their
			// completion callback.
			case State.Load			:	UpdateLoading();	break;
			}
			
			if ( _stateCompleted )
			{
				switch ( _state )
				{
				case State.Start:	SetState(State.CollectPacks);	break;
				case State.CollectPacks:
					if ( _processLocalizationOnly )
					{
						SetState( State.CollectPacksLocalization );
					}
					else
					{
						SetState( State.CollectPacksForLoading );
					}
					break;
				// Full chain: ForLoading, Inventory, DroneInventory, BodySkin, Config,
				// Localization, Load, Idle. Error and Idle have no case here, so they stay put
				// until something calls SetState.
				case State.CollectPacksForLoading:					SetState( State.CollectPacksFromInventory );					break;
				case State.CollectPacksFromInventory:				SetState( State.CollectPacksFromDroneInventory );				break;
				case State.CollectPacksFromDroneInventory:			SetState( State.CollectPacksFromBodySkin );						break;
				case State.CollectPacksFromBodySkin:				SetState( State.CollectPacksFromConfig );						break;
				case State.CollectPacksFromConfig:					SetState( State.CollectPacksLocalization );						break;
				case State.CollectPacksLocalization:				SetState( State.Load );											break;
				case State.Load:
					SetState( State.Idle );
					break;
				case State.CheckStatusForUnknown:
					SetState( State.Idle );
					break;
				}
			}
		}
		
		private void SetState( State state )
		{
			_state = state;
			StartState();
		}
		
		/// <summary>
		/// The flag is cleared before the step runs so that a step completing synchronously is not
		/// overwritten by the reset.
		/// </summary>
		private void StartState()
		{
			LoadingLogger.Info( "DLCFlow.StartState" + _state );
			_stateCompleted = false;
			switch ( _state )
			{
			case State.Idle:									OnIdle();									break;
			case State.Start:									Start();									break;
			case State.CollectPacks:							CollectPacks();								break;
			case State.CollectPacksForLoading:					CollectPacksForLoading();					break;
			case State.CollectPacksFromInventory:				CollectPacksFromInventory();				break;
			case State.CollectPacksFromDroneInventory:			CollectPacksFromDroneInventory();			break;
			case State.CollectPacksFromBodySkin:				CollectPacksFromBodySkin();					break;
			case State.CollectPacksFromConfig:					CollectPacksFromConfig();					break;
			case State.CollectPacksLocalization:				CollectPacksLocalization();					break;
			case State.Load:									Load();										break;
			case State.CheckStatusForUnknown:					CheckStatusForUnknown();					break;
			}
		}
		
		private void CompleteState()
		{
			_stateCompleted = true;
		}
		
		private void Start()
		{
			CompleteState();
		}
		
		/// <summary>
		/// The state completes only when _dlc.Init invokes CompleteState, so this state can span
		/// many frames.
		/// </summary>
		private void CollectPacks()
		{
			GameMessenger.Get<LoadingProgressMessage>().Send( new ProgressData_Message( 5, "Collecting packs" ) );
			Env.crittercism.LeaveBreadcrumb( "collecting_packs" );
			IAssetBundlePacksProvider packs_provider = null;
			
			if ( Env.props.Online )
			{
				packs_provider = new ABTestingPacksProvider();
			}
			else
			{
				packs_provider = new ABTestingPacksProviderOffline();
			}
			_dlc.Init( packs_provider, CompleteState );
		}
		
		private void CheckStatusForUnknown()
		{
			_dlc.CheckStatusForUnknown( OnCheckStatusComplete );
		}
		
		private void CollectPacksForLoading()
		{
			CompleteState();
		}
		
		private void CollectPacksFromInventory()
		{
			// Only equipped weapons whose reference carries a non-empty pack_id add a pack.
			foreach ( string weapon_id in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds() )
			{
				string pack_id = Env.play.reference.Get<PlayerWeaponRef>( weapon_id ).pack_id;
				
				if ( pack_id != null && pack_id.Length > 0 )
				{
					AddPackToLoad( pack_id );
				}
			}
			CompleteState();
		}
		
		private void CollectPacksFromBodySkin()
		{
			// Both the skin's pack and its profile pack are queued when set. AddPackToLoad skips
			// one that is already queued.
			string equipped_skin_id = Env.play.rules.gameState.Inventory.GetEquippedBodySkin();
			var body_skin = Env.play.reference.Get<PlayerBodySkinRef>( equipped_skin_id );
			
			if ( !String.IsNullOrEmpty(body_skin.pack_id) )
			{
				AddPackToLoad( body_skin.pack_id );
			}
			
			if ( !String.IsNullOrEmpty(body_skin.profile_pack_id) )
			{
				AddPackToLoad( body_skin.profile_pack_id );
			}
			CompleteState();
		}
		
		/// <summary>
		/// The packs that the config names as always loaded ("packs_to_load").
		/// </summary>
		private void CollectPacksFromConfig()
		{
			foreach ( InternedString pack_id in GetMandatoryPacksToLoad() )
			{
				if ( !InternedString.IsNullOrEmpty( pack_id ) )
				{
					AddPackToLoad( pack_id );
				}
			}
			CompleteState();
		}
		
		private void CollectPacksFromDroneInventory()
		{
			foreach ( Zenmetor.ContractKiller3.Game.Server.SupportDroneWeaponData64 support_drone_weapon_data in Env.play.rules.GetEquippedSupportDroneWeaponsData() )
			{
				string pack_id = Env.play.reference.Get<SupportDroneWeaponRef>(support_drone_weapon_data.Id).pack_id;
				
				if ( pack_id != null && pack_id.Length > 0 )
				{
					AddPackToLoad( pack_id );
				}
			}
			
			CompleteState();
		}
		
		private PackRef GetLocalePack( List<PackRef> localizationPacks, string locale )
		{
			string convertedLocale = Env.props.GetConvertedLocale(locale);
			return localizationPacks.Find((PackRef pack) => pack.ContainsLocale(convertedLocale));
		}

		/// <summary>
		/// Picks the first localization pack whose locales include the converted current locale,
		/// and otherwise the pack for "en".
		/// </summary>
		private void CollectPacksLocalization()
		{
			List<PackRef> localizationPacks = Env.play.reference.GetAll<PackRef>().FindAll(pack => pack.IsLocalization());
			string locale = Strings.Locale;
			var pack = GetLocalePack(localizationPacks, locale);
			if (pack == null)
			{
				// Fall back to english locale if we don't have the appropriate one
				pack = GetLocalePack(localizationPacks, "en");
			}
			AddPackToLoad(pack.id);
			CompleteState();
		}
		
		/// <summary>
		/// One Load request is issued per queued pack, all sharing the same completion callback.
		/// </summary>
		private void Load()
		{
			IEnumerable<InternedString> all_packs_from_binary = GetAllPacksFromBinary();
			
			Action on_all_loaded = null;
			// The DLC may call this once per group of packs, so it completes the state only when
			// every queued pack reports UpToDate. It then clears the queue and the next run starts
			// empty.
			on_all_loaded = () => {
				// Previous action is triggered when all packs for _state are loaded
				// We need to wait until all packs for all groups of packs are loaded
				if ( _packsToLoad.All( p => Env.dlc.dlc.GetPackStatus( p ) == AssetBundlePack.Status.UpToDate ) )
				{
					_packsToLoad.Clear();
					OnLoadFromCacheComplete();
				}
			};
			
			for ( int i = 0; i < _packsToLoad.Count; ++i )
			{
				var pack = _packsToLoad.ElementAt(i);
				// The last argument is true when this pack id appears in the "packs_in_binary"
				// list.
				_dlc.Load( pack, on_all_loaded, false, false, all_packs_from_binary.Contains( (InternedString)pack ) );
			}
		}
		
		/// <summary>
		/// Sends a snapshot copy of the pending pack ids as progress every frame while packs remain
		/// queued.
		/// </summary>
		private void UpdateLoading()
		{
			if ( _packsToLoad != null && _packsToLoad.Count > 0 )
			{
				GameMessenger.Get<LoadingProgressMessage>().Send( new ProgressData_Pack( 6, _packsToLoad.ToList() ) );
			}
		}
		
		/// <summary>
		/// Because the queue is a set that is checked first, a pack named by several sources, such
		/// as a weapon and the config, is requested once.
		/// </summary>
		private void AddPackToLoad( string packId )
		{
			if ( !_packsToLoad.Contains( packId ) )
			{
				_packsToLoad.Add( packId );
			}
		}
		
		/// <summary>
		/// Whatever the state, the machine moves to Error, which UpdateState never leaves. Only a
		/// Load error gets a dialog, whose RETRY button restarts from Start.
		/// </summary>
		private void OnError( IndexInfo.Error error )
		{
			switch ( _state )
			{
			case State.Load:
				OnLoadingError(error);
				break;
			}
			SetState( State.Error );
		}
		
		private void OnLoadingError( IndexInfo.Error error )
		{
			LoadingScreen.HideImmediately();
			// The out-of-space message is chosen only for DiskOutOfFreeSpace. Retry calls
			// SetState(Start) and then shows the boot loading screen.
			StandardDialog.CreateWithButton(
				"DLC status",
				error != IndexInfo.Error.DiskOutOfFreeSpace ?
					"Error during bundles loading" :
					"YOU'RE OUT OF SPACE! PLEASE REMOVE SOME APPS TO CLEAR UP SPACE ON YOUR DISK AND TRY AGAIN.", () =>
				{
					SetState(State.Start);
					LoadingScreen.ShowBootLoading(null);
				},
				"RETRY"
			);
		}
		
		private void OnCheckStatusComplete()
		{
			CompleteState();
		}
		
		private void OnLoadFromCacheComplete()
		{
			CompleteState();
		}
		
		private void OnLoadComplete()
		{
			CompleteState();
		}
		
		/// <summary>
		/// The handler is cleared after running, so a later transition to Idle does not call it
		/// again.
		/// </summary>
		private void OnIdle()
		{
			if ( _onIdleHandler != null)
			{
				_onIdleHandler();
				_onIdleHandler = null;
			}
		}
		
		private enum State { Error, Idle, Start, CollectPacks, CollectPacksForLoading, CollectPacksFromInventory, CollectPacksFromDroneInventory, CollectPacksFromBodySkin,
							CollectPacksLocalization, CollectPacksFromConfig, Load, CheckStatusForUnknown }
		private State _state;
		
		DLC.DLC _dlc;
		/// <summary>
		/// Pack ids gathered by the collection states and consumed by Load. It is cleared only
		/// after all of them report UpToDate.
		/// </summary>
		HashSet<string> _packsToLoad = new HashSet<string>();

		/// <summary>
		/// Set by CompleteState and read by UpdateState on the next frame to advance.
		/// </summary>
		bool _stateCompleted;
		
		bool _processLocalizationOnly;
		
		System.Action _onIdleHandler;
	}
}
