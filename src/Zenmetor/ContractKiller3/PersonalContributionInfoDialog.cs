/*
 * A modal dialog shows the player's contribution XP and current level, plus one plate that pages
 * through contribution levels. Init writes the summary message and opens the plate on a starting
 * level. The prev and next buttons call InitLevelPlate with the level one below or above
 * _currentLevel. InitLevelPlate ignores levels outside the range 1 to max, so _currentLevel and
 * the buttons change only on a valid page.
 */
namespace Zenmetor.ContractKiller3 {
	
	public class PersonalContributionInfoDialog : ModalDialogContent {
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PersonalContributionInfoDialog";
		public LabelLocalization firstMessageLabel;
		public PersonalContributionLevelInfoPlate infoPlate;
		public UnityEngine.GameObject prevButton;
		public UnityEngine.GameObject nextButton;
		
		private int _currentLevel;
		
		public PersonalContributionInfoDialog() {
		}
		
		public override bool IsScaleAnimationEnabled() {
			return false;
		}
		
		public static PersonalContributionInfoDialog Create() {
			PersonalContributionInfoDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PersonalContributionInfoDialog;
			dialog.Init();
			return dialog;
		}
		
		public override void Init() {
			base.Init();
			long contributionPoints = Env.play.rules.GetPersonalRules().GetContributionXP();
			Zenmetor.ContractKiller3.Model.PersonalContributionLevelRef refCurrentLevel = Env.play.rules.GetPersonalRules().GetContributionLevelRef();
			firstMessageLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_PERSONAL_CONTRIBUTION_INFO_MESSAGE", contributionPoints.ToString("n0"), refCurrentLevel.level);
			// A current level whose xp_req is 0 or less opens the plate on level 1 instead of that
			// level.
			InitLevelPlate(refCurrentLevel.xp_req > 0 ? refCurrentLevel.level : 1);
		}
		
		private void InitLevelPlate(int level) {
			Zenmetor.ContractKiller3.Model.PersonalContributionLevelRef maxLevelRef = Env.play.rules.GetPersonalRules().GetMaxLevelRef();
			// Leaves _currentLevel and the buttons as they were, so a tap past either end does
			// nothing.
			if (level > maxLevelRef.level || level < 1) {
				return;
			}
			_currentLevel = level;
			// With a max level of 10, level 1 hides prev, level 10 hides next, and levels 2 to 9
			// show both.
			prevButton.SetActive(_currentLevel > 1);
			nextButton.SetActive(_currentLevel < maxLevelRef.level);
			// The level number itself is the index into the level collection.
			Zenmetor.ContractKiller3.Model.PersonalContributionLevelRef levelRef = Env.play.rules.GetPersonalRules().GetContributionLevelRefs()[_currentLevel];
			infoPlate.Init(levelRef);
		}

		public void OnCloseTapped() {
			Destroy();
		}
		
		public void OnNextTapped() {
			InitLevelPlate(_currentLevel + 1);
		}
		
		public void OnPrevTapped() {
			InitLevelPlate(_currentLevel - 1);
		}
	}
}
