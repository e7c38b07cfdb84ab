/*
 * Wraps the Android game-service and Facebook plugins for the game, choosing between the Amazon
 * GameCircle path and the Google Play Games path from build properties. SignIn leads into Init or
 * AmazonInit, and both subscribe plugin events through AddCallbacks; the handlers then refresh
 * button visibility, clear the logging-in flag and pass Facebook login and invite results on to
 * the game server and the reward rules. InitASocialButtons instantiates menu buttons from
 * Resources into mostly static fields, so they are shared across instances, and
 * CheckASocialButtonStates shows or hides them as sign-in state changes. The class is not a
 * MonoBehaviour, so its coroutines must be started by the owner or through EnvComponent.Instance,
 * and OnDestroy must be called explicitly to destroy the buttons and unsubscribe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Facebook;
using Zenmetor.Plugins.ASocial;

public class AndroidGameServicesManager
{
	private string mCurrentDisplayName = string.Empty;
	private bool mHasInitialized = false;
	private bool mIsLoggingIn = false;

	private static Action FacebookLoginCallBack;
	private static Action FacebookInviteCallBack;

	private ASocialZenmetorAnalyticsIntegration mASocialZenmetorAnalyticsIntegration;

	private List<string> invitedFriends = new System.Collections.Generic.List<string>();

	public List<FacebookEDSMessage> _cachedMessages = new List<FacebookEDSMessage>();

	/// <summary>
	/// Backed by PlayerPrefs under the key "udid", so the value survives restarts; reads return an
	/// empty string until something has been set.
	/// </summary>
	public string mTelbeToID
	{
		get{
			return PlayerPrefs.GetString("udid", string.Empty);
		}
		set{
			ADebug.Log("DDD: mTelbeToID is set to "+value);
			PlayerPrefs.SetString("udid", value);
		}
	}

	private bool _chooseCloud = false;

	// Cloud Conflict Resolution
	private string _conflictCloudDescriptor = string.Empty;
	private string _conflictLocalDescriptor = string.Empty;
	private string _conflictSaveData = string.Empty;
	private string mTelbetoEmail = string.Empty;
	private string mTelbetoPass = string.Empty;
	private bool _internalCloudConflictResolution = false;

	public bool isASocial_WrapperInitialized
	{
		get
		{
			return mHasInitialized;
		}
	}

	public GameObject _googlePlusSignInButton{ get; set; }
	/// <summary>
	/// Static, unlike the sign-in and controller buttons, so the achievement, leaderboard,
	/// GameCircle and anchor references outlive any one instance and are seen by every instance.
	/// </summary>
	private static GameObject _googlePlusAchievementButton{ get; set; }
	private static GameObject _googlePlusLeaderboardButton{ get; set; }
	public GameObject _googlePlusControllerButton{ get; set; }
	private static GameObject _gameCircleButton{ get; set; }
	public GameObject gameCenterbutton{ get; set; }

	private static GameObject _moreGamesButton{ get; set; }
	private static GameObject _settingsButton{ get; set; }

	/// <summary>
	/// Static guard that keeps CheckGoogleSignInState from running two overlapping waits.
	/// </summary>
	private static bool _lock = false;
	private static bool _amazonCloudConflictCheckInProgress = false;

	/// <summary>
	/// Computed once from the reference button's position and reused on later scene loads;
	/// Vector3.zero means "not yet computed".
	/// </summary>
	private static Vector3 _leftButtonAnchor = Vector3.zero;


	/// <summary>
	/// These two public flags are only read here, by CheckGoogleSignInState, which needs both the
	/// check flag and the signed-in flag before it calls SignIn.
	/// </summary>
	public bool _checkGooglePlusState = false;
	public bool _isSignedIn          = false;
	public GameObject border;
	public GameObject bgglow;
	public GameObject icon;
	public bool afterSignin;


	public bool IsUserLoggingIn
	{
		get{
			return mIsLoggingIn;
		}
	}

	/// <summary>
	/// Tracks whether the controller button currently has the leaderboard and achievement buttons
	/// shown.
	/// </summary>
	private bool _toggled = false;

	public bool IsPgsSupported
	{
		get
		{
			// True for Google builds, or when the build type string matches the one other value
			// checked here; Amazon builds take the separate Amazon branches instead.
			return AJavaTools.Properties.IsBuildGoogle() || AJavaTools.Properties.GetBuildType() == "samsung";
		}
	}

	public bool IsSignedIn
	{
		get
		{
			if (AJavaTools.Properties.IsBuildAmazon())
			{
				return Amazon.IsSignedIn();
			}
			else
			{
				return PlayGameServices.IsSignedIn;
			}
		}
	}

	/// <summary>
	/// Only acts when Play Games reports a signed-in user: it signs out and records the sign-out
	/// through the analytics integration that Init creates.
	/// </summary>
	public void UserAlreadySignedInResolution()
	{
		if (PlayGameServices.IsSignedIn)
		{
			PlayGameServices.SignOut();
			mASocialZenmetorAnalyticsIntegration.LogSignOut();
		}
	}

	public void SignIn()
	{
		ADebug.Log("DDD: ASocial_Wrapper.SignIn()");
		// On non-Amazon builds the first call only runs Init, which starts the Play Games
		// connection itself; later calls ask Play Games to sign in directly and log the attempt.
		if (!AJavaTools.Properties.IsBuildAmazon())
		{
			// Cleared again by onConnectedToPGS or onConnectionToPGSFailed, so IsUserLoggingIn
			// stays true until one of those events arrives.
			mIsLoggingIn = true;
			if (!mHasInitialized)
			{
				Init();
			}
			else
			{
				PlayGameServices.SignIn();
				mASocialZenmetorAnalyticsIntegration.LogSignIn();
			}
		}
		else if (!IsSignedIn)
		{
			// The coroutine is hosted on EnvComponent.Instance because this plain class cannot
			// start coroutines itself.
			EnvComponent.Instance.StartCoroutine(AmazonInit());
		}
		// Set on every path, including when an Amazon user is already signed in and nothing else
		// happens.
		afterSignin = true;
	}
	
	/// <summary>
	/// Initializes GameCircle and subscribes the callbacks, then waits 2 seconds before marking the
	/// manager initialized.
	/// </summary>
	private IEnumerator AmazonInit()
	{
		if (mHasInitialized)
			yield break;
		ADebug.Log("DDD: ASocial_Wrapper.AndroidGameServicesManager.AmazonInit()");
		Amazon.Init(Amazon.GameCircleFeatures.AchAndLeaderboards, 12f);
		AddCallbacks();
		yield return new WaitForSeconds(2f);
		mHasInitialized = true;
	}
	
	/// <summary>
	/// Not called by Unity, since this class is not a component; the owner must call it to destroy
	/// the buttons before removing the plugin subscriptions.
	/// </summary>
	public void OnDestroy()
	{
		ADebug.Log("DDD: ASocial_Wrapper.OnDestroy()");
		DestroyASocialButtons();
		
		RemoveCallbacks();
	}
	
	/// <summary>
	/// Copies the story into the plugin's feed parameter map; the action URL slot receives the
	/// story caption, and the image URL is added only when the story has an image.
	/// </summary>
	public void PostToFacebook(Story story)
	{
		Dictionary<Zenmetor.Plugins.ASocial.Facebook.FeedType, string> parameters = new Dictionary<Zenmetor.Plugins.ASocial.Facebook.FeedType, string>();
		parameters[Zenmetor.Plugins.ASocial.Facebook.FeedType.Description] = story.obj.description;
		parameters[Zenmetor.Plugins.ASocial.Facebook.FeedType.Title] = story.obj.title;
		parameters[Zenmetor.Plugins.ASocial.Facebook.FeedType.UrlObj] = story.obj.url;
		parameters[Zenmetor.Plugins.ASocial.Facebook.FeedType.UrlAct] = story.caption;
		if (story.obj.image != null)
		{
			parameters[Zenmetor.Plugins.ASocial.Facebook.FeedType.ImgUrl] = story.obj.image.url;
		}
		
		Zenmetor.Plugins.ASocial.Facebook.Post(parameters, true);
	}
	
	/// <summary>
	/// onComplete is invoked on both paths: with the server reply when an invite is sent, or at
	/// once with a new, empty Response when the preconditions fail.
	/// </summary>
	public void Invite(Action<Cmd_fbMessage.Response> onComplete)
	{
		Debug.Log("DDD: GetInvitedFriendIds count "+Zenmetor.Plugins.ASocial.Facebook.GetInvitedFriendIds().Count);
		Debug.Log("DDD: PlayRulesFacebook.CanInviteFriends(Env.play.rules) "+PlayRulesFacebook.CanInviteFriends(Env.play.rules));
		Debug.Log("DDD: ASocial.Facebook.GetID() "+Zenmetor.Plugins.ASocial.Facebook.GetID());
		Debug.Log("DDD: ASocial.Facebook.GetName() "+Zenmetor.Plugins.ASocial.Facebook.GetName());
		// Sends only when the plugin reports at least one invited friend and both the user's
		// Facebook id and name are non-null.
		if (Zenmetor.Plugins.ASocial.Facebook.GetInvitedFriendIds().Count > 0 && Zenmetor.Plugins.ASocial.Facebook.GetID() != null &&
		    Zenmetor.Plugins.ASocial.Facebook.GetName() != null)
		{
			Debug.Log("DDD: Correct Invite");
			Cmd_fbMessage.Request.Parameters parameters = new Cmd_fbMessage.Request.Parameters();
			
			FacebookEDSMessage eds = new FacebookEDSMessage();
			
			parameters.msg = eds;
			
			Debug.Log("DDD: Invite "+Zenmetor.Plugins.ASocial.Facebook.GetID()+" "+Zenmetor.Plugins.ASocial.Facebook.GetName());
			eds.from = new FacebookPlayer
			{
				fbId = Zenmetor.Plugins.ASocial.Facebook.GetID(),
				fbName = Zenmetor.Plugins.ASocial.Facebook.GetName()
			};
			// A new list is built from the plugin's ids, so the message keeps its own copy.
			eds.to = new List<string>(Zenmetor.Plugins.ASocial.Facebook.GetInvitedFriendIds());
			eds.messageType = FBMessageType.Invite;
			// giftId stays unset when the rules return no invite reward.
			StoreItemRef itemRef = PlayRulesFacebook.GetInviteReward(Env.play.rules);
			if (itemRef != null)
				eds.giftId = itemRef.id;
			
			// The analytics event is logged before the server command is sent, so it is recorded
			// even if the send later fails.
			Env.gameAnalytics.SOC_FB_INVITE_SEND(Zenmetor.Plugins.ASocial.Facebook.GetID(), eds.to);

			Env.cgs.SendCmd_fbMessage(parameters, onComplete);
		}
		else
		{
			LangUtils.InvokeEvent<Cmd_fbMessage.Response>(onComplete, new Cmd_fbMessage.Response());
		}
	}

	//Called on achievement scene load as a initializer
	public void InitASocialButtons()
	{
		// Builds the platform's menu buttons once per scene: the Amazon path checks the static
		// GameCircle button and the Google path checks the sign-in button, so a second call with
		// the buttons still alive does nothing.
		ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons()");
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			if (_gameCircleButton == null)
			{
				ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons() -> Init Buttons for Amazon");
				_moreGamesButton = GameObject.Find("MoreGames");
				try
				{
					//Custom position
					if (_leftButtonAnchor == Vector3.zero)
					{
						// Places the GameCircle button 100 units left of and 650 units below the
						// "MoreGames" object; a missing object throws here and is logged by the
						// catch below.
						_leftButtonAnchor = new Vector3(_moreGamesButton.transform.position.x - 100f, _moreGamesButton.transform.position.y - 650f, _moreGamesButton.transform.position.z);
					}
					_gameCircleButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GameCircle_Button"));
					// Parenting to the reference button's parent puts the new button in the same
					// UI hierarchy; the world position is set afterwards.
					_gameCircleButton.transform.parent = _moreGamesButton.transform.parent;
					_gameCircleButton.transform.position = _leftButtonAnchor;

					var uibutton = _gameCircleButton.GetComponent<UIButton>();
					// Tapping the GameCircle button opens the achievements view.
					uibutton.onClick.Add(new EventDelegate(this.ShowAchievements));
				}
				catch (Exception ex)
				{
					ADebug.LogError("DDD: Failed to initialize GameCircle button. " + ex);
				}
			}
		}
		else if (IsPgsSupported && _googlePlusSignInButton == null)
		{
			ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons() -> Init Buttons for Google");
			// "EndlessModeButton" supplies the anchor position and "SocialButton" supplies the
			// parent for all four Google buttons; if either is missing, the exception stops
			// creation partway and is only logged.
			_moreGamesButton = GameObject.Find("EndlessModeButton");
			_settingsButton = GameObject.Find("SocialButton");


			// Horizontal offset of the achievement button from the anchor; with an anchor x of 0,
			// achievements sit at x 275 and leaderboards at x 425.
			float offSet = 275f;
			try
			{
				//Custom position
				if (_leftButtonAnchor == Vector3.zero)
				{
					// For Google builds the anchor is 110 units below the reference button.
					_leftButtonAnchor = new Vector3(_moreGamesButton.transform.position.x, _moreGamesButton.transform.position.y - 110f, _moreGamesButton.transform.position.z);
				}

				//Sign In Button
				_googlePlusSignInButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_SignIn_Button"));
				// The sign-in and controller buttons share the anchor position;
				// CheckASocialButtonStates keeps only one of them active at a time.
				_googlePlusSignInButton.transform.parent = _settingsButton.transform.parent;
				_googlePlusSignInButton.transform.position = new Vector3(_leftButtonAnchor.x, _leftButtonAnchor.y, _leftButtonAnchor.z);
				var signInButton = _googlePlusSignInButton.GetComponent<UIButton>();
				signInButton.onClick.Add(new EventDelegate(this.OnASocialButtonPressed));

				//Hidden initially
				_googlePlusAchievementButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Achievement_Button"));

				_googlePlusAchievementButton.transform.parent = _settingsButton.transform.parent;
				_googlePlusAchievementButton.transform.position = new Vector3(_leftButtonAnchor.x + offSet, _leftButtonAnchor.y, _leftButtonAnchor.z);
				// Stays hidden until TogglePGSButtons shows it.
				_googlePlusAchievementButton.SetActive(false);

				var achievements = _googlePlusAchievementButton.GetComponent<UIButton>();
				achievements.onClick.Add(new EventDelegate(this.ShowAchievements));

				//Hidden initially
				_googlePlusLeaderboardButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Leaderboard_Button"));

				_googlePlusLeaderboardButton.transform.parent = _settingsButton.transform.parent;
				_googlePlusLeaderboardButton.transform.position = new Vector3(_leftButtonAnchor.x + 425f, _leftButtonAnchor.y, _leftButtonAnchor.z);
				_googlePlusLeaderboardButton.SetActive(false);

				var leaderboards = _googlePlusLeaderboardButton.GetComponent<UIButton>();
				leaderboards.onClick.Add(new EventDelegate(this.ShowLeaderboards));

				_googlePlusControllerButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Controller_Button"));

				_googlePlusControllerButton.transform.parent = _settingsButton.transform.parent;
				_googlePlusControllerButton.transform.position = new Vector3(_leftButtonAnchor.x, _leftButtonAnchor.y, _leftButtonAnchor.z);

				var controller = _googlePlusControllerButton.GetComponent<UIButton>();
				// The controller button only toggles the achievement and leaderboard buttons; it
				// does not sign in.
				controller.onClick.Add(new EventDelegate(this.TogglePGSButtons));
			}
			catch (Exception ex)
			{
				ADebug.LogError("DDD: Failed to initialize GPGS button. " + ex);
			}
		}
		else
		{
			// Reached on non-Google, non-Amazon builds or when the Google sign-in button already
			// exists.
			ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons() -> Not initialized.");
		}
	}

	/// <summary>
	/// Chooses the same platform branches as InitASocialButtons so that it destroys the buttons
	/// that method created.
	/// </summary>
	public void DestroyASocialButtons()
	{
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			UnityEngine.Object.Destroy(_gameCircleButton);
		}
		else if (IsPgsSupported)
		{
			UnityEngine.Object.Destroy(_googlePlusSignInButton);
			UnityEngine.Object.Destroy(_googlePlusAchievementButton);
			UnityEngine.Object.Destroy(_googlePlusLeaderboardButton);
			UnityEngine.Object.Destroy(_googlePlusControllerButton);
		}
	}

	/// <summary>
	/// Moves Gobject onto the parent object's parent and world position, gives it the parent's
	/// collider footprint, and restyles the child sprites found under the path gobjName.
	/// </summary>
	public void moveGPGS_Button(GameObject Gobject,GameObject parent,string gobjName)
	{
		border = GameObject.Find(gobjName + "/Border");
		bgglow = GameObject.Find(gobjName + "/BackgroundGlow");
		icon = GameObject.Find(gobjName + "/Icon");

		// Uses parent's own parent, so Gobject becomes a sibling of parent rather than its child.
		Gobject.transform.parent = parent.transform.parent;
		Gobject.transform.position = new Vector3(parent.transform.position.x, parent.transform.position.y, parent.transform.position.z);	
		// Both objects must carry a BoxCollider; the collider's depth is set to 0 and only its x
		// and y come from parent.
		BoxCollider bc = parent.collider as BoxCollider;		
		float width = bc.size.x;
		float height = bc.size.y;
		BoxCollider bc1 = Gobject.collider as BoxCollider;		
		bc1.size = new Vector3(width, height, 0);
		// Sprites are 16 units shorter than the collider; a 300 by 120 collider gives 300 by 104
		// sprites. Alpha 0 hides the border and glow while keeping their size.
		border.GetComponent<UISprite>().SetDimensions((int)width,(int)(height-16));
		border.GetComponent<UISprite>().color = new Vector4(border.GetComponent<UISprite>().color.r, border.GetComponent<UISprite>().color.g, border.GetComponent<UISprite>().color.b,0);
		
		bgglow.GetComponent<UISprite>().SetDimensions((int)width,(int)height-16);	
		bgglow.GetComponent<UISprite>().color = new Vector4(bgglow.GetComponent<UISprite>().color.r, bgglow.GetComponent<UISprite>().color.g, bgglow.GetComponent<UISprite>().color.b,0);
		
		// The icon is moved 83 units right of its current local position, so each further call
		// shifts it another 83 (twice gives 166).
		icon.GetComponent<UISprite>().transform.localPosition = new Vector3(icon.GetComponent<UISprite>().transform.localPosition.x+83, icon.GetComponent<UISprite>().transform.localPosition.y, icon.GetComponent<UISprite>().transform.localPosition.z);
	}
	
	//Sets the visibility of the ASocialButton to show signed in status.   It will also check for if the button is null and end early.
	public void CheckASocialButtonStates()
	{
		// When signed out, only the sign-in button stays active. When signed in, the controller
		// replaces it and the other two buttons keep whatever state TogglePGSButtons last gave
		// them.
		ADebug.Log("SEM: ASocial_Wrapper.CheckASocialButtonStates() -> "+PlayGameServices.IsSignedIn);

		// Returns without changes on unsupported builds or before InitASocialButtons has created
		// the sign-in button.
		if (IsPgsSupported && _googlePlusSignInButton != null)
		{
			if (!PlayGameServices.IsSignedIn)
			{
				_googlePlusSignInButton.SetActive(true);
				_googlePlusControllerButton.SetActive(false);
				_googlePlusLeaderboardButton.SetActive(false);
				_googlePlusAchievementButton.SetActive(false);
			}
			else
			{
				_googlePlusSignInButton.SetActive(false);
				_googlePlusControllerButton.SetActive(true);
			}
		}
	}

	//Short wait when the app wakes to verify the connection to GPGS
	public IEnumerator DelayedCheckASocialButtonStates()
	{
		// Two seconds gives the service connection time to settle before button states are read.
		yield return new WaitForSeconds(2f);
		ADebug.Log("DDD: ASocial_Wrapper.DelayedCheckASocialButtonStates()");
		CheckASocialButtonStates();
	}

	public IEnumerator CheckGoogleSignInState()
	{
		// Returns at once if a check is already waiting, no sign-in button exists, or checking is
		// switched off; only then does it take the static lock.
		if (_lock)
		{
			yield break;
		}
		if (_googlePlusSignInButton == null)
		{
			yield break;
		}
		if (!_checkGooglePlusState)
		{
			yield break;
		}
		_lock = true;
		ADebug.Log("DDD: ASocial_Wrapper.CheckGoogleSignInState()");
		// its 5 sec, 2 sec is not enough to google plus handle things
		yield return new WaitForSeconds(5.0f);
		// Reads _isSignedIn after the wait, so a change made during those 5 seconds is still seen.
		if (_isSignedIn)
		{
			SignIn();
		}
		_lock = false;
	}

	/* Called when the signin button is pressed */
	private void OnASocialButtonPressed()
	{
		// Despite its role as the sign-in handler, a user who is already signed in is shown the
		// leaderboards instead; builds without Play Games support open the Amazon leaderboards.
		ADebug.Log("DDD: ASocial_Wrapper.OnASocialButtonPressed()");
		if (IsPgsSupported)
		{
			if (PlayGameServices.IsSignedIn)
			{
				PlayGameServices.ShowLeaderboards();
			}
			else
			{
				PlayGameServices.SignIn();
				mASocialZenmetorAnalyticsIntegration.LogSignIn();
			}
		}
		else
		{
			Amazon.ShowLeaderBoards();
		}
	}

	/* Toggle the additional GPGS buttons */
	private void TogglePGSButtons()
	{
		// Flips both extra buttons together between shown and hidden, using _toggled to remember
		// the current state.
		if (!_toggled)
		{
			_googlePlusLeaderboardButton.SetActive(true);
			_googlePlusAchievementButton.SetActive(true);
			_toggled = true;
		}
		else
		{
			_googlePlusLeaderboardButton.SetActive(false);
			_googlePlusAchievementButton.SetActive(false);
			_toggled = false;
		}
	}

	/// <summary>
	/// Achievements are pushed to the service only after CustomAndroidUtils reports the game as
	/// loaded; the buttons are refreshed and the logging-in flag cleared in either case.
	/// </summary>
	private void onConnectedToPGS(object sender, EventArgs args)
	{
		Debug.Log("DDD: ASocial_Wrapper.onConnectedToPGS()");
		if (CustomAndroidUtils.isGameLoaded)
		{
			Env.achievements.UpdateAllAchievements();
		}
		CheckASocialButtonStates();
		mIsLoggingIn = false;
	}

	/// <summary>
	/// A failed connection also ends the login attempt, so IsUserLoggingIn returns false
	/// afterwards.
	/// </summary>
	private void onConnectionToPGSFailed(object sender, EventArgs args)
	{
		Debug.Log("DDD: ASocial_Wrapper.onConnectionToPGSFailed()");
		CheckASocialButtonStates();
		mIsLoggingIn = false;
	}

	/// <summary>
	/// Only refreshes the buttons and does not touch mIsLoggingIn.
	/// </summary>
	private void onDisconnectedFromPGSHandler(object sender, EventArgs args)
	{
		Debug.Log("DDD: ASocial_Wrapper.onDisconnectedFromPGSHandler()");
		CheckASocialButtonStates();
	}

	private void onLeaderboardScoresRetrieval(object sender, RetrievedLeaderboardScoresArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresRetrieval()");
	}

	private void onLeaderboardScoresNoData(object sender, RetrievedLeaderboardScoresArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresNoData()");
	}

	private void onLeaderboardScoresFailed(object sender, EventArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresFailed()");
	}

	/* Sends a percentage of achievement unlocked to GPGS or Amazon when available */
	public void UpdateAchievementProgress(string achievementID, float percentageComplete = 100f)
	{
		// Amazon builds always submit progress. Google builds submit only while signed in,
		// otherwise the update is logged and dropped, not queued. The percentage defaults to 100.
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> Sending to Amazon -> "+achievementID+" = "+percentageComplete+"%");
			Amazon.UpdateProgress(achievementID,percentageComplete);
		}
		else if (PlayGameServices.IsSignedIn)
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> Sending to Google -> "+achievementID+" = "+percentageComplete+"%");
			PlayGameServices.UpdateProgress(achievementID,percentageComplete);
		}
		else
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> "+achievementID+" = "+percentageComplete+"%");
			ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> No data was sent.");
		}
	}

	/* Show the GPGS achievements */
	public void ShowAchievements()
	{
        // The click flag is cleared before the platform checks, so it is reset even when no view
        // opens because the user is not signed in.
        CustomAndroidUtils.onClickFlag = false;
		ADebug.Log("DDD: ASocial_Wrapper.ShowAchievements()");
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			Amazon.ShowAchievements();
		}
		else if (PlayGameServices.IsSignedIn)
		{
			PlayGameServices.ShowAchievements();
		}
	}

	private void AchievementUpdateHandler(object sender, EventArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.AchievementUpdateHandler()");
	}



	/* Sends a leaderboard score to GPGS */
	public void UpdateLeaderboardProgress(string leaderboardID, int score)
	{
		ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> "+leaderboardID+" = "+score);
		
		// A score of exactly 0 is never submitted on either platform; negative scores go through.
		if (score == 0)
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Not updating score of 0.");
			return;
		}
		
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Sending to Amazon -> "+leaderboardID+" = "+score);
			// The int score widens to long for both services without loss.
			Amazon.SubmitScore(leaderboardID,(long)score);
		}
		else if (PlayGameServices.IsSignedIn)
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Sending to Google Play -> "+leaderboardID+" = "+score);
			PlayGameServices.SubmitScore(leaderboardID,(long)score);
		}
		else
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Not signed in. Leaderboard not updated.");
		}
	}

	/* Show the GPGS leaderboards */
	public void ShowLeaderboards()
	{
        // Mirrors ShowAchievements: the flag is cleared first and the Google view opens only for a
        // signed-in user.
        CustomAndroidUtils.onClickFlag = false;
		ADebug.Log("DDD: ASocial_Wrapper.ShowLeaderboards()");
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			Amazon.ShowLeaderBoards();
		}
		else if (PlayGameServices.IsSignedIn)
		{
			PlayGameServices.ShowLeaderboards();
		}
	}

	private void LeaderboardUpdateHandler(object sender, EventArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.LeaderboardUpdateHandler()");
	}

	/**** Amazon Methods Callback ****/

	private void AchievementUpdate (object sender, AchievementUpdateEventArgs args)
	{
		// The Amazon update callbacks only log.
		ADebug.Log("DDD: ASocial_Wrapper.AchievementUpdate()");
	}

	private void LeaderboardUpdate (object sender, LeaderboardUpdateArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.LeaderboardUpdate()");
	}
	
	/**** Facebook Methods ****/
	
	private void onFacebookFeedPostCompleteHandler(object sender, FacebookFeedEventArgs args)
	{
		// Only a COMPLETE status sets Env.facebookconfig; other statuses are ignored.
		if (args.GetStatus() == FacebookFeedEventArgs.FacebookFeedStatus.COMPLETE)
		{
			Debug.Log("DDD: onFacebookFeedPostCompleteHandler");
			Env.facebookconfig = true;
		}
	}
	
	/// <summary>
	/// Stored in a static field, so the last callback set by any instance wins and replaces an
	/// earlier one that has not yet fired.
	/// </summary>
	public void SetFacebookLoginCallBack(Action callback)
	{
		FacebookLoginCallBack = callback;
	}
	
	private void onFacebookLoginHandler(object sender, FacebookEventArgs args)
	{
		// One-shot: the callback runs on the first login event and is cleared, so later logins do
		// nothing until a new callback is set.
		if (FacebookLoginCallBack != null)
		{
			FacebookLoginCallBack ();
			FacebookLoginCallBack = null;
		}
	}
	
	/// <summary>
	/// Polls once per frame until the Facebook id is non-empty or more than 10 seconds have passed
	/// since the start, then ends either way.
	/// </summary>
	private IEnumerator WaitForUserId()
	{
		float startTime = Time.time;
		while (string.IsNullOrEmpty(Zenmetor.Plugins.ASocial.Facebook.GetID()))
		{
			if ((Time.time - startTime) > 10f)
			{
				yield break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void OnFacebookUserInfoSuccess(object sender, EventArgs args)
	{

		Debug.Log("YC -- SetUserData  FacebookID" + Zenmetor.Plugins.ASocial.Facebook.GetID());
		// Records the Facebook id with ACS_Wrapper as soon as user info arrives, before any rule
		// checks.
		ACS_Wrapper.Instance.SetUserData("FacebookID", Zenmetor.Plugins.ASocial.Facebook.GetID());

		// Pairs a condition that Env.play.rules is non-null with the call to
		// OnFinishFBUsetInfoSuccess, which reads those rules.
		ActionSequence actionSequence = new ActionSequence(new ActionTrigger(() => Env.play.rules != null), new ActionCall(OnFinishFBUsetInfoSuccess));
		actionSequence.Start();
	}


	private void OnFinishFBUsetInfoSuccess(){
		Credentials current = new Credentials(Zenmetor.Plugins.ASocial.Facebook.GetID(), Zenmetor.Plugins.ASocial.Facebook.GetAccessToken());
		Debug.Log("DDD: OnFacebookUserInfoSuccess "+current.id+" "+current.name);
		// A reward request is sent only when the rules allow one for this id and the credentials
		// carry full info; otherwise it goes straight to analytics.
		if (PlayRulesFacebook.ShouldGiveRewardForFBLogin(Env.play.rules, current.id) && current.ContainsFullInfo)
		{
			Debug.Log("DDD: Should give reward");
			Cmd_fbLogin.Request.Parameters parameters = new Cmd_fbLogin.Request.Parameters();
			
			parameters.player = new FacebookPlayer
			{
				fbId = current.id,
				fbName = current.name
			};
			
			Env.cgs.SendCmd_fbLogin(parameters, delegate(Cmd_fbLogin.Response resp)
			                        {
				// The Facebook id is stored only after the server answers "OK", and the reward
				// dialog appears only when the rules define a login reward.
				if (resp.result == "OK")
				{
					Debug.Log("DDD: Should give reward 1");
					PlayRulesFacebook.StoreFacebookID(Env.play.rules, current.id);
					
					StoreItemRef loginReward = PlayRulesFacebook.GetLoginReward(Env.play.rules);
					if (loginReward != null)
					{
						Debug.Log("DDD: Should give reward 2");
						PlayRulesFacebook.GiveFacebookReward(Env.store, loginReward, EventSource.FbLogin);
						FacebookRewardDialog.CreateWithAnonymousReward(loginReward.id, null);
					}
				}
			});
		}
		
		// Runs whether or not the reward branch was taken, and without waiting for the server
		// reply.
		Env.gameAnalytics.SOC_FB_LOGIN(Zenmetor.Plugins.ASocial.Facebook.GetID());
		Env.fb.UpdateLoginFeatureUse();
	}
	
	/// <summary>
	/// Static and one-shot, like the login callback: a new value replaces a pending one.
	/// </summary>
	public void SetFacebookInviteCallBack(Action callback)
	{
		FacebookInviteCallBack = callback;
	}

	private void onFacebookRequestCompleteHandler(object sender, FacebookRequestEventArgs args)
	{
		Debug.Log("DDD: onFacebookRequestCompleteHandler");
		Debug.Log ("Facebok Request status : " + args.GetStatus ());


		// The invite callback fires and is cleared for any request status, before the status is
		// checked.
		if (FacebookInviteCallBack != null)
		{
			FacebookInviteCallBack ();
			FacebookInviteCallBack = null;
		}

		// Only a COMPLETE request goes on to Invite, which sends the stored friend ids to the
		// server; invite feature use is updated only on an "OK" reply.
		if (args.GetStatus() == FacebookRequestEventArgs.FacebookRequestStatus.COMPLETE)
		{
			Debug.Log("DDD: onFacebookRequestCompleteHandler "+Zenmetor.Plugins.ASocial.Facebook.GetInvitedFriendIds().Count());
			
			foreach (string asd in Zenmetor.Plugins.ASocial.Facebook.GetInvitedFriendIds()) {
				Debug.Log("DDD: GetInvitedFriends "+asd);
			}
			Invite(delegate(Cmd_fbMessage.Response resp)
			{
				if (resp.result == "OK")
				{
					Debug.Log("DDD: Successful invite");
					Env.fb.UpdateInviteFeatureUse();
				}
				else
				{
					Debug.Log ("DDD: Unsuccessful invite");
				}
			});
		}
	}

	/// <summary>
	/// Runs once per instance: it creates the analytics integration before subscribing callbacks,
	/// so the sign-in handlers can log through it.
	/// </summary>
	private void Init()
	{
		ADebug.Log("DDD: ASocial_Wrapper.AndroidGameServicesManager.Init()");
		if (mHasInitialized)
		{
			return;
		}
		// SignIn, OnASocialButtonPressed and UserAlreadySignedInResolution use this integration,
		// so they need Init to have run first.
		mASocialZenmetorAnalyticsIntegration = ASocialZenmetorAnalyticsIntegration.Integrate();
		AddCallbacks();
		if (IsPgsSupported)
		{
			ADebug.Log("DDD: ASocial_Wrapper.AndroidGameServicesManager.Init -> GPGS Init");
			// Marks a login in progress because Play Games initialization starts a connection
			// whose outcome arrives through onConnectedToPGS or onConnectionToPGSFailed.
			mIsLoggingIn = true;
			PlayGameServices.Init(false, true, 1);
		}
		// Set even when Play Games is unsupported, so later SignIn calls skip Init.
		mHasInitialized = true;
	}

	/// <summary>
	/// Subscribes either the Amazon or the Play Games handlers based on the build; Init and
	/// AmazonInit check mHasInitialized before calling it, so handlers are not added twice.
	/// </summary>
	private void AddCallbacks()
	{
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			Amazon.AchievementUpdateHandler += AchievementUpdate;
			Amazon.LeaderboardUpdateHandler += LeaderboardUpdate;
		}
		else if (IsPgsSupported)
		{
			PlayGameServices.onConnectedToPGSHandler += onConnectedToPGS;
			PlayGameServices.onConnectionToPGSFailed += onConnectionToPGSFailed;
			PlayGameServices.onDisconnectedFromPGSHandler += onDisconnectedFromPGSHandler;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler += onLeaderboardScoresRetrieval;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler += onLeaderboardScoresNoData;
			PlayGameServices.onLeaderboardScoresRetrievalFailedHandler += onLeaderboardScoresFailed;
		}
		// The Facebook handlers are subscribed on every build type.
		Zenmetor.Plugins.ASocial.Facebook.FacebookLoginHandler += onFacebookLoginHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookFeedPostCompleteHandler += onFacebookFeedPostCompleteHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookRequestCompleteHandler += onFacebookRequestCompleteHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookUserInfoRetrievalSuccessHandler += OnFacebookUserInfoSuccess;
		PlayGameServices.onDisconnectedFromPGSHandler -= onDisconnectedFromPGSHandler;
	}

	/// <summary>
	/// Uses the same build checks as AddCallbacks, so each unsubscribe matches a handler added on
	/// that build.
	/// </summary>
	private void RemoveCallbacks()
	{
		if (AJavaTools.Properties.IsBuildAmazon())
		{
			Amazon.AchievementUpdateHandler -= AchievementUpdate;
			Amazon.LeaderboardUpdateHandler -= LeaderboardUpdate;
		}
		else if (IsPgsSupported)
		{
			PlayGameServices.onConnectedToPGSHandler -= onConnectedToPGS;
			PlayGameServices.onConnectionToPGSFailed -= onConnectionToPGSFailed;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler -= onLeaderboardScoresRetrieval;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler -= onLeaderboardScoresNoData;
			PlayGameServices.onLeaderboardScoresRetrievalFailedHandler -= onLeaderboardScoresFailed;
		}
		Zenmetor.Plugins.ASocial.Facebook.FacebookLoginHandler -= onFacebookLoginHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookFeedPostCompleteHandler -= onFacebookFeedPostCompleteHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookRequestCompleteHandler -= onFacebookRequestCompleteHandler;
		Zenmetor.Plugins.ASocial.Facebook.FacebookUserInfoRetrievalSuccessHandler -= OnFacebookUserInfoSuccess;
	}
}
