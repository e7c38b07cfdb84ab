/*
 * Turns an incoming deep-link URL into a navigation action in the game's menus. Once
 * StartProcessing has been called, Update polls Env.deepLinkURL each frame. A non-empty URL is
 * parsed into its "screen" and "select" query values, which are stored on the instance, and the
 * URL is then cleared from Env so it is handled once. Parsing happens only when
 * CanReactToDeepLinking allows it; otherwise the URL is dropped. The stored link is acted on only
 * when HaveLink is checked and ProcessLink is called, which reports it to analytics and runs the
 * ScreenActions handler for the screen value, passing the select value.
 */
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;
using UnityEngine;

namespace Services
{
	public class DeepLinking : Service
	{
		public class Logger : LoggerSingleton<DeepLinking.Logger>
		{
			public Logger()
			{
				LoggerSingleton<DeepLinking.Logger>.SetLoggerName("DeepLinking");
			}
		}

		private const string SCREEN_KEY = "screen";

		private const string SELECT_KEY = "select";

		private const string CATEGORY_DEALS = "deals";

		/// <summary>
		/// Maps the "screen" query value to its handler. Keys use the default case-sensitive
		/// comparison, so "Weapon" would not match "weapon". Every handler receives the "select"
		/// value, though several ignore it.
		/// </summary>
		private static readonly System.Collections.Generic.Dictionary<string, System.Action<string>> ScreenActions = new System.Collections.Generic.Dictionary<string, System.Action<string>>
		{
			{
				"weapon",
				new System.Action<string>(DeepLinking.OnWeaponLink)
			},
			{
				"campaign",
				new System.Action<string>(DeepLinking.OnCampaignLink)
			},
			{
				"mbox",
				new System.Action<string>(DeepLinking.OnMBoxLink)
			},
			{
				"pack",
				new System.Action<string>(DeepLinking.OnPackLink)
			},
			{
				"pvp",
				new System.Action<string>(DeepLinking.OnPVPLink)
			},
			{
				"category",
				new System.Action<string>(DeepLinking.OnStoreCategory)
			},
			{
				"categorycraft",
				new System.Action<string>(DeepLinking.OnStoreCraftCategory)
			},
			{
				"offerwall",
				new System.Action<string>(DeepLinking.OnOpenOfferWall)
			},
			{
				"bank",
				new System.Action<string>(DeepLinking.OnOpenBank)
			},
			{
				"rvideo",
				new System.Action<string>(DeepLinking.OnOpenBankAndShowRewardedVideo)
			},
			{
				"subscription",
				new System.Action<string>(DeepLinking.OnOpenBankWithSubscription)
			}
		};

		/// <summary>
		/// Stays false until StartProcessing is called. While it is false, Update does not poll, so
		/// a URL set earlier waits in Env.deepLinkURL.
		/// </summary>
		private bool _enabled;

		/// <summary>
		/// Together with _select, this holds the pending link. A non-null _screen is what HaveLink
		/// reports, and ProcessLink sets both fields back to null.
		/// </summary>
		private string _screen;

		private string _select;

		public void StartProcessing()
		{
			_enabled = true;
		}

		public bool HaveLink
		{
			get
			{
				return this._screen != null;
			}
		}

		public void ProcessLink()
		{
			// Dispatches first and then clears both fields, so the same link is not run a second
			// time.
			DeepLinking.ProcessLink(this._screen, this._select);
			this._screen = (this._select = null);
		}

		public override void StartUp()
		{
			base.StartUp();
			this.Init();
		}

		public override void Update()
		{
			if (this._enabled)
			{
				this.CheckForURL();
			}
		}

		private void Init()
		{
		}

		private void CheckForURL()
		{
			string s = Env.deepLinkURL;
			// The URL is cleared from Env and from the library's DeepLinking store whether or not
			// ProcessUrl accepted it. A link that arrives while the game cannot react is therefore
			// discarded rather than retried.
			if (s != null && !string.IsNullOrEmpty(s))
			{
				UnityEngine.Debug.Log("DDD: CheckForURL " + s);
				this.ProcessUrl(s);
				Zenmetor.DeepLinking.Clear();
				Env.deepLinkURL = string.Empty;
			}
		}

		public void ProcessUrl(string url)
		{
			if (DeepLinking.CanReactToDeepLinking())
			{
				this.ParseUrl(url);
			}
		}

