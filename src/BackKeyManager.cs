/*
 * Maps the Escape key (the Android back key) onto whatever UI is currently on screen. CheckBackKey
 * finds scene objects by name in one long if/else chain. It then either fires the onClick
 * delegates of a matching button through EventTrigger or ButtonTrigger, or sets a flag on Env. If
 * nothing matches, it asks CustomAndroidUtils to show the exit prompt. The single shared instance
 * is created by Init and read through Instance, and CheckBackKey must be called every frame for
 * the key release to be seen.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

public class BackKeyManager
{
	/// <summary>
	/// Stays null until Init runs, so Instance returns null before that.
	/// </summary>
	private static BackKeyManager _instance;
	private GameObject _mainMenu;

	public static BackKeyManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Creates the instance only once; later calls leave the existing one in place.
	/// </summary>
	public static void Init()
	{
		if (_instance == null)
		{
			_instance = new BackKeyManager();
		}
	}

	public BackKeyManager()
	{
	}

	/// <summary>
	/// Input.GetKeyUp is true only on the frame the key is released, so the method has to be polled
	/// every frame. The chain is tested top to bottom and the first match wins, so each branch
	/// shadows later ones that test the same object names.
	/// </summary>
	public void CheckBackKey()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// While a LoadingIndicator is active, the key release is ignored and nothing else
			// happens.
			if(GameObject.Find("LoadingIndicator") == null)
			{
				Debug.Log("DDD: Backkey pressed");

				// The ButtonPause branch covers screens with a pause button. Its inner checks are
				// resolved before any of the dialog branches below.
				if(GameObject.Find("ButtonPause") != null)
				{
					if(GameObject.Find("TutorialLoadingScreen(Clone)") != null)
					{
						Env.isTutorialText = true;
					}
					else if(GameObject.Find("Button") != null)
					{
						EventTrigger("Button");
					}
					else if(GameObject.Find("ButtonResume") != null)
					{
						Env.isPause = false;
						Env.pauseAction = true;
					}
					else if(!TutorialProps.HideForfeitInPause)
					{
						Env.isPause = true;
						Env.pauseAction = true;
					}
					else if(GameObject.Find("ButtonNo") != null && GameObject.Find("StandardDialog(Clone)") != null)
					{
						EventTrigger("ButtonNo");
					}
					else
					{
						CustomAndroidUtils.Instance.ExitPrompt();
					}
				}
				else if(GameObject.Find("TutorialArrow(Clone)") != null)
				{
					if(GameObject.Find("Button") != null && GameObject.Find("StoryDialog(Clone)") != null)
					{
						Env.isContinue = true;
					}
					else if(GameObject.Find("ButtonNo") != null && GameObject.Find("StandardDialog(Clone)") != null)
					{
						EventTrigger("ButtonNo");
					}
					else if(GameObject.Find("ButtonOK") != null && GameObject.Find("StandardDialog(Clone)") != null)
					{
						EventTrigger("ButtonOK");
					}
					else
					{
						CustomAndroidUtils.Instance.ExitPrompt();
					}
				}
				else if(GameObject.Find("Button") != null && GameObject.Find("StoryDialog(Clone)") != null)
				{
					Env.isContinue = true;
				}
				else if(GameObject.Find("ButtonNext") != null && GameObject.Find("HardCurrencyDialog(Clone)") != null)
				{
					ButtonTrigger("ButtonNext");
				}
				else if(GameObject.Find("Button") != null && GameObject.Find("NewBattleLogDialog(Clone)") != null)
				{
					Env.isBattleLog = true;
				}
				else if(GameObject.Find("ButtonRestart") != null && GameObject.Find("NetworkErrorDialog(Clone)") != null)
				{
					ButtonTrigger("ButtonRestart");
				}
				else if(GameObject.Find("ButtonContinue") != null && GameObject.Find("UpgradeCompletedWideDialog(Clone)") != null)
				{
					EventTrigger("ButtonContinue");
				}
				else if(GameObject.Find("ButtonContinue") != null && GameObject.Find("UpgradeCompletedDialog(Clone)") != null)
				{
					EventTrigger("ButtonContinue");
				}
				else if(GameObject.Find("GirlStandardDialog(Clone)") != null)
				{
					// Button2 is preferred over Button1. If neither exists, the press does
					// nothing.
					if(GameObject.Find("Button2") != null)
						EventTrigger("Button2");
					else if(GameObject.Find("Button1") != null)
						EventTrigger("Button1");
				}
				else if(GameObject.Find("CVADialog(Clone)") != null)
				{
					// The CVA dialog checks four buttons in a fixed order. Only the first two fire
					// clicks directly, while ButtonClaim and ButtonOK only set Env.isCVA.
					if(GameObject.Find("ButtonClose") != null)
					{
						EventTrigger("ButtonClose");
					}
					else if(GameObject.Find("ButtonOkay") != null)
					{
						EventTrigger("ButtonOkay");
					}
					else if(GameObject.Find("ButtonClaim") != null)
					{
						Env.isCVA = true;
					}
					else if(GameObject.Find("ButtonOK") != null)
					{
						Env.isCVA = true;
					}
				}
				else if(GameObject.Find("RateMeDialog(Clone)") != null && GameObject.Find("ButtonDontRemind") != null)
				{
					ButtonTrigger("ButtonDontRemind");
				}
				else if((GameObject.Find("PlayerProfileDialog(Clone)") != null ||
				        GameObject.Find("ClanOverviewDialog(Clone)") != null ||
				        GameObject.Find("ClanCreateDialog(Clone)") != null ||
				        GameObject.Find("PushNotificationDialog(Clone)") != null) &&
				        GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("ResultChallengeDialog(Clone)") != null && GameObject.Find("ContinueButton") != null)
				{
					EventTrigger("ContinueButton");
				}
				else if(GameObject.Find("FacebookShareStoryDialog(Clone)") != null && GameObject.Find("ButtonCancel") != null)
				{
					EventTrigger("ButtonCancel");
				}
				else if(GameObject.Find("FacebookRewardDialog(Clone)") != null && GameObject.Find("ButtonClaim") != null)
				{
					EventTrigger("ButtonClaim");
				}
				else if(GameObject.Find("FacebookShareWeaponDialog(Clone)") != null && GameObject.Find("CancelButton") != null)
				{
					EventTrigger("CancelButton");
				}
				else if(GameObject.Find("FacebookCallToActionDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					// The guard looks for CloseButton, but the click is sent to its child Button,
					// addressed by the path "CloseButton/Button".
					EventTrigger("CloseButton/Button");
				}
				else if(GameObject.Find("FreeItemsDialog(Clone)") != null && GameObject.Find("ButtonClose") != null)
				{
					EventTrigger("ButtonClose");
				}
				else if(GameObject.Find("BlackListDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("CommonInputDialog(Clone)") != null && GameObject.Find("ButtonCancel") != null)
				{
					EventTrigger("ButtonCancel");
				}
				else if(GameObject.Find("ButtonClaim") != null && GameObject.Find("DropDialog(Clone)") != null)
				{
					Env.isDD = true;
				}
				else if(GameObject.Find("ButtonExit") != null && GameObject.Find("OneTimeOfferDialogPack(Clone)") != null)
				{
					ButtonTrigger("ButtonExit");
				}
				else if(GameObject.Find("ButtonClaim") != null && GameObject.Find("CraftPartRewardDialog(Clone)") != null)
				{
					EventTrigger("ButtonClaim");
				}
				else if(GameObject.Find("Button") != null && GameObject.Find("BragInputDialog(Clone)") != null)
				{
					EventTrigger("Button");
				}
				else if(GameObject.Find("ButtonRetry") != null && GameObject.Find("NetworkErrorDialog(Clone)") != null)
				{
					ButtonTrigger("ButtonRetry");
				}
				else if (GameObject.Find("ButtonExit") != null && GameObject.Find("OneTimeOfferDialogItem(Clone)") != null)
				{
					ButtonTrigger("ButtonExit");
				}
				else if(GameObject.Find("ButtonOK") != null && GameObject.Find("LimitedTimeOfferDialog(Clone)") != null)
				{
					//new limited time dialog
					EventTrigger("ButtonOK");
				}
				else if(GameObject.Find("SupportDroneHelpDialog(Clone)") != null && GameObject.Find("OkButton") != null)
				{
					EventTrigger("OkButton");
				}
				else if(GameObject.Find("DetailsButton") != null && GameObject.Find("VIPEventStartedDialog(Clone)") != null)
				{
					ButtonTrigger("DetailsButton");
				}
				else if(GameObject.Find("Button") != null && GameObject.Find("VIPEventDetailsDialog(Clone)") != null)
				{
					Env.isVIPText = true;
				}
				else if(GameObject.Find("ButtonClaim") != null && GameObject.Find("VIPEventRewardDialog(Clone)") != null)
				{
					EventTrigger("ButtonClaim");
				}
				else if(GameObject.Find("OkButton") != null)
				{
					EventTrigger("OkButton");
				}
				else if(GameObject.Find("ButtonExit") != null && GameObject.Find("VIPEventWeaponDetailsDialog(Clone)") != null)
				{
					ButtonTrigger("ButtonExit");
				}
				else if(GameObject.Find("ButtonNo") != null && GameObject.Find("StandardDialog(Clone)") != null)
				{
					EventTrigger("ButtonNo");
				}
				else if(GameObject.Find("ButtonCancel") != null && GameObject.Find("StandardDialog(Clone)") != null)
				{
					EventTrigger("ButtonCancel");
				}
				else if(GameObject.Find("ButtonOK") != null && GameObject.Find("IAPPurchaisedDialog(Clone)") != null)
				{
					ButtonTrigger("ButtonOK");
				}
				else if(GameObject.Find("ButtonOK") != null)
				{
					EventTrigger("ButtonOK");
				}
				else if(GameObject.Find("WhatsNewDialog(Clone)") != null)
				{
					Env.isWhatsNew = true;
				}
				else if(GameObject.Find("PVPDropTableDialog(Clone)") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("CloseButton") != null && GameObject.Find("CurrencyConversionDialog(Clone)") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("TrapsInformationDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("EndlessModeBankDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("IAPPurchaseRewardDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("PersonalContributionInfoDialog(Clone)") != null && GameObject.Find("CloseButton") != null)
				{
					ButtonTrigger("CloseButton");
				}
				else if(GameObject.Find("CloseButton") != null)
				{
					Env.isBankOpen = true;
				}
				else if(GameObject.Find("ClaimButton") != null && GameObject.Find("StoreScreen(Clone)") != null)
				{
					ButtonTrigger("ClaimButton");
				}
				else if(GameObject.Find("IconClose") != null)
				{
					Env.isTongue = true;
				}
				else if(GameObject.Find("StopButton") != null)
				{
					ButtonTrigger("StopButton");
				}
				else if(GameObject.Find("ButtonCancel") != null && GameObject.Find("SubscriptionInfoDialog(Clone)") != null)
				{
					EventTrigger("ButtonCancel");
				}
				else if(GameObject.Find("ButtonBack") != null)
				{
					// When ScreensManager reports switching disabled, the press is consumed
					// without any action and without the exit prompt.
					if(ScreensManager.Instance.IsSwitchEnabled)
					{
						EventTrigger("ButtonBack");
					}
				}
				else if(GameObject.Find("7. ButtonCampaign") != null)
				{
					EventTrigger("7. ButtonCampaign");
				}
				else if(CheckSidePanel())
				{
					Env.isSidePanel = true;
				}
				else if(GameObject.Find("ResultDialog(Clone)") != null)
				{
					// LeaveButton is preferred over Button1X. If neither exists, nothing happens.
					if(GameObject.Find("LeaveButton") != null)
					{
						EventTrigger("LeaveButton");
					}
					else if(GameObject.Find("Button1X") != null)
					{
						EventTrigger("Button1X");
					}
				}
				else if(GameObject.Find("LeaveButton") != null)
				{
					EventTrigger("LeaveButton");
				}
				else
				{
					CustomAndroidUtils.Instance.ExitPrompt();
				}
			}
		}
	}

	/// <summary>
	/// Returns true if any active GameObject has a name containing "SidePanel", for example
	/// "LeftSidePanel". It returns false when no object matches.
	/// </summary>
	public bool CheckSidePanel()
	{
		foreach(GameObject obj in GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[])
		{
			if(obj.name.Contains("SidePanel"))
			{	
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fires the onClick delegates of the UIEventTrigger on the named object. The object and its
	/// component must exist, because both lookups are used without a null check.
	/// </summary>
	private void EventTrigger(string name)
	{
		UIEventTrigger eventTrigger;
		eventTrigger = GameObject.Find(name).GetComponent<UIEventTrigger>();
		EventDelegate.Execute(eventTrigger.onClick);
	}

	/// <summary>
	/// Fires the onClick delegates of the UIButton on the named object, with the same requirement
	/// that both the object and the component exist.
	/// </summary>
	private void ButtonTrigger(string name)
	{
		UIButton eventButton;
		eventButton = GameObject.Find(name).GetComponent<UIButton>();
		EventDelegate.Execute(eventButton.onClick);
	}
}
