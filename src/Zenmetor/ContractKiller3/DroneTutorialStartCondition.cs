/*
 * Decides when the drone tutorial may begin. Init must run first, because the ingredient check
 * uses the recipe it stores. Each Update adds frame time while a screens manager exists and then
 * recomputes Succeed. Succeed can turn false again on a later frame.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DroneTutorialStartCondition
	{
		private const float MIN_TIME_IN_MENU = 2.0f;

		private bool _succeed = false;

		private float _timeInMenu = 0.0f;

		private Zenmetor.ContractKiller3.Model.CraftRecipeRef _recipe;

		public bool Succeed { get; private set; }

		public void Init()
		{
			_recipe = Env.play.rules.GetDroneTutorialStoreItemRef().craftRecipe;
		}

		public void Update()
		{
			UpdateTimeInMenu();

			Succeed = CanStart();
		}

		public void Destroy()
		{
			_recipe = null;
		}

		private void UpdateTimeInMenu()
		{
			if (HaveMenu())
			{
				_timeInMenu += Time.deltaTime;
			}
			else
			{
				// Leaving the menu resets the wait, so the time in menu must be continuous. With
				// 0.25-second frames, the 2.0 reached after eight frames fails and the 2.25
				// reached after nine passes.
				_timeInMenu = 0.0f;
			}
		}

		private bool CanStart()
		{
			if (TutorialProps.InProgress)
				return false;

			// This check comes before the later checks because they use ScreensManager.Instance.
			if (!HaveMenu())
				return false;

			if (!HaveEnoughTimeInMenu())
				return false;

			if (HaveAnyDialogs())
				return false;

			if (ScreenSwitchLocked())
				return false;

			if (OnCampaignScreenAndItAnimates())
				return false;

			if (!HaveEnoughPartsToCraft())
				return false;

			return true;
		}

		private bool HaveMenu()
		{
			return ScreensManager.Exists();
		}

		private bool HaveEnoughTimeInMenu()
		{
			return _timeInMenu > MIN_TIME_IN_MENU;
		}

		private bool ScreenSwitchLocked()
		{
			return !ScreensManager.Instance.IsSwitchEnabled;
		}

		private bool HaveAnyDialogs()
		{
			return Singleton.Instance.AreAnyDialogs();
		}

		private bool OnCampaignScreenAndItAnimates()
		{
			PVECampaignScreen screen = ScreensManager.Instance.GetCurrentScreen() as PVECampaignScreen;
			return (screen != null && screen.IsReorganizing);
		}

		private bool HaveEnoughPartsToCraft()
		{
			return Env.store.IsEnoughIngredients(_recipe);
		}
	}
}
