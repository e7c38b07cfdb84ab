/*
 * Base for the tutorial steps: it records which TutorialData.Step a step stands for, defaulting to
 * Interim for steps without their own, and gives subclasses helpers that show, hide, lock and
 * unlock HUD elements through hud.Elements. Skip requests are gated, so NeedToSkipToTheNextChapter
 * asks the subclass only after the step has started.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public abstract class TutorialStep : TutorialStepBase
	{
		/// <summary>
		/// The tutorial step from which buying all upgrades of a tier at once is offered: the one
		/// that opens the upgrades.
		/// </summary>
		public const TutorialData.Step BuyUpgradeAll = TutorialData.Step.After_Mission_003_WithUpgrade;

		private readonly TutorialData.Step _type;
		
		public TutorialStep() : this(TutorialData.Step.Interim)
		{
			
		}
		
		public TutorialStep(TutorialData.Step stepType)
		{
			_type = stepType;
			// _started belongs to the base class; starting it false keeps
			// NeedToSkipToTheNextChapter false until the step is marked started.
			_started = false;
		}	
	
		protected virtual bool IsNeedToSkipToTheNextChapter()
		{
			return false;
		}
		
		public virtual bool invokeTutorialRules
		{
			get { return true; }
		}

		public bool NeedToSkipToTheNextChapter()
		{
			return _started && IsNeedToSkipToTheNextChapter();	
		}
		
		public TutorialData.Step Type
		{
			get
			{
				return _type;
			}
		}
		
		protected void HideAll()
		{
			hud.Hands.Hide();
			hud.Arrow.Hide();
			hud.Message.HideImmediate();
			if(hud.Message != null) hud.Message.HideImmediate();
			// The blanket hide and lock come first so the per-item calls below override them:
			// medkit and mana stay hidden, while the health bar, its background and the weapon are
			// shown and usable.
			hud.Elements.SetAllVisible(false);
			hud.Elements.SetAllLocked(true);
			
			Hide(TutorialElements.ItemType.MedkitButton);
			Hide(TutorialElements.ItemType.ManaBar);
			ShowAndUnlock(TutorialElements.ItemType.HealthBar);
			ShowAndUnlock(TutorialElements.ItemType.HealthManaBarsBackground);
			ShowAndUnlock(TutorialElements.ItemType.Weapon);
		}
		
		protected void ShowAll()
		{
			hud.Hands.Hide();
			hud.Arrow.Hide();
			hud.Message.HideImmediate();
			if(hud.Message != null) hud.Message.HideImmediate();
			// Everything is shown and unlocked, except the medkit button and mana bar, which are
			// hidden again after the blanket call.
			hud.Elements.SetAllVisible(true);
			hud.Elements.SetAllLocked(false);
			
			Hide(TutorialElements.ItemType.MedkitButton);
			Hide(TutorialElements.ItemType.ManaBar);
		}

		protected void HideConsumables()
		{
			Hide(TutorialElements.ItemType.LawRocketButton);
			Hide(TutorialElements.ItemType.KnifeButon);
			Hide(TutorialElements.ItemType.StickyButon);
		}
		
		protected void HideCovers()
		{
			Hide(TutorialElements.ItemType.ChangeCoverLeft);
			Hide(TutorialElements.ItemType.ChangeCoverRight);
			Hide(TutorialElements.ItemType.ChangeCoverForward);
		}
		
		protected void HideScope()
		{
			Hide(TutorialElements.ItemType.ZoomButton);
		}
		
		protected void HideWeaponSwitch()
		{
			Hide(TutorialElements.ItemType.SwitchWeaponButton);
		}
		
		protected void Show(TutorialElements.ItemType itemType)
		{
			hud.Elements.SetVisible(itemType, true);
		}

		protected void Hide(TutorialElements.ItemType itemType)
		{
			hud.Elements.SetVisible(itemType, false);
		}
		
		/// <summary>
		/// Visibility and lock are separate states; Show alone leaves an element's lock as it was.
		/// </summary>
		protected void ShowAndUnlock(TutorialElements.ItemType itemType)
		{
			hud.Elements.SetVisible(itemType, true);
			hud.Elements.SetLocked(itemType, false);
		}
		
		protected void ShowAndLock(TutorialElements.ItemType itemType)
		{
			hud.Elements.SetVisible(itemType, true);
			hud.Elements.SetLocked(itemType, true);
		}
		
		protected void LockRotation()
		{
			// Rotation is locked by locking hud.TouchInput as a whole.
			hud.TouchInput.SetLocked(true);
		}

		protected void UnlockRotation()
		{
			hud.TouchInput.SetLocked(false);
		}
	}
}