		private void ParseUrl(string url)
		{
			// The out parameters write straight into the fields, and the return value is ignored.
			// If "screen" is present but "select" is missing, _screen is set and _select becomes
			// null, so HaveLink is still true. If "screen" is missing, _screen becomes null, which
			// replaces any earlier pending link.
			if (DeepLinking.GetLinkFromUrl(url, out this._screen, out this._select))
			{
			}
		}

		private static bool CanReactToDeepLinking()
		{
			// The blocking checks apply only once play state and reference data exist; before
			// that, links are always accepted and stored. After that, a link is ignored during any
			// tutorial, running gameplay, a screen manager that blocks switching, a drone
			// tutorial, or an elite or MDU tutorial that cannot show dialogs.
			if (Env.play != null && Env.play.reference != null)
			{
				if (Env.tutorial != null)
				{
					return false;
				}
				if (GameplayController.isGameplayActive)
				{
					return false;
				}
				if (ScreensManager.Instance != null && !ScreensManager.Instance.IsSwitchEnabled)
				{
					return false;
				}
				if (TutorialProps.DroneTutorialInProgress || TutorialProps.SupportDroneTutorialInProgress)
				{
					return false;
				}
				if (TutorialProps.EliteModeTutorialInProgress && !Env.eliteModeTutorial.CanShowDialogs)
				{
					return false;
				}
				if (TutorialProps.MDUTutorialInProgress && !Env.mduTutorial.CanShowDialogs)
				{
					return false;
				}
			}
			return true;
		}

		private static void ProcessLink(string screen, string select)
		{
			// Analytics records every link, including an unknown screen value that then does
			// nothing else. screen must be non-null, because Dictionary.TryGetValue throws
			// ArgumentNullException on a null key; HaveLink is the check that guards this.
			Env.gameAnalytics.deepLinking.Process(screen, select);
			System.Action<string> action;
			if (DeepLinking.ScreenActions.TryGetValue(screen, out action))
			{
				action(select);
			}
		}

		private static bool IsInMenu()
		{
			return ScreensManager.Exists();
		}

		private static void OnWeaponLink(string weaponStoreId)
		{
			DeepLinking.OpenWeaponStoreWithStoreItemId(weaponStoreId);
		}

		/// <summary>
		/// Gives up silently unless the store item exists, wraps a PlayerWeaponRef, has a category
		/// marked in_store and is not hidden. Note that the selection uses the weapon's id, not the
		/// store item id that came in the link.
		/// </summary>
		private static void OpenWeaponStoreWithStoreItemId(string storeItemId)
		{
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(storeItemId);
			if (storeItemRef == null)
			{
				return;
			}
			PlayerWeaponRef playerWeaponRef = storeItemRef.item as PlayerWeaponRef;
			if (playerWeaponRef == null)
			{
				return;
			}
			CategoryRef itemCategory = Env.play.GetItemCategory(storeItemRef);
			if (itemCategory == null)
			{
				return;
			}
			if (!itemCategory.in_store)
			{
				return;
			}
			if (Env.play.IsHiddenInStore(storeItemRef))
			{
				return;
			}
			// The first callback sets up the store on the item's category; the second selects the
			// item after the store has updated.
			ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(StoreScreen s)
			{
				StoreScreen.SetupAsDefault(itemCategory.id);
			}, delegate(StoreScreen s)
			{
				s.SelectAfterUpdate(playerWeaponRef.id);
			});
		}

		private static void OnCampaignLink(string chapterId)
		{
			ChapterRef chapterRef = Env.play.reference.Get<ChapterRef>(chapterId);
			if (chapterRef == null)
			{
				return;
			}
			// The chapter is selected through the callback passed to Init, with true as its second
			// argument.
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(delegate(PVECampaignScreen s)
			{
				s.Init(delegate(PVECampaignScreen c)
				{
					c.SelectChapter(chapterRef, true);
				});
			});
		}

