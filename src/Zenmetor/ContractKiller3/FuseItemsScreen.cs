using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{	
	public class FuseItemsScreen : BaseScreen
	{
		public UIScrollView ScrollView;
		public UIGrid ItemsContainer;
		public LabelLocalization TotalXpLabel;
		public GameObject NothingAvailable;
		public GameObject CampaignBlock;
		public GameObject PVPBlock;
		public GameObject MBoxBlock;
		public GameObject BottomBlock;
		public UIGrid ButtonGrid;

		public GameObject PagesBlock;
		public GameObject NextPageButton;
		public GameObject PrevPageButton;
		public LabelLocalization PageMaxCountLabel;
		public LabelLocalization PageNumberLabel;

		public UIAnimationAutoPlay FusePowerExceedHint;

		private EntityRef _itemForFuse;
		private int _itemInventoryIndex;
		private int _pageSize = 1;
		private int _totalPagesCount = 1;
		private int _pageNumber;

		private List<FuseItemData> _selectedFuseItems = new List<FuseItemData>();
		private List<KeyValuePair<EntityRef, int>> _availableFuseItems = new List<KeyValuePair<EntityRef, int>>(); 
		private List<FuseItemPlate> _plates = new List<FuseItemPlate>();

		#region Overriden stuff
	    public override string TopPanelTitle
        {
 	    	get
            {	                
		        return "LID_FUSE_ITEMS_SCREEN_TITLE";
	        }
        }

		public override BottomBoard.Category BottomBoardCategory {
			get {
				return BottomBoard.Category.None;
			}
		}

		protected override void OnActivate()
        {
        }

        protected override void OnDeactivate()
        {
        }
		#endregion
		
		public List<FuseItemPlate> Plates {
			get { return _plates; }
		}

		#region Events handling
		public void Init(EntityRef itemForFuse, int inventoryIndex, List<FuseItemData> fuseItems)
		{
			_itemForFuse = itemForFuse;
			_itemInventoryIndex = inventoryIndex;
			_selectedFuseItems = fuseItems;

			_pageSize = RefUtils.GetIntOrDefault(Env.play.reference, "fuse_items_screen_pase_size", 30);
			_pageNumber = 0;

			foreach(CraftPartRef part in Env.play.rules.reference.GetAll<CraftPartRef>())
			{
				TryAddFuseItem(part, -1);
			}

			foreach(SupportDroneWeaponData64 weapon in Env.play.rules.gameState.Inventory.GetSupportDroneWeapons())
			{
				SupportDroneWeaponRef weaponRef = Env.play.reference.Get<SupportDroneWeaponRef>(weapon.Id);
				TryAddFuseItem(weaponRef, weapon.Inventory_index);
			}

			_totalPagesCount = _availableFuseItems.Count / _pageSize + (_availableFuseItems.Count % _pageSize == 0 ? 0 : 1);
			PagesBlock.SetActive(_availableFuseItems.Count > _pageSize);
			PageMaxCountLabel.nonLocalizedText = _totalPagesCount.ToString();

			CreatePlatesForPage();
			bool noItems = _availableFuseItems.Count == 0;
			if(noItems)
				UpdateRedirects();

			NothingAvailable.SetActive(noItems);
			
			BottomBlock.SetActive(!noItems);
#if UNITY_ANDROID
            if (SystemInfo.deviceModel.Equals("Amazon KFTT") && GameObject.Find("StoreBackground2"))
            {
                GameObject obj = GameObject.Find("StoreBackground2");
                Debug.Log("DDD: StoreBackground craft " + obj.transform.position.z);
                obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, 0f);
            }
#endif
		}

		private void UpdateRedirects()
		{
			List<RedirectType> redirects = new List<RedirectType>();

			if(_itemForFuse is SupportDroneRef)
			{
				redirects = (_itemForFuse as SupportDroneRef).fuse_redirects;
			}

			if(_itemForFuse is SupportDroneWeaponRef)
			{
				redirects = (_itemForFuse as SupportDroneWeaponRef).fuse_redirects;
			}

			CampaignBlock.SetActive(redirects.Contains(RedirectType.PVE));
			PVPBlock.SetActive(redirects.Contains(RedirectType.PVP));
			MBoxBlock.SetActive(redirects.Contains(RedirectType.DEALS) 
			                     && Env.play.GetMysteryBoxForFusableItem(_itemForFuse) != null);
			ButtonGrid.Reposition();
		}

		public void OnFuse()
		{
			if(_itemForFuse is SupportDroneRef)
			{
				ScreensManager.Instance.SwitchTo<SupportDroneScreen>(delegate(SupportDroneScreen s)
                {
                    s.Init(_selectedFuseItems);
                });
			}
			else
			{
				ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>(delegate(SupportDroneWeaponScreen s)
                {
                    s.Init(_itemForFuse as SupportDroneWeaponRef, _itemInventoryIndex, _selectedFuseItems);
                });
			}
			
			ScreensManager.Instance.PopGoBackAction();
			ScreensManager.Instance.PopGoBackAction();
		}

		public void OnGoToPVP()
		{			
			ScreensManager.Instance.SwitchTo<PVPLandingScreen>(null);
		}
		
		public void OnGoToCampaign()
		{
			List<ChapterRef> chapters = Env.play.reference.GetAll<ChapterRef>();
			ChapterRef bestChapter = null;

			for(int i = 0; i < chapters.Count; i++)
			{
				ChapterRef currentChapter = chapters[i];
				if (currentChapter.elite || currentChapter.Get_hidden() || Env.play.IsChapterLocked(currentChapter))
					continue;

				if(bestChapter == null)
				{
					bestChapter = currentChapter;
				}
				else
				{
					if(bestChapter.order < currentChapter.order)
					{
						bestChapter = currentChapter;
					}
				}
			}

			ActionSequence seq = new ActionSequence(
			    new ActionCall(ScreensManager.Instance.SwitchTo<PVECampaignScreen>),
				new ActionTrigger( () =>
                {
                    var currentScreen = ScreensManager.Instance.GetCurrentScreen();

                    if (!(currentScreen is PVECampaignScreen))
                        return false;

                    return (currentScreen as PVECampaignScreen).IsChapterSelectionAvailable;
                }),
			    new ActionCall(() =>
			    {
			        (ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen).SelectChapter(bestChapter);
			    }));
			seq.Start();
		}

		public void OnGoToMBox()
		{
			MysteryBoxRef mbox = Env.play.GetMysteryBoxForFusableItem(_itemForFuse) ;

			if(mbox != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(StoreScreen s) {
                    StoreScreen.SetupAsDefault(mbox.Get_category_id());
                }, delegate(StoreScreen s) {
                    s.SelectAfterUpdate(mbox.item.id);
                });
			}
		}
		
		#region Pages processing
		public void OnNextPage()
		{
			if(_pageNumber < _totalPagesCount - 1)
			{
				_pageNumber++;
				CreatePlatesForPage();
			}
		}
		
		public void OnPrevPage()
		{
			if(_pageNumber > 0)
			{
				_pageNumber--;
				CreatePlatesForPage();
			}
		}
		#endregion
		#endregion

		#region Private methods
		private IEnumerator DelayedScrollFix()
		{
			yield return YieldWaiters.WaitForEndOfFrame;
			ScrollView.ResetPosition();
			ScrollView.UpdateScrollbars();
		}

		private void TryAddFuseItem(EntityRef entity, int inventoryIndex)
		{
			if (TutorialProps.SupportDroneTutorialInProgress && !ItemCanBeFusedInTutorial(entity))
				return;

			if(Env.play.rules.GetItemFuseCountMax(_itemInventoryIndex, entity, inventoryIndex) > 0 
		   	   && Env.play.rules.GetItemFuseXp(_itemForFuse, entity, inventoryIndex) > 0)
			{
				_availableFuseItems.Add(new KeyValuePair<EntityRef, int>(entity, inventoryIndex));
			}
		}

		private void CreatePlatesForPage()
		{
			NextPageButton.SetActive(_pageNumber < _totalPagesCount - 1);
			PrevPageButton.SetActive(_pageNumber > 0);
			PageNumberLabel.nonLocalizedText = (_pageNumber + 1).ToString();
			
			ItemsContainer.transform.DestroyChildren();
			_plates.Clear();
			
			int fromIndex = _pageNumber*_pageSize;
			int toIndex = Mathf.Min(_pageNumber*_pageSize + _pageSize, _availableFuseItems.Count);
			
			for(int i = fromIndex; i < toIndex; i++)
			{
				CreatePlate(_availableFuseItems[i].Key, _availableFuseItems[i].Value);
			}
			
			foreach(FuseItemData item in _selectedFuseItems)
			{
				FuseItemPlate p = _plates.Find(p2 => p2.FuseItem.id == item.id && p2.FuseItem.inventoryIndex == item.inventoryIndex);
				
				if(p != null)
				{
					p.SetCount(p.FuseItem.count + item.count);
				}
			}

			ItemsContainer.Reposition();
			ScrollView.ResetPosition();
            ScrollView.UpdateScrollbars();			
			
			StartCoroutine(DelayedScrollFix());
			
			RefreshPlates();
		}
		
		private void CreatePlate(EntityRef entityRef, int inventoryIndex)
		{
			GameObject obj = Utils.LoadAndInstantiate("GUI/Common/Prefabs/FuseItemPlate");
			Utils.PlaceUnderAndApplyLayer(obj, ItemsContainer.transform);
            FuseItemPlate p = obj.GetComponent<FuseItemPlate>();
            p.Init(_itemForFuse, _itemInventoryIndex, entityRef, inventoryIndex, OnChangePlate);
            _plates.Add(p);
		}

		
		private void OnChangePlate(FuseItemPlate plate)
		{
			FuseItemData item = _selectedFuseItems.Find(i => i.id == plate.FuseItem.id && i.inventoryIndex == plate.FuseItem.inventoryIndex);
			
			if(item == null && plate.FuseItem.count > 0)
			{
				item = new FuseItemData();
				item.id = plate.FuseItem.id;
				item.inventoryIndex = plate.FuseItem.inventoryIndex;
				item.count = plate.FuseItem.count;
				
				_selectedFuseItems.Add(item);
			}
			else if (item != null)
			{
				if(plate.FuseItem.count == 0)
					_selectedFuseItems.Remove(item);
				else
					item.count = plate.FuseItem.count;
			}

			RefreshPlates(plate);
		}

		private void RefreshPlates(FuseItemPlate lastPlateChanged = null)
		{
			int max = Env.play.rules.GetMaxCountOfItemTypesForFuse(_itemForFuse);
			bool canAddMore = _selectedFuseItems.Count() < max;
			
			_plates.ForEach(p =>
			    {
				    List<FuseItemData> list = _selectedFuseItems.ToList();
				    bool overpower = Env.play.rules.WillNextItemOverpowerFuseItem(_itemForFuse, _itemInventoryIndex, list, p.FuseItem);
					bool aaf = true;
					if (!overpower) 
					{
						FuseItemData i = list.Find(fid => fid.id == p.FuseItem.id && fid.inventoryIndex == p.FuseItem.inventoryIndex);
						if (i == null) 
						{
							i = new FuseItemData();
							i.id = p.FuseItem.id;
							i.inventoryIndex = p.FuseItem.inventoryIndex;
							i.count = p.FuseItem.count + 1;
							
							list.Add(i);
						} else {
							i.count++;
						}
						aaf= Env.play.rules.CanFuseItemsByRestriction(_itemForFuse, _itemInventoryIndex, list);
						i.count--;
					}

					if (p == lastPlateChanged && (overpower || !aaf)) 
					{
						if (FusePowerExceedHint != null)
							FusePowerExceedHint.Play();
					}
				    p.Refresh(canAddMore || p.FuseItem.count > 0, overpower || !aaf);
			    });
			
			long totalXp = 0L;
			
			_selectedFuseItems.ForEach(delegate(FuseItemData item)
			{
				long xpForItem = Env.play.rules.GetItemFuseXp(_itemForFuse, Env.play.reference.Get<EntityRef>(item.id), item.inventoryIndex);
				totalXp += xpForItem * item.count;
			});
			
			UIAnimationPresets.SetCountAndAnimate(TotalXpLabel, totalXp, f => UIUtil.ToShortString((long)f));
		}
		#endregion

		#region Tutorial-related stuff
		private static bool ItemCanBeFusedInTutorial(EntityRef entity)
		{
			string id = RefUtils.GetString(Env.play.reference, "fuse_item_to_use_in_tutorial");
			return entity.id.Equals(id);
		}
		#endregion
	}
}
