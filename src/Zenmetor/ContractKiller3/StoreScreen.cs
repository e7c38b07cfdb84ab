/*
 * Drives a horizontally scrolling store screen whose contents depend on static display settings
 * chosen before Init. Init picks the item filter, sort and titles from those settings. The
 * Populate coroutine builds the ordered list of store and inventory items and creates plates only
 * for a window around the scroll position. Selecting a plate through the tab control feeds the
 * selected item into every content panel and activates the ones that accept it. Game messages set
 * a flag so that Update refreshes once. Reopen reruns Populate behind a modal wait dialog, with
 * Update paused while it runs.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Zenmetor.UIAnimation;
using Zenmetor.StringInterning;
using NGUIControlsLibrary;
using DLC;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreen : BaseScreen, IPurchaisingScreen
		, Message.ISubscriber
		, MessageIAPPurchaised.ISubscriber
		, MessageItemEquipped.ISubscriber
		, MessageWeaponAdded.ISubscriber
		, MessageTrapAdded.ISubscriber
		, MessageClanMapAdded.ISubscriber
		, MessageCountableAmountChanged.ISubscriber
		, MessageBodySkinAdded.ISubscriber
		, MessageOverrideChanged.ISubscriber
	{
		public enum DisplayType
		{
			Default,
			Craft,
			SupportDroneWeapons
		};

		public struct DisplaySettings
		{
			public DisplayType type;
			public string categoryId;
			public Comparison<StoreItemRef> sort;
			public Func<StoreItemRef, bool> filter;
			public SupportDroneWeaponSlotRef droneWeaponSlot;
		};

		public static DisplaySettings displaySettings;

		/// <summary>
		/// Clears sort, filter and drone slot, so a later SetupAs call starts from a clean state
		/// before setting its own fields.
		/// </summary>
		public static void SetupAsDefault(string categoryId)
		{
			displaySettings.sort = null;
			displaySettings.filter = null;
			displaySettings.droneWeaponSlot = null;
			displaySettings.categoryId = categoryId;
			displaySettings.type = DisplayType.Default;
		}

		public static void SetupAsCraft(string categoryId)
		{
			SetupAsDefault(categoryId);

			displaySettings.type = DisplayType.Craft;
		}

		/// <summary>
		/// Sorts with CompareWeaponsByWower, so weapons appear in ascending shown power, and
		/// remembers the slot whose weapon_type Populate uses to build the inventory list.
		/// </summary>
		public static void SetupAsSupportDroneWeapons(string categoryId, SupportDroneWeaponSlotRef slot)
		{
			SetupAsDefault(categoryId);

			displaySettings.type = DisplayType.SupportDroneWeapons;
			displaySettings.sort = CompareWeaponsByWower;
			displaySettings.droneWeaponSlot = slot;
		}

		public UIScrollView ScrollView;
		public Transform Grid;
		public UIScrollBar ScrollBar;
		public GameObject LeftArrow;
		public GameObject RightArrow;
		public LabelLocalization NothingAvailableLabel;

		public string[] ContentsPrefabs;

		public StoreScreenContentAbstract[] Contents;
		public DLCDownloadManager DownloadManager;

		public GameObject[] Backgrounds;
		public UIWidget[] Glows;
		public Color CommonGlowColor;
		public Color EvolvedGlowColor;

		public string[] CategoriesFor4thCurrency;

		/// <summary>
		/// These static caches are filled in OnActivate and set to null by ClearReferenceCache on
		/// deactivate or destroy, so readers see null while the screen is inactive.
		/// </summary>
		public static List<MysteryBoxRef> currentlyAvailableMysteryBoxes = new List<MysteryBoxRef>();
		public static List<DropRef> possiblePVPDrop = new List<DropRef>();

		public Transform ContentsRoot;

		private bool _selectionAllowed = false;

		private bool _refreshOnNextUpdate = false;

		private bool _enableUpdates = true;

		private List<StoreItemRef> _inventoryItems;

		private Func<StoreItemRef, bool> _filter;
		private Comparison<StoreItemRef> _comparing;

		private string _screenName;

		private StoreItemRef _sItemRef = null;
		private BaseItemPlate _selectedItem = null;
		private TabButton _selectedButton = null;

		private TabControl _tabControl = null;

		private BottomBoard.Category _bottomBoardCategory = BottomBoard.Category.None;
		private UIAnimationMoveHere _bottomAnimation;

		/// <summary>
		/// Pending selections consumed by Update; the Empty value means nothing is queued.
		/// </summary>
		private InternedString _selectOnNextUpdate = InternedString.Empty;
		private InternedString _selectStoreItemOnNextUpdate = InternedString.Empty;

		private string _screenTitleLid;

		private List<StoreItemRef> _showedStoreItems = new List<StoreItemRef>();
		/// <summary>
		/// Maps an index in _showedStoreItems to its plate object, so plates can be created and
		/// removed lazily as the scroll window moves.
		/// </summary>
		private Dictionary<int, GameObject> _createdPlates = new Dictionary<int, GameObject>();
		private ScrollViewAutoScroll _autoScroll;

		private Action _postPopulate;

		/// <summary>
		/// Half-width of the plate window around the scroll centre; PrepareScrollView overwrites it
		/// from the "store_screen_page_size" reference value, falling back to 7.
		/// </summary>
		private int _pageSize = 7;
		private int _leftBorder;
		private int _rightBorder;
		private int _selectedItemIndex;

		public bool EnableUpdates
		{
			get
			{
				return _enableUpdates;
			}
			set
			{
				_enableUpdates = value;
			}
		}

		public void SetSCBuyOverride(Action scBuyOverride)
		{
			Array.ForEach( Contents, c=>c.SetSCBuyOverride(scBuyOverride) );
		}

		public void SetEquipOverride(Action<StoreScreenContent> equipOverride)
		{
			Array.ForEach( Contents, c=>c.SetEquipOverride(equipOverride) );
		}

		public List<StoreItemRef> GetShowedItems()
		{
			return _showedStoreItems;
		}

		public override string TopPanelTitle
		{
			get 
			{
				return _screenTitleLid;
			}
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get 
			{
				return _bottomBoardCategory;
			}
		}

		public override bool HasBottomBoard
		{
			get
			{
				return false;
			}
		}

		public override bool IsCached()
		{
			return true;
		}

		/// <summary>
		/// Refreshes the static mystery box and duel drop caches each time the screen opens, and
		/// reopens the list whenever the clan inventory changes.
		/// </summary>
		protected override void OnActivate()
		{
			Env.playhaven.StoreLaunch();
			Env.clan.clanInventoryUpdated += Reopen;
			currentlyAvailableMysteryBoxes = CacheMysteryBoxes();
			possiblePVPDrop              = Env.play.GetPossibleDropForDuel().ToList();

			if(TutorialHUD != null)
			{
				TutorialHUD.Activate();
			}
		}

		/// <summary>
		/// Unhooks the clan event that was added in OnActivate, so a hidden cached screen does not
		/// reopen itself.
		/// </summary>
		protected override void OnDeactivate()
		{
			Env.clan.clanInventoryUpdated -= Reopen;
			Array.ForEach( Contents, c=>c.Deactivate() );

			if (_selectedItem)
			{
				_selectedItem.Selected( false );
			}

			_selectedItem = null;
			_selectedButton = null;
			_filter = null;

			GameMessenger.Get<MessageFourthCurrencyVisibility>().Send( false );
			GameMessenger.Get<MessageRobotokensVisibility>().Send( false );

			ClearReferenceCache();
			ClearCreatedPlates();
		}

		public override string GetScreenName()
		{
			return _screenName;
		}

		/// <summary>
		/// Widens the scroll panel's clip region to the value from Utils.GetWidth, and routes tab
		/// control selections into Select(TabButton).
		/// </summary>
		void Awake()
		{
			UIPanel sv = ScrollView.GetComponent<UIPanel>();
			Vector4 clipRegion = sv.baseClipRegion;
			clipRegion.z = Utils.GetWidth();
			sv.baseClipRegion = clipRegion;

			_tabControl = Grid.GetComponent<TabControl>();
			_tabControl.OnSelected += Select;

			_autoScroll = ScrollView.GetComponent<ScrollViewAutoScroll>();
		}

		/// <summary>
		/// Order matters: a pending refresh runs before any pending selection, an item-id selection
		/// also discards a queued store-item selection, and UpdateBottomPanel runs last to keep the
		/// plate window in step with the scrollbar. All of this is skipped while EnableUpdates is
		/// false, for example during ReOpenCoroutine.
		/// </summary>
		void Update()
		{
			if (!_enableUpdates)
			{
				return;
			}

			if (_refreshOnNextUpdate)
			{
				Refresh();
				_refreshOnNextUpdate = false;
			}

			if (!_selectOnNextUpdate.IsNullOrEmpty())
			{
				ScrollView.ResetPosition();
				Select(_selectOnNextUpdate);
				_selectOnNextUpdate = InternedString.Empty;
				_selectStoreItemOnNextUpdate = InternedString.Empty;
			}

			if (!_selectStoreItemOnNextUpdate.IsNullOrEmpty())
			{
				ScrollView.ResetPosition();
				SelectStoreItem(_selectStoreItemOnNextUpdate);
				_selectStoreItemOnNextUpdate = InternedString.Empty;
			}

			UpdateBottomPanel();
		}

		IEnumerator UpdateGrid()
		{
			yield return YieldWaiters.WaitForEndOfFrame;
			yield return YieldWaiters.WaitForEndOfFrame;
		}

		/// <summary>
		/// Each subscription matches one of the handlers below; OnDestroy undoes all of them at
		/// once.
		/// </summary>
		void Start()
		{
			GameMessenger.Get<MessageOverrideChanged>().Subscribe( this );
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe( this );
			GameMessenger.Get<MessageItemEquipped>().Subscribe( this );
			GameMessenger.Get<MessageWeaponAdded>().Subscribe( this );
			GameMessenger.Get<MessageTrapAdded>().Subscribe( this );
			GameMessenger.Get<MessageClanMapAdded>().Subscribe( this );
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe( this );
			GameMessenger.Get<MessageBodySkinAdded>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll( this );
			ClearReferenceCache(); 
		}
 
		/// <summary>
		/// Reads the static displaySettings, so a SetupAs call must come first. The filter is
		/// resolved in three steps that each override the last: the default category filter, then
		/// the craft filter for Craft mode, then an explicit displaySettings.filter.
		/// </summary>
		public void Init()
		{
			_postPopulate = null;
			_comparing = null;
			_showedStoreItems.Clear();
			_selectionAllowed = true;

			_filter = DefaultCategoryFilter;

			_screenName = displaySettings.categoryId;
			_bottomBoardCategory = BottomBoard.Category.None;

			// The category is looked up with the original categoryId before Craft mode replaces
			// _screenName and the title.
			CategoryRef category = Env.play.reference.Get<CategoryRef>( _screenName );

			_screenTitleLid = category.lid;

			if( displaySettings.type == DisplayType.Craft )
			{
				_bottomBoardCategory = BottomBoard.Category.Craft;
				_screenName = "Craft";
				_screenTitleLid = "LID_CRAFT_SCREEN_TITLE";
				_bottomBoardCategory = BottomBoard.Category.Craft;

				_filter = Env.play.GetCraftCategoryFilter( displaySettings.categoryId );
			}

			if( displaySettings.filter != null )
			{
				_filter = displaySettings.filter;
			}

			if( displaySettings.sort != null )
			{
				_comparing = displaySettings.sort;
			}

			InitVisual();
		}
		
		/// <summary>
		/// Coroutine that rebuilds the visible list, spreading work across frames with yields.
		/// </summary>
		public IEnumerator Populate()
		{
			Show4thCurrencyPlate();

			// Drone weapon mode loads owned weapons of the slot's weapon_type through an
			// asynchronous request polled once per frame.
			if(StoreScreen.displaySettings.type == DisplayType.SupportDroneWeapons)
			{
				yield return null;

				var inventoryRequest = Env.play.CreateInventoryForEquippedDroneWeaponsByType(displaySettings.droneWeaponSlot.weapon_type);
				while(!inventoryRequest.isFinished)
				{
					yield return null;
				}

				List<StoreItemRef> weapons = inventoryRequest.result;

				yield return null;
				yield return null;

				StoreItemRef currentEquipped = weapons.Find(  i => Env.play.rules.gameState.Inventory.IsSupportDroneWeaponEquipped(i.inventoryIndex) );

				yield return null;

				StoreItemRef selectedWeapon = currentEquipped;
				
				// When an equipped weapon is found, its store item id is queued for selection, and
				// _postPopulate applies it after the list is built.
				if(currentEquipped != null)
				{
					long currentPower = selectedWeapon == null ? 0 : Env.play.GetShownPower(selectedWeapon.item, selectedWeapon.inventoryIndex);
					long newPower = Env.play.GetShownPower(currentEquipped.item, currentEquipped.inventoryIndex);
					
					if(newPower >= currentPower)
					{
						selectedWeapon = currentEquipped;
					}
					
					_postPopulate = () => SelectStoreItemAfterUpdate( selectedWeapon.id );
				}

				yield return null;

				UpdateInventoryItems(weapons);
			}
			else
			{
				UpdateInventoryItems(null);
			}

			List<StoreItemRef> allItems = Env.play.reference.GetAll<StoreItemRef>();
			_showedStoreItems = new List<StoreItemRef>();

			// The filter is applied to every store reference, not only one category. Each match is
			// then either kept as an owned item or checked for store availability.
			List<StoreItemRef> storeItems = allItems.FindAll( it => _filter(it) ) ;

			for(int i = 0; i < storeItems.Count; ++i)
			{
				StoreItemRef storeItem = storeItems[i];
				
				string itemId = ( string ) storeItem.item.id;
				bool addStoreItem = false;

				// Items owned personally or as a clan base map are kept even when unavailable or
				// hidden in the store. Support drone weapons are excluded from this path because
				// they come from _inventoryItems.
				bool hasItem = Env.play.rules.gameState.Inventory.HasItem( itemId );
				bool hasBaseMap = Env.clan.rules.IsInClan() && Env.clan.rules.GetClanState().clanInventory.HasBaseMap( itemId );
				if( hasItem || hasBaseMap )
				{
					if (!(storeItem.item is SupportDroneWeaponRef))
					{
						addStoreItem = true;
					}
				}

				if (!addStoreItem && (!Env.store.IsItemAvailable( storeItem ) || Env.play.IsHiddenInStore(storeItem)))
				{
					continue;
				}

				// Only one entry per owned item id is kept. A later store item for the same id
				// replaces an earlier one only when its priority is strictly higher, so with
				// priorities 2 then 5 the second wins, and with 5 then 2 the first stays. Unowned
				// items pass straight through because inventoryItem is null.
				StoreItemRef inventoryItem = addStoreItem ? _showedStoreItems.Find( si => si.item.id == itemId ) : null;
				if(inventoryItem == null || !addStoreItem || storeItem.Get_priority() > inventoryItem.Get_priority())
				{
					_showedStoreItems.Remove( inventoryItem );
					_showedStoreItems.Add( storeItem );
				}

				// Yields at i = 0, 3, 6 and so on, so long lists are filtered over several frames.
				if(i % 3 == 0)
				{
					yield return YieldWaiters.WaitForEndOfFrame;
				}
			}
			if(_inventoryItems != null)
			{
				_showedStoreItems.AddRange( _inventoryItems );
			}

			// Craft mode always uses SortCraftedItems. Otherwise a comparison from displaySettings
			// wins over the default order comparison.
			if(_bottomBoardCategory == BottomBoard.Category.Craft)
			{
				SortCraftedItems( _showedStoreItems );
			}
			else if( _comparing != null )
			{
				_showedStoreItems.Sort( _comparing );
			}
			else
			{
				_showedStoreItems.Sort( Env.play.CompareItemsByOrder );
			}

			if (AJavaTools.Properties.IsBuildAmazon())
			{
				// On Amazon builds, entries with this lid are dropped. The loop bound is reduced
				// after each removal so indexing stays inside the shrinking list.
				int numStoreItemsTemp = _showedStoreItems.Count;
				
				for(int i=0; i<numStoreItemsTemp; i++)
				{
					if (_showedStoreItems[i].lid.Equals("LID_MYSTERY_BOX_2"))
					{
						_showedStoreItems.RemoveAt(i);
						numStoreItemsTemp--;
					}
				}
			}

			// PrepareScrollView resets the grid and scrollbar and builds the end plates, then
			// UpdateItemsPlates fills the window around position 0.
			PrepareScrollView();
			UpdateItemsPlates();

			// Keeps the previous selection if the item is still listed; otherwise the first tab
			// button is selected.
			if(_sItemRef != null && _showedStoreItems.Contains( _sItemRef ))
			{
				SelectStoreItemAfterUpdate( _sItemRef.id );
			}
			else
			{
				_tabControl.SelectItem( _tabControl.Items.FirstOrDefault(), true );
			}

			bool noItems = _showedStoreItems.Count == 0;

			NothingAvailableLabel.gameObject.SetActive( noItems );

			Refresh();

			yield return null;

			// _postPopulate runs one frame after Refresh, so any selection it queues is handled by
			// Update after the plates exist.
			LangUtils.InvokeEvent(_postPopulate);
		}

		public void SetSelectionAllowed(bool allowed)
		{
			_selectionAllowed = allowed;
		}

		public void SelectAfterUpdate( InternedString itemId)
		{
			_selectOnNextUpdate = itemId;
		}

		public void SelectStoreItemAfterUpdate( InternedString storeItemId)
		{
			_selectStoreItemOnNextUpdate = storeItemId;
		}

		/// <summary>
		/// Matches on the store item's own id, whereas Select(InternedString) matches on the
		/// wrapped item's id. The scrollbar is moved first and the plates rebuilt so the target
		/// plate exists before the tab buttons are searched.
		/// </summary>
		public void SelectStoreItem( InternedString storeItemId )
		{
			StoreItemRef storeItem = _showedStoreItems.Find( si => si.id == storeItemId );
			if ( storeItem == null )
			{
				return;
			}

			// Maps the list index to a 0..1 scroll value. With 20 items, index 9 gives 9/19 ≈
			// 0.47. With at most _pageSize items it stays at 0.
			ScrollBar.value = _showedStoreItems.Count <= _pageSize ? 0 : (float)_showedStoreItems.IndexOf( storeItem ) / (_showedStoreItems.Count - 1);
			UpdateItemsPlates();

			TabButton button = _tabControl.Items.Find( delegate( TabButton b ) {
				return b.GetComponent<BaseItemPlate>().Item.id == storeItemId;
			} );

			if ( button == null )
			{
				return;
			}

			_tabControl.SelectItem( button, true, true );

			_selectedItemIndex = _showedStoreItems.IndexOf( storeItem );
		}

		/// <summary>
		/// Same flow as SelectStoreItem, but it finds the first shown entry whose wrapped item has
		/// this id, so it suits owned items listed once.
		/// </summary>
		public void Select( InternedString itemId )
		{
			StoreItemRef storeItem = _showedStoreItems.Find( si => si.item.id == itemId );
			if ( storeItem == null )
			{
				return;
			}
			
			ScrollBar.value = _showedStoreItems.Count <= _pageSize ? 0 : (float)_showedStoreItems.IndexOf( storeItem ) / (_showedStoreItems.Count - 1);
			UpdateItemsPlates();

			TabButton button = _tabControl.Items.Find( delegate( TabButton b ) {
				return b.GetComponent<BaseItemPlate>().Item.item.id == itemId;
			} );

			if ( button == null )
			{
				return;
			}

			_tabControl.SelectItem( button, true, true );

			_selectedItemIndex = _showedStoreItems.IndexOf( storeItem );
		}

		/// <summary>
		/// Called by the tab control and by OnDLCStateChanged. It ignores null buttons and any call
		/// made while selection is disabled through SetSelectionAllowed.
		/// </summary>
		public void Select( TabButton button )
		{ 		
			if( !_selectionAllowed || button == null )
			{
				return;
			}
			
			_selectedButton = button;

			if(_selectedItem != null)
			{
				_selectedItem.Selected( false );
			}

			_selectedItem = _selectedButton.GetComponent<BaseItemPlate>();
			_sItemRef = _selectedItem.Item;
			_selectedItemIndex = _showedStoreItems.IndexOf( _sItemRef );

			SetProperBackground();
			
			EntityRef item = _sItemRef.item;

			DLC.AssetBundlePack.Status packStatus = DLCDownloadManager.GetItemPackStatus( item );

			// Every content panel gets the item, its DLC pack status and the Refresh and Reopen
			// callbacks before ChooseContent decides which ones to show.
			Array.ForEach( Contents, c=>c.Init( _sItemRef, packStatus, Refresh, Reopen ) );

			ChooseContent();

			// Items implementing IPackRef pass their pack id so the download manager tracks that
			// pack; for other items it gets null.
			DownloadManager.Init( OnDLCStateChanged, item is IPackRef ? new[] { ( ( IPackRef ) item ).pack_id } : null );

			_autoScroll.ScrollTo( _selectedItem.transform );
			_selectedItem.Selected( true );
		}

		/// <summary>
		/// These handlers only set a flag, so several messages in one frame lead to a single
		/// Refresh in the next Update.
		/// </summary>
		public void OnOverrideChanged()
		{
			RefreshOnNextUpdate();
		}
		
		public void OnIAPPurchaised()
		{
			RefreshOnNextUpdate();
		}

		public void OnBodySkinAdded(string itemId)
		{
			// if we will sort items like we do now, we will show only one instance of skin
			// so we need to reopen screen
			bool hasSeveralCopies = _showedStoreItems.Count(i => i.item.id == itemId) > 1;
			if(hasSeveralCopies)
				Reopen();
			else
				RefreshOnNextUpdate();
		}

		public void OnWeaponAdded(string itemId)
		{
			RefreshOnNextUpdate();
		}
		
		public void OnClanMapAdded(string itemId)
		{
			RefreshOnNextUpdate();
		}

		public void OnTrapAdded(string itemId)
		{
			RefreshOnNextUpdate();
		}

		public void OnItemEquipped(string itemId)
		{
			RefreshOnNextUpdate();
		}
		
		public void OnCountableAmountChanged( string id, long amount )
		{
			RefreshOnNextUpdate();
		}

		public void Reopen()
		{
			Reopen(null);
		}

		/// <summary>
		/// Runs Populate as a child coroutine; the optional item is appended to _inventoryItems
		/// before it starts.
		/// </summary>
		public void Reopen(StoreItemRef addToInventory)
		{
			StartCoroutine( ReOpenCoroutine(addToInventory) );
		}

		private IEnumerator ReOpenCoroutine(StoreItemRef addToInventory)
		{
			if(addToInventory != null)
			{
				_inventoryItems.Add(addToInventory);
			}

			// The modal dialog and disabled updates keep Update from refreshing or selecting while
			// the list and plates are being rebuilt.
			DialogWait.ShowModal();
			EnableUpdates = false;
			yield return StartCoroutine( Populate() );
			EnableUpdates = true;
			DialogWait.HideModal();
		}

		/// <summary>
		/// Returns the first active content, although ChooseContent can activate more than one.
		/// </summary>
		public StoreScreenContentAbstract GetCurrentStoreScreenContent()
		{
			for(int i=0; i<Contents.Length; i++)
			{
				if(Contents[i].IsActive())
				{
					return Contents[i];
				}
			}
			
			return null;
		}

		private void InitContents()
		{
			//Contents instances can be created in inspector, or if not ( load from account in old versions ) we can create when we open this screen.

			if(Contents != null && Contents.Length > 0)
			{
				return;
			}

			// Instantiates one content per prefab path under ContentsRoot and starts each one
			// deactivated; ChooseContent activates them later.
			Contents = new StoreScreenContentAbstract[ContentsPrefabs.Length];
			for(int i = 0; i < ContentsPrefabs.Length; ++i)
			{
				string prefabs = ContentsPrefabs[i];
				GameObject instance = Utils.LoadAndInstantiate( prefabs );
				StoreScreenContentAbstract content = instance.GetComponent<StoreScreenContentAbstract>();
				Utils.PlaceUnderAndApplyLayer(content.gameObject, ContentsRoot);

				Contents[i] = content;
				content.Deactivate();
			}
		}

		/// <summary>
		/// Clears the list and grid, resets the background and the empty label, and plays a
		/// slide-in animation only when the quality setting's uiAnimationsLod is above zero.
		/// </summary>
		public void InitVisual()
		{
			InitContents();

			_showedStoreItems.Clear();
			
			PrepareScrollView();

			DownloadManager.Init( OnDLCStateChanged );

			SetBackground( 0 );

			NothingAvailableLabel.gameObject.SetActive( false );

			if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				_bottomAnimation = ScrollView.transform.parent.gameObject.AddMissingComponent<UIAnimationMoveHere>();
				_bottomAnimation.Setup( 0, -300, 0, 0.5f, Interpolators.EasingType.CircularOut ).SetSkipFrame( 2 ).Play();
			}
		}

		/// <summary>
		/// Returns false while the support drone tutorial runs, which makes DefaultCategoryFilter
		/// reject every item.
		/// </summary>
		private static bool DroneTutorialFilter()
		{
			return !TutorialProps.SupportDroneTutorialInProgress;
		}

		/// <summary>
		/// Sort keys in priority order: items not marked coming soon first, then
		/// disable_auto_sorting items, then items craftable now, then items with enough
		/// ingredients, then more ingredients, then higher power, and finally ascending order.
		/// </summary>
		private void SortCraftedItems( List<StoreItemRef> input )
		{
			input.Sort( delegate(StoreItemRef a, StoreItemRef b)
             {
				Services.Play play = Env.play;

				if( !a.coming_soon && b.coming_soon )
				{
					return -1;
				}

				if( !b.coming_soon && a.coming_soon )
				{
					return 1;
				}
				
				if( a.disable_auto_sorting && !b.disable_auto_sorting )
				{
					return -1;
				}
				
				if( b.disable_auto_sorting && !a.disable_auto_sorting )
				{
					return 1;
				}

				if( Env.store.CanBeCraftedNow( a ) && !Env.store.CanBeCraftedNow( b ) )
				{
					return -1;
				}

				if( !Env.store.CanBeCraftedNow( a ) && Env.store.CanBeCraftedNow( b ) )
				{
					return 1;
				}

				if( Env.store.IsEnoughIngredients( a.craftRecipe ) && !Env.store.IsEnoughIngredients( b.craftRecipe ) )
				{
					return -1;
				}
				
				if( !Env.store.IsEnoughIngredients( a.craftRecipe ) && Env.store.IsEnoughIngredients( b.craftRecipe ) )
				{
					return 1;
				}

				if( Env.store.GetAmountOfIngredients( a.craftRecipe ) > Env.store.GetAmountOfIngredients( b.craftRecipe) )
				{
					return -1;
				}
				
				if( Env.store.GetAmountOfIngredients( a.craftRecipe ) < Env.store.GetAmountOfIngredients( b.craftRecipe) )
				{
					return 1;
				}

				if( play.GetPower( ( string ) a.id, a as IPowerRef ) > play.GetPower( ( string ) b.id, a as IPowerRef ) )
				{
					return -1;
				}
				
				if( play.GetPower( ( string ) a.id, a as IPowerRef ) < play.GetPower( ( string ) b.id, a as IPowerRef ) )
				{
					return 1;
				}

				if( a.order > b.order )
				{
					return 1;
				}

				if( a.order < b.order )
				{
					return -1;
				}
				
				return 0;
			} );
		}

		/// <summary>
		/// Hides an arrow once the scrollbar is within one item step of that end. With 11 items the
		/// step is 0.1, so the left arrow shows above 0.1 and the right arrow below 0.9. With 0 or
		/// 1 items the step is 0.
		/// </summary>
		public void OnScrolled()
		{
			float border = _showedStoreItems.Count <= 1 ? 0 : 1f / (_showedStoreItems.Count - 1);
			LeftArrow.SetActive(ScrollBar.value > border);
			RightArrow.SetActive(ScrollBar.value < 1 - border);
		}
		
		private void OnDLCStateChanged()
		{
			Select(_selectedButton);
		}

		/// <summary>
		/// True only for a drone weapon whose weapon_type equals the slot's weapon_type.
		/// </summary>
		private static bool IsStoreItemSuitsThisSlot(StoreItemRef item, SupportDroneRef currentDrone, SupportDroneWeaponSlotRef slot)
		{
			if(!(item.item is SupportDroneWeaponRef))
			{
				return false;
			}

			SupportDroneWeaponRef weaponRef = item.item as SupportDroneWeaponRef;

			if(weaponRef.weapon_type != slot.weapon_type)
			{ 
				return false;
			}

			return true;
		}

		private static int CompareWeaponsByWower(StoreItemRef item1, StoreItemRef item2)
		{
			return Env.play.GetShownPower(item1.item, item1.inventoryIndex).CompareTo( Env.play.GetShownPower(item2.item, item2.inventoryIndex) );
		}

		/// <summary>
		/// Keeps items of the configured category, leaving out craft parts and items visible only
		/// in craft.
		/// </summary>
		private static bool DefaultCategoryFilter( StoreItemRef s )
		{
			return s.Get_category_id() == displaySettings.categoryId && ! (s.item is CraftPartRef) 
				&& s.visibilityType != StoreItemVisibilityType.ONLY_IN_CRAFT && DroneTutorialFilter();
		}

		/// <summary>
		/// Rebuilds _inventoryItems from the given list, keeping only support drone weapons still
		/// present in the inventory. While the drone tutorial runs, only weapons whose item ids are
		/// listed under "rewards_for_support_drone_mission" are kept. A null list leaves it empty.
		/// </summary>
		private void UpdateInventoryItems( List<StoreItemRef> inventoryItems )
		{
			List<string> rewardedDrones = null;
			if(TutorialProps.SupportDroneTutorialInProgress)
			{
				List<string> rewardedDronesIds = RefUtils.GetListOfString( Env.play.reference, "rewards_for_support_drone_mission");
				rewardedDrones = rewardedDronesIds.ConvertAll<string>(s => (string)Env.play.reference.Get<StoreItemRef>(s).item.id);
			}

			_inventoryItems = new List<StoreItemRef>();

			if(inventoryItems != null)
			{
				foreach(var item in inventoryItems)
				{
					bool add = false;
					
					if(item.item is SupportDroneWeaponRef)
					{
						add = Env.play.rules.gameState.Inventory.HasSupportDroneWeapon(item.inventoryIndex);
						
						if(rewardedDrones != null && !rewardedDrones.Contains((string)item.item.id))
						{
							add = false;
						}
					}
					
					if(add == true)
					{
						_inventoryItems.Add(item);
					}
				}
			}
		}

		/// <summary>
		/// Checks run in order, so a coming-soon item gets the coming-soon plate whatever its type.
		/// The mystery box and pack checks test the store item itself, the others test the wrapped
		/// item, and anything unmatched gets a weapon plate.
		/// </summary>
		private BaseItemPlate CreateItemPlate(StoreItemRef storeItem)
		{
			var itemRef = storeItem.item;

			if (storeItem.Get_coming_soon())
			{
				return ComingSoonItemPlate.Create();
			}
			else if(storeItem is MysteryBoxRef || storeItem is ItemPackRef)
			{
				return MysteryBoxItemPlate.Create();
			}
			else if (itemRef is PlayerWeaponRef && Env.store.CanBeCrafted( storeItem ))
			{
				return CraftableItemPlate.Create();
			}
			else if (itemRef is PlayerBodySkinRef)
			{
				return SkinItemPlate.Create();
			}
			else if (itemRef is ClanWarFieldRef)
			{
				return ClanMapItemPlate.Create();
			}
			else if (itemRef is TrapRef)
			{
				return TrapItemPlate.Create();
			}
			else if (itemRef is RobotRef)
			{
				return RobotItemPlate.Create();
			}

			 return WeaponItemPlate.Create();
		}

		private void RefreshOnNextUpdate()
		{
			_refreshOnNextUpdate = true;
		}

		/// <summary>
		/// Refreshes the contents and every existing plate. A mystery box plate is removed from the
		/// list when none of its items can be added anymore, and the screen is then reopened to
		/// rebuild the indices.
		/// </summary>
		private void Refresh()
		{
			Array.ForEach( Contents, c=>c.Refresh() );

			if(_selectedItem != null)
			{
				_selectedItem.Refresh();
			}

			bool toRelist = false;
			Dictionary<int, StoreItemRef> unavailableItems = new Dictionary<int, StoreItemRef>();

			for(int i = 0; i < Grid.childCount; ++i)
			{
				BaseItemPlate plate = Grid.GetChild(i).GetComponent<BaseItemPlate>();
				plate.Refresh();

				if(plate.Item is MysteryBoxRef)
				{
					List<MysteryBoxRef.MysteryBoxItem> items = (plate.Item as MysteryBoxRef).items;
					IEnumerable<MysteryBoxRef.MysteryBoxItem> availableItems = items.Where(item => Env.store.CanBeAdded((string)Env.play.reference.Get<StoreItemRef>(item.storeItemId).item.id));
					if(availableItems.Count() == 0)
					{
						// Keyed by list index because RemovePlate looks plates up by index.
						unavailableItems.Add(_showedStoreItems.IndexOf(plate.Item), plate.Item);
						toRelist = true;
					}
				}
			}

			if(toRelist)
			{
				foreach(var pair in unavailableItems)
				{
					_showedStoreItems.Remove(pair.Value);
					RemovePlate(pair.Key);
				}
				Reopen();
			}
		}

		private void ClearCreatedPlates()
		{
			foreach(var kvp in _createdPlates)
			{
				BaseItemPlate plate = kvp.Value.GetComponent<BaseItemPlate>();
				if(plate != null)
				{
					plate.Clear();
				}
			}
		}

		private static void ClearReferenceCache()
		{
			currentlyAvailableMysteryBoxes = null;
			possiblePVPDrop               = null;
		}

		private PlayerWeaponDescriptor GetDescriptor()
		{
			return Env.player.GetWeapon( _sItemRef.item.id );
		}

		/// <summary>
		/// Background 0 is used for a selected item that is not a drone weapon and is either not
		/// craftable or a body skin; otherwise background 1. Glows switch to the evolved colour
		/// only for an evolved player weapon.
		/// </summary>
		private void SetProperBackground()
		{
			bool isSupportDrone = IsSupportDroneWeapon(_sItemRef);
			SetBackground( _sItemRef != null && !isSupportDrone && ( !Env.store.CanBeCrafted( _sItemRef ) || IsPlayerBodySkin(_sItemRef) ) ? 0 : 1 );

			bool evolved = _sItemRef != null && _sItemRef.item is PlayerWeaponRef && Env.play.rules.IsWeaponEvolved( ( string ) _sItemRef.item.id );

			foreach (UIWidget glow in Glows)
			{
				glow.color = !evolved ? CommonGlowColor : EvolvedGlowColor;
			}
		}

		private static bool IsPlayerBodySkin(StoreItemRef storeItemRef)
		{
			if(storeItemRef!=null && storeItemRef.item is PlayerBodySkinRef)
				return true;

			return false;
		}	

		private static bool IsSupportDroneWeapon(StoreItemRef storeItemRef)
		{
			if(storeItemRef!=null && storeItemRef.item is SupportDroneWeaponRef)
				return true;
			
			return false;
		}

		/// <summary>
		/// Activates only the background at index and hides the rest; on one device model the
		/// background named "StoreBackground2" also has its z position set to 1.
		/// </summary>
		private void SetBackground(int index)
		{
			for (int i = 0; i < Backgrounds.Length; i++)
			{
				Backgrounds[i].SetActive(i == index);
				if (SystemInfo.deviceModel.Equals("Amazon KFTT") && Backgrounds[i].name.Equals("StoreBackground2"))
				{					
					Backgrounds[i].transform.position = new Vector3(Backgrounds[i].transform.position.x, Backgrounds[i].transform.position.y, 1);
				}
			}
		}

		/// <summary>
		/// Does nothing if a plate already exists for index. A new plate is placed at index times
		/// CellWidth along x, so index 3 with a cell width of 200 sits at x = 600, and it is
		/// registered with the tab control.
		/// </summary>
		private void CreatePlateByIndex( int index, int level )
		{
			if ( _createdPlates.ContainsKey( index ) )
			{
				return;
			}

			StoreItemRef storeItemRef = _showedStoreItems[ index ];
			BaseItemPlate plate = CreateItemPlate( storeItemRef );

			GameObject itemPlate = plate.gameObject;
			Utils.PlaceUnderAndApplyLayer( itemPlate, Grid );
			plate.Init( storeItemRef, level );
			plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			
			plate.transform.localPosition = Vector3.right * index * plate.CellWidth;

			TabButton button = itemPlate.GetComponent<TabButton>();
			
			_tabControl.AddButton( button );
			
			_createdPlates.Add( index, itemPlate );
		}

		/// <summary>
		/// Virtualises the grid by keeping plates only within _pageSize of the scroll centre. With
		/// 20 items and a scroll value of 0.5, centre = (int)(0.5 * 19) = 9, so plates 2 to 15 are
		/// created and other plates are removed. The first plate, the last plate and the selected
		/// plate are always kept.
		/// </summary>
		private void UpdateItemsPlates()
		{
			int level = Env.play.rules.GetPlayerLevel();

			int centerIndex = ( int )( ScrollBar.value * ( _showedStoreItems.Count - 1 ) );

			int screenLeftBorder = Mathf.Max( centerIndex - _pageSize, 0 );
			int screenRightBorder = Mathf.Min( centerIndex + _pageSize, _showedStoreItems.Count );

			for ( int i = screenLeftBorder; i < screenRightBorder; ++i )
			{
				CreatePlateByIndex( i, level );
			}

			List<int> plates = _createdPlates.Keys.ToList();
			for ( int i = 0; i < plates.Count; ++i )
			{
				int index = plates[ i ];

				if ( index == 0 || index == _showedStoreItems.Count - 1 || index == _selectedItemIndex)
				{
					continue;
				}

				if ( index < screenLeftBorder || index >= screenRightBorder )
				{
					RemovePlate( index );
				}
			}

			// Stored borders are inclusive, so _rightBorder is one less than the exclusive loop
			// bound.
			_leftBorder = screenLeftBorder;
			_rightBorder = screenRightBorder - 1;
		}

		/// <summary>
		/// Unregisters the plate from both the index map and the tab control before removing the
		/// object, so neither keeps a destroyed button.
		/// </summary>
		private void RemovePlate( int index )
		{
			GameObject removed = null;

			if( _createdPlates.TryGetValue( index, out removed ) )
			{
				_createdPlates.Remove( index );

				_tabControl.Items.Remove( removed.GetComponent<TabButton>() );
				removed.GetComponent<UIElement>().Remove();
			}
		}

		/// <summary>
		/// Recomputes the window as UpdateItemsPlates does and rebuilds the plates when the new
		/// right border is beyond the stored inclusive border or the new left border is before the
		/// stored one.
		/// </summary>
		private void UpdateBottomPanel()
		{
			int centerIndex = ( int )( ScrollBar.value  * ( _showedStoreItems.Count - 1 ) );
			int screenLeftBorder = Mathf.Max( centerIndex - _pageSize, 0 );
			int screenRightBorder = Mathf.Min( centerIndex + _pageSize, _showedStoreItems.Count );

			if ( screenRightBorder > _rightBorder || screenLeftBorder < _leftBorder ) 
			{
				UpdateItemsPlates();
			}
		}		

		/// <summary>
		/// Creating the first and last plates up front gives the scroll view its full extent even
		/// though the middle plates are created lazily.
		/// </summary>
		private void PrepareScrollView()
		{
			Grid.DestroyChildren();
			_tabControl.RemoveAllButtons();
			ScrollBar.value = 0f;
			_selectedItemIndex = 0;
			_createdPlates = new Dictionary<int, GameObject>();
			_pageSize = RefUtils.GetIntOrDefault( Env.play.reference, "store_screen_page_size", 7 );
			int level = Env.play.rules.GetPlayerLevel();
            if (_showedStoreItems.Count > 0)
            {
                CreatePlateByIndex(0, level);
                CreatePlateByIndex(_showedStoreItems.Count-1, level);
            }
			ScrollView.ResetPosition();
		}
		
		/// <summary>
		/// Keeps mystery boxes whose category is in the store, that are available, and that are not
		/// hidden.
		/// </summary>
		public static List<MysteryBoxRef> CacheMysteryBoxes()
		{
			List<MysteryBoxRef> result = new List<MysteryBoxRef>();
			
			foreach(MysteryBoxRef item in Env.play.reference.GetAll<MysteryBoxRef>())
			{
				if(!item.category.in_store) continue;
				if(!Env.store.IsItemAvailable(item)) continue;
				if(Env.play.IsHiddenInStore(item)) continue;
				result.Add(item);
			}

			return result;
		}

		/// <summary>
		/// Sends false first, then true for each listed category that equals the current one, so
		/// the last message decides visibility.
		/// </summary>
		private void Show4thCurrencyPlate()
		{
			GameMessenger.Get<MessageFourthCurrencyVisibility>().Send( false );

			for(int i = 0; i < CategoriesFor4thCurrency.Length; ++i)
			{
				if(displaySettings.categoryId == CategoriesFor4thCurrency[i])
				{
					GameMessenger.Get<MessageFourthCurrencyVisibility>().Send( true );
				}
			}
		}

		/// <summary>
		/// Each content decides for itself through IsForStoreItem, so more than one content may be
		/// active at a time.
		/// </summary>
		private void ChooseContent()
		{
			for(int i = 0; i < Contents.Length; ++i)
			{
				StoreScreenContentAbstract content = Contents[i];
				if(content.IsForStoreItem( _sItemRef ))
				{
					content.Activate();
				}
				else
				{
					content.Deactivate();
				}
			}
		}
	}
}
