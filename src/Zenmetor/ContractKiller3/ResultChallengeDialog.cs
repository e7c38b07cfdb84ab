/*
 * Shows the result of a challenge, either an attack or a defense, then leads through a chain of
 * follow-up dialogs. Only one instance is tracked, in the static _dialog. Defense push packets
 * that arrive while it is open are queued and handled one at a time after it closes. An attack win
 * opens brag input, then the drop dialog, then one dialog per weapon part, then
 * OnLastDialogClosed. An attack loss skips the brag step, and a defense goes straight to
 * OnLastDialogClosed. OnLastDialogClosed flushes pending operations, saves the notification
 * toggle, closes the dialog, runs the caller's callback, stops the stinger, clears _dialog and
 * processes the next queued packet.
 */
namespace Zenmetor.ContractKiller3 {
	using Zenmetor.StringInterning;
	using Zenmetor.Localization;
	using zenmetor.Telbeto;
	using Zenmetor.ContractKiller3.Game.Server;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.JSON;
	using System.Linq;
	using System.Collections.Generic;
	using System.Text;
	using System;
	
	public class ResultChallengeDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultChallengeDialog";
		
		public List<UnityEngine.Transform> RewardPlatePositions = new List<UnityEngine.Transform>();
		public UnityEngine.GameObject GOAttack;
		public UnityEngine.GameObject GODefend;
		public LabelLocalization OpponentNameOnAttackLabel;
		public LabelLocalization OpponentNameOnDefendLabel;
		public UnityEngine.GameObject WinBlock;
		public UnityEngine.GameObject LoseBlock;
		public UnityEngine.GameObject RevengeButton;
		public UIToggle SettingsToggle;
		public UnityEngine.GameObject RewardBlock;
		public UnityEngine.Transform IconParent;
		
		private Action _onNextTapped;
		private List<Zenmetor.ContractKiller3.Model.StoreItemRef> _droppedItems;
		private List<Zenmetor.ContractKiller3.Model.StoreItemRef> _droppedWeaponParts;
		private Zenmetor.SoundManager.ISoundEffectInstance _sound;
		private bool _attack;
		private bool _win;
		private string _opponentName;
		private string _mailId;
		
		public ResultChallengeDialog() {
		}
		
		/// <summary>
		/// Non-null while a result dialog is open; Create(packet) uses it to decide between opening
		/// and queueing.
		/// </summary>
		private static ResultChallengeDialog _dialog = null;
		/// <summary>
		/// Defense packets waiting for the current dialog to close, handled in arrival order.
		/// </summary>
		private static Queue<Zenmetor.ContractKiller3.Game.Server.ServerPushPacket> _challengeNotifications = new Queue<Zenmetor.ContractKiller3.Game.Server.ServerPushPacket>();
		
		public static ResultChallengeDialog Create(RewardData reward, bool attack, string opponentName, string mailId, List<string> droppedItems, string opponentSkinId, System.Action onNextTapped) {
			// _dialog is assigned before setup, so packets arriving from here on are queued.
			_dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultChallengeDialog;
			_dialog.SetResult(reward, attack, opponentName, opponentSkinId);
			_dialog.PlaySoundStinger(reward.Win);
			_dialog.SetDropRewards(droppedItems);
			_dialog._mailId = mailId;
			_dialog._onNextTapped = onNextTapped;
			_dialog.Init();
			return _dialog;
		}
		
		public static ResultChallengeDialog Create(ServerPushPacket packet) {
			if (_dialog == null) {
				// A defense push builds a defense result with no victory points, no drops and no
				// callback, so the reward block stays hidden and Next goes straight to closing.
				var body = JSONCodec.Decode<ChallengeDefensePushBody>(packet.body, "Zenmetor.ContractKiller3.Game.Server.");
				var reward = new RewardData();
				reward.Win = body.hadWin;
				reward.VictoryPoints = 0;
				return Create(reward, false, packet.fromPlayerInfo.nickName, body.mailId, null, body.opponentSkinId, null);
			}
			// Returns null when queued, so callers must allow for no dialog.
			_challengeNotifications.Enqueue(packet);
			return null;
		}
		
		private void SetResult(RewardData reward, bool attack, string opponentName, string opponentSkinId) {
			_attack = attack;
			_win = reward.Win;
			_opponentName = opponentName;
			OpponentNameOnAttackLabel.nonLocalizedText = opponentName;
			OpponentNameOnDefendLabel.nonLocalizedText = opponentName;
			// Revenge is offered only after losing a defense.
			RevengeButton.SetActive(!_attack && !_win);
			GOAttack.SetActive(attack);
			GODefend.SetActive(!attack);
			WinBlock.SetActive(_win);
			LoseBlock.SetActive(!_win);
			RewardBlock.SetActive(reward.VictoryPoints > 0);
			if (reward.VictoryPoints > 0) {
				int index = 0;
				// index starts at 0, so the victory point plate goes to the first position.
				RewardPlateAnimated.CreatePlate(ref index, RewardPlatePositions, "GUI/Menu/Prefabs/VPResultRewardPlate", reward.VictoryPoints);
			}
			// An empty or null skin id falls back to the default player body skin from reference
			// data.
			var skinId = string.IsNullOrEmpty(opponentSkinId) ? RefUtils.GetString(Env.play.reference, "default_player_body_skin_id") : opponentSkinId;
			PlayerBodySkinRef skin = Env.play.reference.Get<PlayerBodySkinRef>(skinId);
			if (!string.IsNullOrEmpty(skin.skinAsOpponentIconPrefab)) {
				// A failure to load the icon is logged and the dialog carries on without it.
				try {
					UnityEngine.GameObject opponentIcon = Utils.LoadAndInstantiate(skin.skinAsOpponentIconPrefab);
					Utils.PlaceUnderAndApplyLayer(opponentIcon, IconParent);
				} catch(Exception ex) {
					Zenmetor.Crittercism.Crittercism.LogHandledException(ex);
				}
			}
			// The toggle is inverted: checked means notifications are off; OnLastDialogClosed
			// writes it back the same way.
			SettingsToggle.value = !Env.play.IsChallengeNotificationsEnabled();
		}
		