		private static void OnPVPLink(string pvp)
		{
			// Ignores the select value, and skips the switch when the PVP landing screen is
			// already current.
			if (!(ScreensManager.Instance.GetCurrentScreen() is PVPLandingScreen))
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
			}
		}

		private static void OnStoreCategory(string categoryId)
		{
			DeepLinking.SelectCategory(categoryId, false);
		}

		private static void OnStoreCraftCategory(string categoryId)
		{
			DeepLinking.SelectCategory(categoryId, true);
		}

		/// <summary>
		/// Shared by "category" and "categorycraft". The captured craft flag chooses SetupAsCraft
		/// or SetupAsDefault for the same category id. Unknown categories and categories not marked
		/// in_store are ignored.
		/// </summary>
		private static void SelectCategory(string categoryId, bool craft)
		{
			CategoryRef categoryRef = Env.play.reference.Get<CategoryRef>(categoryId);
			if (categoryRef == null)
			{
				return;
			}
			if (!categoryRef.in_store)
			{
				return;
			}
			ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(StoreScreen s)
			{
				if (craft)
				{
					StoreScreen.SetupAsCraft(categoryRef.id);
				}
				else
				{
					StoreScreen.SetupAsDefault(categoryRef.id);
				}
			});
		}

		/// <summary>
		/// Mystery boxes and packs both fall back to the deals category when the store item cannot
		/// be shown.
		/// </summary>
		private static void OnMBoxLink(string mboxStoreId)
		{
			if (!DeepLinking.LinkStoreItem(mboxStoreId))
			{
				DeepLinking.OpenDealsCategoryScreen();
			}
		}

		private static void OnPackLink(string packStoreId)
		{
			if (!DeepLinking.LinkStoreItem(packStoreId))
			{
				DeepLinking.OpenDealsCategoryScreen();
			}
		}

		/// <summary>
		/// Runs the same checks as the weapon path, minus the weapon type test, and selects by
		/// store item id. It returns true only when a switch to the store was requested.
		/// </summary>
		private static bool LinkStoreItem(string storeItemId)
		{
			StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(storeItemId);
			if (storeItemRef == null)
			{
				return false;
			}
			CategoryRef itemCategory = Env.play.GetItemCategory(storeItemRef);
			if (itemCategory == null)
			{
				return false;
			}
			if (!itemCategory.in_store)
			{
				return false;
			}
			if (Env.play.IsHiddenInStore(storeItemRef))
			{
				return false;
			}
			ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(StoreScreen s)
			{
				StoreScreen.SetupAsDefault(itemCategory.id);
			}, delegate(StoreScreen s)
			{
				s.SelectStoreItemAfterUpdate(storeItemId);
			});
			return true;
		}

		private static void OpenDealsCategoryScreen()
		{
			// Looks up the "deals" category with Find rather than Get. If no such category exists,
			// nothing opens.
			CategoryRef categoryRef = Env.play.reference.Find<CategoryRef>(DeepLinking.CATEGORY_DEALS);
			if (categoryRef != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(delegate(StoreScreen s)
				{
					StoreScreen.SetupAsDefault(categoryRef.id);
				});
			}
		}

		private static void OnOpenOfferWall(string offerWall)
		{
			// Ignores the select value, and sets the flag before the offer wall is launched.
			Env.isOfferWallClosed = true;
			AAds_Wrapper.Instance.LaunchFreeCredits();
		}

		private static void OnOpenBank(string bank)
		{
			// In each of the three bank handlers, the dialog is created only inside
			// CheckConnectionAndInvoke. The rvideo variant then triggers the watch-video action,
			// and the subscription variant focuses the product named by the select value.
			Env.play.CheckConnectionAndInvoke(delegate
			{
				BankDialog.Create();
			});
		}

		private static void OnOpenBankAndShowRewardedVideo(string bank)
		{
			Env.play.CheckConnectionAndInvoke(delegate
			{
				BankDialog bankDialog = BankDialog.Create();
				bankDialog.OnWhatchVideoTapped();
			});
		}

		private static void OnOpenBankWithSubscription(string product_id)
		{
			Env.play.CheckConnectionAndInvoke(delegate
			{
				BankDialog bankDialog = BankDialog.Create();
				bankDialog.TryToFocusOn(product_id);
			});
		}

		public static bool GetLinkFromUrl(string url, out string screen, out string select)
		{
			bool found = true;
			System.Collections.Generic.Dictionary<string, string> requestParametersFromULR = DeepLinking.GetRequestParametersFromULR(url);
			found &= requestParametersFromULR.TryGetValue("screen", out screen);
			return found & requestParametersFromULR.TryGetValue("select", out select);
		}

		public static System.Collections.Generic.Dictionary<string, string> GetRequestParametersFromULR(string url)
		{
			System.Collections.Generic.Dictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
			string[] parts = url.Split(new char[]
			{
				'?',
				'&'
			});
			for (int i = 1; i < parts.Length; i++)
			{
				string[] keyValue = parts[i].Split(new char[]
				{
					'='
				});
				// A piece without '=' gets an empty value. For "a=b=c" only "b" is kept. A
				// repeated key keeps its last value, and an empty piece from "&&" adds an empty
				// key.
				parameters[keyValue[0]] = keyValue.Length > 1 ? keyValue[1] : string.Empty;
			}
			return parameters;
		}
	}
}
