/*
 * Shows a level-up modal. Create picks a cutscene for the equipped body skin and places it under
 * animatedObject. It also fills the level labels, lays out animated currency reward plates and
 * computes the health gain, then calls Init. Init moves animatedObject to the named layer and
 * hides the blur parent's shadow; DestroyContent shows it again. The Start coroutine may move
 * post-processing onto the dialog's camera. Over two frames it then starts the level-up animation
 * paused, plays the cutscene, resumes, and plays the level-up sound. OnContinueTapped destroys the
 * dialog and then invokes the callback once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.SoundManager;
using Zenmetor.UIAnimation;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3
{
	public class LevelUpDialog : ModalDialogContent
	{
		private const string CUTSCENE_TAG = "level_up";
		private const string PREFAB_PATH = "GUI/Menu/Prefabs/LevelUpDialog";
		private const string REWARD_PLATE_PREFAB_PATH = "GUI/Menu/Prefabs/LevelUpRewardPlate";

		public GameObject animatedObject;
		public List<Transform> OneRewardPlatesPositions = new List<Transform>();
		public List<Transform> TwoRewardPlatesPositions = new List<Transform>();
		public List<Transform> ThreeRewardPlatesPositions = new List<Transform>();
		public string layerName;
		public PostProcessConfiguration postProcessConfiguration;
		public PostProcessConfiguration sharedConfigurationPreset;

		public LabelLocalization LevelPrevLabel;
		public LabelLocalization LevelNewLabel;
		public GameObject RewardsBlock;
		public UIAnimationAutoPlay LevelUpAnimation;
		public LabelLocalization HealthRewardText;

		public string levelUpSoundId = "level_up";
		/// <summary>
		/// Found once in Init; its Shadow is hidden while the dialog is open and shown again in
		/// DestroyContent.
		/// </summary>
		private ModalDialogsParentWithBlur _parent;
		private Action _onContinue;
		private GameObject _cutscene;

		public static LevelUpDialog Create(int level, RewardRef reward, Action onContinue)
		{
			// The settings tag comes from the equipped skin's cutscene entry whose type tag equals
			// CUTSCENE_TAG. A random optional asset with that tag then supplies the cutscene
			// prefab path.
			string cutsceneGroupTag = Env.play.reference.Get<PlayerBodySkinRef>(Env.play.rules.gameState.Inventory.GetEquippedBodySkin()).cutscenesMap
				.Find(cs => string.Equals(cs.type_tag, CUTSCENE_TAG)).settings_tag;

			string cutScenePath = Env.play.GetAvailableOptionalAssetsByTag(cutsceneGroupTag).GetRandom().path;

			LevelUpDialog dialog = ModalDialog.CreateFrom(PREFAB_PATH) as LevelUpDialog;
			GameObject cutsceneGO = Utils.LoadAndInstantiate(cutScenePath);
			Utils.PlaceUnder(cutsceneGO, dialog.animatedObject.transform);
			dialog._cutscene = cutsceneGO;

			// Level 5, for example, shows 4 as the previous level and 5 as the new one.
			dialog.LevelPrevLabel.nonLocalizedText = (level - 1).ToString();
			dialog.LevelNewLabel.nonLocalizedText = level.ToString();

			int rewardsCount = reward.currencies != null ? reward.currencies.Count : 0;

			if (rewardsCount > 0)
			{
				List<Transform> transforms = null;
				// Position lists exist for one, two or three rewards only; any other count matches
				// no case and leaves transforms null.
				switch (rewardsCount)
				{
					case 1:
						transforms = dialog.OneRewardPlatesPositions;
						break;
					case 2:
						transforms = dialog.TwoRewardPlatesPositions;
						break;
					case 3:
						transforms = dialog.ThreeRewardPlatesPositions;
						break;
				}

				if (rewardsCount > 0)
				{
					// The same offset is passed by reference to every CreatePlate call in the
					// loop.
					int offset = 0;

					for (int cur = 0; cur < reward.currencies.Count; cur++)
					{
						CurrencyAmount currencyAmount = reward.currencies[cur];
						var currencyPlate = RewardPlate.CreatePlate(ref offset, transforms, REWARD_PLATE_PREFAB_PATH, currencyAmount.amount).GetComponent<CurrencyRewardPlate>();
						currencyPlate.currencyIcon.Init(currencyAmount.currencyId, "big");
					}
				}

				// scale animate
				foreach (Transform transform in transforms)
				{
					// Each position in the chosen list scales from 2 down to 1 and fades alpha
					// from 0 to 1, children included. Both use the same timing arguments and
					// circular-out easing.
					transform.gameObject.AddComponent<UIAnimationScaleAbsolute>().Setup(2, 1, 0, 0.4f, Interpolators.EasingType.CircularOut).Play();
					// alpha animate
					UIAnimationAlpha stateAlpha = transform.gameObject.AddComponent<UIAnimationAlpha>();
					stateAlpha.Setup(0, 1, 0, 0.4f, Interpolators.EasingType.CircularOut);
					stateAlpha.animateChildren = true;
					stateAlpha.Play();
				}
			}

			if (dialog.HealthRewardText != null)
			{
				List<PlayerLevelRef> levels = Env.play.reference.GetAll<PlayerLevelRef>();
				PlayerLevelRef levelRef = levels.Find(l => l.level_index == level);
				PlayerLevelRef prevLevelRef = levels.Find(l => l.level_index == level - 1);
				// The gain is this level's level_health minus the previous level's. For example,
				// 120 and 100 give "+20". Entries for both level and level - 1 must exist.
				dialog.HealthRewardText.nonLocalizedText = string.Format("+{0}", (levelRef.level_health - prevLevelRef.level_health).ToShortString());
			}
			Env.gameAnalytics.NAV__NAVIGATION(CUTSCENE_TAG);

			dialog._onContinue = onContinue;
			dialog.Init();
			return dialog;
		}

		protected virtual IEnumerator Start()
		{
			// Prefixes the localized level word to the label's current text, which Create set to
			// the new level number.
			LevelNewLabel.nonLocalizedText = Strings.GetString("LID_LEVEL") + " " + LevelNewLabel.label.text;

			GraphicsQuality.PostProcessQuality quality = Env.qualitySettings.Quality.currentQuality.postFX;

			bool fxEnabled = !(quality == GraphicsQuality.PostProcessQuality.None);

			// Post-processing is moved only when quality is not None and the manager, both
			// configurations and a child camera all exist.
			if (fxEnabled)
			{
				PostProcessManager manager = Object.FindObjectOfType<PostProcessManager>();
				if (manager != null && postProcessConfiguration != null && sharedConfigurationPreset != null)
				{
					Camera cam = GetComponentInChildren<Camera>();
					if (cam != null)
					{
						manager.transform.parent = cam.transform;

						postProcessConfiguration.SharedConfiguration = sharedConfigurationPreset;

						// A copy of postProcessConfiguration, made after the shared preset is
						// assigned, becomes both the default and the current configuration.
						PostProcessConfiguration configuration = (Instantiate(postProcessConfiguration.gameObject) as GameObject).GetComponent<PostProcessConfiguration>();

						// One depth above the dialog camera, so the post-process camera renders
						// after it.
						manager.camera.depth = cam.depth + 1;
						manager.AttachCameraToPostProcess(cam);

						manager.defaultConfiguration = configuration;
						manager.CurrentConfiguration = configuration;

						manager.enabled = true;

						// The player camera is turned off while the effect is attached to the
						// dialog camera.
						GameplayController.PlayerController.PlayerCameraController.Camera.gameObject.SetActive(false);
					}
				}
			}

			yield return YieldWaiters.WaitForEndOfFrame;

			// When the longest collected animation finishes, the rewards block is shown.
			LevelUpAnimation.collectedAnimations.GetLongest().onFinish = () => RewardsBlock.SetActive(true);
			// Play followed by Pause holds the animation at its start until Resume, one frame
			// after the cutscene starts.
			LevelUpAnimation.Play();
			LevelUpAnimation.Pause();

			_cutscene.GetComponent<UIAnimationAutoPlay>().Play();

			if (_cutscene.GetComponent<UIAnimationSound>() != null)
			{
				_cutscene.GetComponent<UIAnimationSound>().Play();
			}

			yield return YieldWaiters.WaitForEndOfFrame;

			LevelUpAnimation.Resume();

			if (!string.IsNullOrEmpty(levelUpSoundId))
			{
				EmotionMusic musicObject = FindObjectOfType<EmotionMusic>();

				if (musicObject != null)
				{
					// Destroys the EmotionMusic component itself, not its GameObject, before the
					// level-up sound plays.
					Destroy(musicObject);
				}

				using (ISoundEffect effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect(levelUpSoundId))
				{
					effect.Play();
				}
			}
		}

		public override void Init()
		{
			base.Init();

			Utils.SetObjectLayer(animatedObject, LayerMask.NameToLayer(layerName));
			_parent = FindObjectOfType<ModalDialogsParentWithBlur>();
			SetParent(false);
		}

		public void OnContinueTapped()
		{
			// Destroy runs before the callback, and the field is cleared so the callback cannot
			// run a second time.
			Destroy();
			LangUtils.InvokeEvent(_onContinue);
			_onContinue = null;
		}

		public override void DestroyContent()
		{
			// enable
			SetParent(true);

			base.DestroyContent();
		}

		private void SetParent(bool enabled)
		{
			if (_parent != null)
			{
				_parent.Shadow.SetActive(enabled);
			}
		}
	}
}
