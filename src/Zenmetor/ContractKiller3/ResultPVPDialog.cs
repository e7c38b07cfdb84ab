/*
 * Builds and runs the result dialog shown after a duel or clan-war fight. A static factory loads
 * the prefab and fills it in this order: title, opponent panel, stinger sound, reward plates,
 * dropped items, buttons, brag input and share button. Init then hooks the finish event of one
 * ActionSequence. Each tap on next makes NextStep append the follow-up dialogs (brag, drops,
 * weapon parts, share, clan-war trophies) to that sequence. A dialog step is usually paired with a
 * signal so the sequence waits for it to close. When the sequence finishes, OnLastDialogClosed
 * flushes the network queue once, then destroys the dialog, runs the caller's callback and stops
 * the sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.Facebook;
using Zenmetor.ZenmetorAnalytic.Facebook;
using Zenmetor.Localization;
using Zenmetor.SoundManager;

namespace Zenmetor.ContractKiller3
{
	public class ResultPVPDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVPDialog";
		private const string RESOURCE_CLAN_WAR_EMPTY_PATH = "GUI/Common/Prefabs/ResultPVPClanWarEmptyDialog";

		/// <summary>
		/// Input for both factories; reward is read by nearly every setup step, so it must be set.
		/// </summary>
		public class ResultDialogData
		{
			public RewardData reward = null;
			public List<string> droppedItems = null;
			public bool needBrag = false;
			public bool attackedEmptyCell = false;
			public bool isRealPvp = false;
			public OpponentStatsPVP opponentStats = null;
		} 	

		public LabelLocalization Title = null;

		public GameObject ResultWin = null;
		public GameObject ResultLose = null;

		public LabelLocalization Name = null;
		public Transform IconParent = null;
		public Transform PVPIconParent = null;

		public GameObject ClaimButton = null;
		public LabelLocalization LeaveLabel = null;
		
		public BragInput BragInput = null;
		public GameObject shareToFacebook = null;
		public GameObject ClanWarBundle = null;
		public GameObject Fight = null;
		public GameObject EmptyCell = null;
		public LabelLocalization Weapon1Name = null;
		public LabelLocalization Weapon1Power = null;
		public ItemStarsPlate Weapon1Stars = null;
		public StoreItemIcon Weapon1Icon;
		public LabelLocalization Weapon2Name = null;
		public LabelLocalization Weapon2Power = null;
		public ItemStarsPlate Weapon2Stars = null;
		public StoreItemIcon Weapon2Icon = null;


		public GameObject noDrone = null;
		public GameObject withDrone = null;
		public GameObject withDroneLoseStats = null;
		public LabelLocalization DronePower = null;

		/// <summary>
		/// Holds the follow-up dialogs queued by NextStep; its OnFinish handler, attached in Init,
		/// ends the whole result flow.
		/// </summary>
		private ActionSequence _dialogsSeq = new ActionSequence();

		private System.Action _onNextTapped = null;
		private List<StoreItemRef> _droppedItems = null;
		private List<StoreItemRef> _droppedWeaponParts = null;

		public List<Transform> RewardPlatePositions = new List<Transform>(); 
		private Story _shareStory = null;
		/// <summary>
		/// Makes OnLastDialogClosed do its flush, destroy and callback only once, even if the
		/// sequence finishes more than once.
		/// </summary>
		private bool _lastDialogWasClosed;

		private SoundManager.ISoundEffectInstance _sound;
		/// <summary>
		/// Stored so the brag dialog opened from ShowBragIfNeeded uses the same mode as the inline
		/// brag input.
		/// </summary>
		private Cmd_sendDefenseBragMail.Type _pvpBragType;

		/// <summary>
		/// Every content setter runs before Init, and Init hides ClanWarBundle and re-shows
		/// IconParent and Name, so any later visibility change has to come after Init.
		/// </summary>
		public static ResultPVPDialog CreateFromDuel(ResultDialogData data, System.Action onNextTapped)
		{
            var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultPVPDialog;
            dlg.SetPVPResult(data);
            dlg.SetPVPOpponent(data);
            dlg.PlaySoundStinger(data.reward.Win);
            dlg.SetPVPRewards(data.reward);
            dlg.SetDropRewards(data.droppedItems);
            dlg.SetupButtons(data.reward.Win);
            dlg.SetupBragInput(data.reward.Win, Cmd_sendDefenseBragMail.Type.DEFAULT);
            // The share button appears only for a real PVP win, and the story is built from the
            // current consecutive win count.
            dlg.SetupShare(data.reward.Win && data.isRealPvp ? ShareAdapter.SharePvpWin(Env.play.rules.gameState.consecutiveWins) : null);
            dlg._onNextTapped = onNextTapped;
            dlg._pvpBragType = Cmd_sendDefenseBragMail.Type.DEFAULT;
            dlg.Init();
            return dlg;
        }

		/// <summary>
		/// Empty-cell attacks load a separate prefab, and SetPVPOpponent returns early for them, so
		/// the opponent fields keep their prefab contents.
		/// </summary>
		public static ResultPVPDialog CreateFromClanWar(ResultDialogData data, System.Action onNextTapped)
		{
			var dlg = ModalDialog.CreateFrom(data.attackedEmptyCell ? RESOURCE_CLAN_WAR_EMPTY_PATH : RESOURCE_PATH) as ResultPVPDialog;
			dlg.SetPVPResult(data);
			dlg.SetPVPOpponent(data);
			dlg.PlaySoundStinger(data.reward.Win);
			dlg.SetClanWarRewards(data.reward);
			dlg.SetDropRewards(data.droppedItems);
			dlg.SetupButtons(data.reward.Win);
			// Brag input is enabled only when the fight was won and the caller set needBrag.
			dlg.SetupBragInput(data.reward.Win && data.needBrag, Cmd_sendDefenseBragMail.Type.CLANWAR);
			dlg.SetupShare(data.attackedEmptyCell || !data.reward.Win ? null : ShareAdapter.ShareClanWarFightWin());
			dlg._onNextTapped = onNextTapped;
			dlg._pvpBragType = Cmd_sendDefenseBragMail.Type.CLANWAR;
			dlg.Init();

			// These changes come after Init on purpose, because Init would otherwise hide the
			// bundle again and re-show the icon and name.
			dlg.ClanWarBundle.SetActive(true);
			if (data.attackedEmptyCell)
			{
				dlg.IconParent.gameObject.SetActive(false);
			}

			if (dlg.Fight != null)
			{
				dlg.Fight.SetActive(!data.attackedEmptyCell);
			}
			if (dlg.EmptyCell != null)
			{
				dlg.EmptyCell.SetActive(data.attackedEmptyCell);
			}

			if (dlg.Name != null)
			{
				dlg.Name.gameObject.SetActive(false);
			}

			// The title is the localized clan label plus " : " and the enemy clan id; with no clan
			// state it ends at the colon.
			string clanTitle = Strings.GetString("LID_CLAN_SCREEN_TITLE") + " : ";
			if(Env.clan.rules.state != null)
			{
				clanTitle += Env.clan.rules.state.war.enemyClanId;
			}

			// Labels are found by GameObject name, so a label renamed in the prefab is skipped
			// without error.
			var labels = dlg.ClanWarBundle.transform.GetComponentsInChildren<LabelLocalization>();
			foreach (var label in labels)
			{
				if (label.name == "ClanTitle")
				{
					label.nonLocalizedText = clanTitle;
					label.label.color = Color.black;
				}
				if (label.name == "Name")
				{
					label.nonLocalizedText = Env.staticData.OpponentName;
				}
			}

			// On a loss, every child sprite named BG in the bundle is tinted red.
			if (!data.reward.Win)
			{
				var sprites = dlg.ClanWarBundle.transform.GetComponentsInChildren<UISprite>();
				foreach (var sprite in sprites)
				{
					if (sprite.name == "BG")
					{
						sprite.color = Color.red;
					}
				}
			}

			return dlg;
		}

		/// <summary>
		/// Fills the opponent panel: name, skin icon, the first assault and first sniper weapon,
		/// and the drone power.
		/// </summary>
		private void SetPVPOpponent(ResultDialogData data)
		{
			if (data.attackedEmptyCell)
			{
				return;
			}
			
			Name.nonLocalizedText = Env.staticData.OpponentName;

			// The skin falls back to the reference default when stats are missing or opponentSkin
			// is empty.
			string skinId = data.opponentStats == null || string.IsNullOrEmpty(data.opponentStats.opponentSkin) ? Env.play.reference.GetString("default_player_body_skin_id") : data.opponentStats.opponentSkin;
			PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>(skinId);
			if (!string.IsNullOrEmpty(skin.skinAsOpponentIconPrefab))
			{
				// A failed icon load is logged and swallowed, so the rest of the panel is still
				// filled.
				try
				{
					GameObject iconPrefab = Utils.LoadAndInstantiate(skin.skinAsOpponentIconPrefab);
					Utils.PlaceUnderAndApplyLayer(iconPrefab, PVPIconParent);
				}
				catch (System.Exception e)
				{
					Crittercism.Crittercism.LogHandledException(e);
				}
			}

			// Keeps the weapon refs of each type whose id is in the opponent's weapon list; only
			// the first match of each type is shown, with assault in slot 1 and sniper in slot 2.
			var assaultWeapons = (Env.play.reference.GetAll<PlayerWeaponRef>().FindAll(w => w.Get_type() == WeaponType.Assault && data.opponentStats.weapons.Contains(w.id)));
			var sniperWeapons = (Env.play.reference.GetAll<PlayerWeaponRef>().FindAll(w => w.Get_type() == WeaponType.Sniper && data.opponentStats.weapons.Contains(w.id)));
			if (assaultWeapons != null && assaultWeapons.Count > 0)
			{
				PlayerWeaponRef assaultWeapon = assaultWeapons[0];
				Weapon1Name.nonLocalizedText = Strings.GetString(assaultWeapon.lid);
				Weapon1Power.nonLocalizedText = UIUtil.ToShortString(data.opponentStats.assaultPower);
				Weapon1Stars.SetCount(assaultWeapon);
				UIUtil.InitItemIconWithStoreItem(Weapon1Icon,Env.play.GetStoreItemFor(assaultWeapon), null);
			}
			if (sniperWeapons != null && sniperWeapons.Count > 0)
			{
				PlayerWeaponRef sniperWeapon = sniperWeapons[0];
				Weapon2Name.nonLocalizedText = Strings.GetString(sniperWeapon.lid);
				Weapon2Power.nonLocalizedText = UIUtil.ToShortString(data.opponentStats.sniperPower);
				Weapon2Stars.SetCount(sniperWeapon);
				UIUtil.InitItemIconWithStoreItem(Weapon2Icon,Env.play.GetStoreItemFor(sniperWeapon), null);
			}

			// A drone counts only if stats, the drone and a non-empty drone id are all present.
			bool hasDrone = data.opponentStats != null && data.opponentStats.supportDrone != null && !string.IsNullOrEmpty(data.opponentStats.supportDrone.Id);
			noDrone.SetActive(!hasDrone);
			withDrone.SetActive(hasDrone);
			// The lose-stats object follows the fight result, not whether there is a drone.
			withDroneLoseStats.SetActive(!data.reward.Win);

			if(hasDrone)
			{
				var drone = Env.play.reference.Get<SupportDroneRef>(data.opponentStats.supportDrone.Id);
				// The shown power comes from the drone level reached at the opponent's drone XP.
				var droneLevel = Env.play.rules.GetUpgradableLevelForXP<SupportDroneLevelRef>(drone, data.opponentStats.supportDrone.Xp);
				DronePower.nonLocalizedText = UIUtil.ToShortString(droneLevel.power);
			}
		}

		private void SetPVPResult(ResultDialogData data)
		{
			ClaimButton.SetActive(true);
			Title.nonLocalizedText = !data.reward.Win ? Strings.GetString("LID_DEFEAT") : Strings.GetString("LID_VICTORY");
			// ResultWin and ResultLose are null-checked because a prefab may not contain them.
			if (ResultWin != null)
			{
				ResultWin.SetActive(data.reward.Win);
			}
			if (ResultLose != null)
			{
				ResultLose.SetActive(!data.reward.Win);
			}
		}
		
		/// <summary>
		/// Turns item ids into store refs. Weapon parts are a subset of the same list, so they
		/// appear in the general drop dialog and also get their own dialogs. Null input clears both
		/// lists, so no drop steps are queued.
		/// </summary>
		private void SetDropRewards(List<string> droppedItems)
		{
			if (droppedItems != null)
			{
				_droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>(i)).ToList();
				_droppedWeaponParts = _droppedItems.Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart()).ToList();
			}
			else
			{
				_droppedItems = null;
				_droppedWeaponParts = null;
			}
		}

		/// <summary>
		/// plateIndex is passed by ref through every CreatePlate call, so the plates fill
		/// RewardPlatePositions in order: positive currencies, then the vault-currency plate (vault
		/// plus supply), then victory points, then AP and win streak.
		/// </summary>
		private void SetPVPRewards(RewardData reward)
		{
			int plateIndex = 0;
			SetCurrenciesRewards(reward, ref plateIndex);

			var currencyPlate = RewardPlateAnimated.CreatePlate(ref plateIndex, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/CurrencyPVPResultRewardPlate", reward.ThirdCurrencyVault+reward.ThirdCurrencySupply).gameObject.GetComponent<CurrencyRewardPlateAnimated>();
			currencyPlate.currencyIcon.Init(Env.play.rules.GetCurrencyRules().GetVaultCurrency());

			RewardPlateAnimated.CreatePlate(ref plateIndex, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/VPPVPResultRewardPlate", reward.VictoryPoints);
			// True whenever the player data carries a non-empty current event name.
			bool isEventEnded = !string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentEventName);
			if (isEventEnded)
			{
				RewardPlateAnimated.CreatePlate(ref plateIndex, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/APPVPResultRewardPlate", reward.AP);
				int winStreak = Env.play.rules.gameState.consecutiveWins;
				// The streak plate needs at least two wins; with 3 wins it shows the localized
				// three-in-a-row text.
				if(winStreak > 1)
				{
					RewardPlateAnimated.CreatePlate(ref plateIndex, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/WinStreakPVPResultRewardPlate", Strings.GetStringFormat("LID_WINS_IN_A_ROW", winStreak));
				}
			}
		}

		/// <summary>
		/// Currencies with zero or negative amounts get no plate; for example, [gold 50, cash 0]
		/// makes a gold plate only.
		/// </summary>
		private void SetCurrenciesRewards(RewardData reward, ref int rewardPlates)
		{
			if (reward.currencies != null)
			{
				for (int i = 0; i < reward.currencies.Count; i++)
				{
					CurrencyAmount ca = reward.currencies[i];
					if (ca.amount <= 0)
					{
						continue;
					}

					var currencyPlate = RewardPlateAnimated.CreatePlate(ref rewardPlates, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/CurrencyPVPResultRewardPlate", ca.amount).GetComponent<CurrencyRewardPlateAnimated>();
					currencyPlate.currencyIcon.Init(ca.currencyId);
				}
			}
		}


		/// <summary>
		/// Clan-war layout: a victory-points plate only when points are positive, then the currency
		/// plates.
		/// </summary>
		private void SetClanWarRewards(RewardData reward)
		{
			int plateIndex = 0;
			if (reward.VictoryPoints > 0)
			{
				RewardPlateAnimated.CreatePlate(ref plateIndex, RewardPlatePositions, "GUI/Menu/Prefabs/PVP/VPPVPResultRewardPlate", reward.VictoryPoints);
			}
			SetCurrenciesRewards(reward, ref plateIndex);

			// Saves -1 on a loss or the trophy count on a win, which may be 0; a clan chat notice
			// is sent only when trophies are above 0.
			if(!reward.Win)
			{
				PlayerPrefs.SetInt("clan_war_trophies_reward", -1);
			}
			else
			{
				PlayerPrefs.SetInt("clan_war_trophies_reward", reward.Trophies);
				if(reward.Trophies > 0)
				{
					var msg = Strings.GetStringFormat("LID_CHAT_CLAN_TROPHIES", zenmetor.Telbeto.Telbeto.Instance.playerInfo.nickName, reward.Trophies);
					Env.chat.SendClanChatNotification(msg, true);
				}
			}

		}

		/// <summary>
		/// The story is stored only when the button exists. A null story hides the button, and the
		/// share step checks that the button is active.
		/// </summary>
		private void SetupShare(Story shareStory)
		{
			if(shareToFacebook != null)
			{
				shareToFacebook.gameObject.SetActive(shareStory != null);
				_shareStory = shareStory;
			}
		}

		private void SetupButtons(bool win)
		{
			LeaveLabel.nonLocalizedText = !win ? Strings.GetString("LID_LEAVE") : Strings.GetString("LID_CLAIM");
		}

		/// <summary>
		/// The instance is kept in _sound so OnLastDialogClosed can stop and dispose it; the sound
		/// system's Triple channel is also paused for 0.5.
		/// </summary>
		private void PlaySoundStinger(bool win)
		{
			_sound = SoundManager.SoundManager.Instance.GetEffectInstance(Env.play.reference.GetString(!win ? "sting_mission_failure" : "sting_mission_success"));
			_sound.Play();
			SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, SoundManager.AudioType.Triple);
		}
		
		private void SetupBragInput(bool bragEnabled, Cmd_sendDefenseBragMail.Type pvpType)
		{
			if(BragInput != null)
			{
				BragInput.SetupBragInput(bragEnabled, pvpType);
			}
		}

		/// <summary>
		/// Each call adds another OnFinish handler, so it should run once per dialog, as the
		/// factories do. It also resets visibility to the duel layout.
		/// </summary>
		public override void Init()
		{
			base.Init();
			_dialogsSeq.OnFinish += action => OnLastDialogClosed(); 

			ClanWarBundle.SetActive(false);
			IconParent.gameObject.SetActive(true);
			if (Name != null)
			{
				Name.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Taps are ignored while the sequence is running, so the follow-up steps are not queued
		/// twice.
		/// </summary>
		public void OnNextTapped()
		{
			if (_dialogsSeq.actionState == ActionState.Started)
			{
				return;
			}

			NextStep();
		}

		/// <summary>
		/// Queue order sets the order the player sees: brag, drops, weapon parts, share, trophies.
		/// The trophy step is added for every fight type.
		/// </summary>
		public void NextStep()
		{
			ShowBragIfNeeded();
			ShowDropsIfNeeded();
			ShowWeaponPartsDropIfNeeded();
			ShowShareDialogIfNeeded();
			ShowClanWarTrophies();
			_dialogsSeq.Start();
		}

		private void ShowShareDialogIfNeeded()
		{
			// Needs sharing allowed, the user's share preference and a visible share button.
			if (Env.fb.sharingAllowed && Env.fb.userSharePreference && shareToFacebook != null && shareToFacebook.gameObject.activeSelf)
			{
				var dialogClosedSignal = new ActionSignal();
				var actionCall = new ActionCall(() => 
					{
						// The signal fires whether or not sharing succeeded, so the sequence
						// always moves on; the analytics event is logged only on success.
						Env.fb.ShareWithDialog(_shareStory, success =>
							{
								if (success)
								{
									Env.gameAnalytics.SOC_FB_BRAG(BragType.Pvp);
								}
								dialogClosedSignal.FireSignal();
							});
					});

				_dialogsSeq.Add(actionCall);
				// The signal step holds the sequence until FireSignal runs in the callback above.
				_dialogsSeq.Add(dialogClosedSignal);
			}			
		}

		private void ShowClanWarTrophies()
		{
			var actionCall = new ActionCall(() =>
			{
				if(ScreensManager.Exists())
				{
					Env.clan.TryToShowClanWarTrophiesReward();
				}
			});
			_dialogsSeq.Add(actionCall);			
		}

		private void ShowBragIfNeeded()
		{
			// A selected input is submitted directly and queues nothing. Input left at the default
			// text opens a brag dialog. Any other typed text queues nothing.
			if (BragInput != null && BragInput.IsEnabled)
			{
				if (BragInput.WasSelected)
				{
					BragInput.Submit();
				}
				else if (string.Equals(BragInput.Input.value, BragInput.Input.defaultText)) //i.e. nothing typed
				{
					var dialogClosedSignal = new ActionSignal();
					var actionCall = new ActionCall(() => BragInputDialog.Create(dialogClosedSignal.FireSignal, _pvpBragType));
					_dialogsSeq.Add(actionCall);
					_dialogsSeq.Add(dialogClosedSignal);
				}
			}
		}
		
		private void ShowDropsIfNeeded()
		{
			if (_droppedItems != null && _droppedItems.Count > 0)
			{
				var dialogClosedSignal = new ActionSignal();
				var actionCall = new ActionCall(() => DropDialog.Create(_droppedItems, true, Strings.GetString("LID_DROP_TITLE"), dialogClosedSignal.FireSignal));
				
				_dialogsSeq.Add(actionCall);
				_dialogsSeq.Add(dialogClosedSignal);
			}			
		}
		
		/// <summary>
		/// Each pass takes and removes the head, so the list ends up empty and a later NextStep
		/// does not queue these parts again.
		/// </summary>
		private void ShowWeaponPartsDropIfNeeded()
		{
			if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0)
			{
				int count = _droppedWeaponParts.Count;
				for (int i = 0; i < count; i++)
				{
					StoreItemRef droppedWeaponPart = _droppedWeaponParts[0];
					_droppedWeaponParts.Remove(droppedWeaponPart);

					// The index is copied for the closure; with 3 parts the last-dialog flag
					// passed is false, false, true.
					int currentIndex = i;
					var dialogClosedSignal = new ActionSignal();
					var actionCall = new ActionCall(() => CraftPartRewardDialog.Create(droppedWeaponPart, currentIndex == count - 1, dialogClosedSignal.FireSignal));
					_dialogsSeq.Add(actionCall);
					_dialogsSeq.Add(dialogClosedSignal);
				}
			}
		}

		/// <summary>
		/// A wait modal covers the network flush; only after the flush completes is the dialog
		/// destroyed, the callback run and the sound released.
		/// </summary>
		private void OnLastDialogClosed()
		{
			if (!_lastDialogWasClosed)
			{
				_lastDialogWasClosed = true;
				DialogWait.ShowModal();
				Env.netflow.FlushOperationsQueue(() =>
				{
					DialogWait.HideModal();
					Destroy();
					LangUtils.InvokeEvent(_onNextTapped);

					if (_sound != null)
					{
						_sound.Stop ();
						_sound.Dispose ();
						_sound = null;
					}
				});
			}
		}
	}
}