		private void SetDropRewards(List<string> droppedItems) {
			if (droppedItems != null) {
				_droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>(i)).ToList();
				// Weapon parts stay in _droppedItems too, so they appear in the drop dialog and
				// again in their own part dialogs.
				_droppedWeaponParts = _droppedItems.Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart()).ToList();
				return;
			}
			
			_droppedItems = null;
			_droppedWeaponParts = null;
		}
		
		private void PlaySoundStinger(bool win) {
			_sound = Zenmetor.SoundManager.SoundManager.Instance.GetEffectInstance(RefUtils.GetString(Env.play.reference, 
				win ? "sting_mission_success" : "sting_mission_failure"));
			_sound.Play();
			Zenmetor.SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, Zenmetor.SoundManager.AudioType.MUSIC);
		}

		public void OnNextTapped() {
			if (_attack) {
				if (_win) {
					// ShowDropsIfNeeded runs as the continuation after the brag dialog.
					BragInputDialog.Create(ShowDropsIfNeeded, Cmd_sendDefenseBragMail.Type.CHALLENGE);
				} else {
					ShowDropsIfNeeded();
				}
			} else {
				OnLastDialogClosed();
			}
		}
		
		public void OnRevengeTapped() {
			if (!_attack) {
				// Choosing revenge drops every queued defense notification.
				_challengeNotifications.Clear();
				var nicknames = new List<string> {_opponentName};
				zenmetor.Telbeto.Telbeto.Instance.SearchForPlayers(zenmetor.Telbeto.PlayerCredentialType.NICKNAME, nicknames, 1, OnSearchResponse, 60);
			} else {
				RevengeButton.SetActive(false);
			}
		}
		
		private void OnSearchResponse(SearchForPlayersMessage message) {
			// Opens the profile of the first player found and passes the mail id on for revenge;
			// an incomplete or empty search shows a warning with the nickname.
			if (message.complete && message.response.players.Count > 0) {
				var profileDialog = PlayerProfileDialog.Create(message.response.players[0]);
				profileDialog.SetupRevengeMailId(_mailId);
			} else {
				var text = Strings.GetStringFormat("LID_PLAYER_WITH NICKNAME_NOT FOUND", _opponentName);
				GirlStandardDialog.Create(Strings.GetString("LID_WARNING"), text, Strings.GetString("LID_OK"), () => {}, string.Empty);
			}
			// Closes in both branches without running OnLastDialogClosed, so its steps, the toggle
			// save and the callback among them, do not happen on this path.
			Destroy();
		}

		private void ShowDropsIfNeeded() {
			if (_droppedItems != null && _droppedItems.Count > 0) {
				DropDialog.Create(_droppedItems, true, Strings.GetString("LID_DROP_TITLE"), () => ShowWeaponPartsDropIfNeeded());
			} else {
				ShowWeaponPartsDropIfNeeded();
			}
		}
		
		private void ShowWeaponPartsDropIfNeeded() {
			if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0) {
				// With three parts, the first two dialogs get false and the third gets true,
				// because the count after removal is 0 only for the last one.
				var part = _droppedWeaponParts.First();
				_droppedWeaponParts.Remove(part);
				CraftPartRewardDialog.Create(part, _droppedWeaponParts.Count == 0, () => ShowWeaponPartsDropIfNeeded());
			} else {
				OnLastDialogClosed();
			}
		}
		
		private void OnLastDialogClosed() {
			DialogWait.ShowModal();
			// Everything below waits until queued operations flush, with the wait dialog blocking
			// input meanwhile.
			Env.netflow.FlushOperationsQueue(() => {
				Env.play.SetChallengeNotifications(!SettingsToggle.value);
				DialogWait.HideModal();
				Destroy();
				LangUtils.InvokeEvent(_onNextTapped);
				if (_sound != null) {
					_sound.Stop();
					_sound.Dispose();
					_sound = null;
				}

				// Cleared before dequeueing, so a Create(packet) that follows opens a new dialog
				// instead of queueing the packet again.
				_dialog = null;
				if (_challengeNotifications.Count > 0) {
					var packet = _challengeNotifications.Dequeue();
					Env.play.ProcessChallengePush(packet);
				}
			});
		}
	}
}
