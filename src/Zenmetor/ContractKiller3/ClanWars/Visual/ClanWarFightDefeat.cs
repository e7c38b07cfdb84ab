/*
 * Shows the defeat dialog for a clan-war fight. Its go-to button closes the dialog and, when the
 * scene has no object named "ClanWarsPage", switches to the clans screen and selects its clan-wars
 * tab.
 */
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class ClanWarFightDefeat : ModalDialogContent
	{
		private const string CLAN_WAR_FIGHT_DEFEAT_PREFAB = "ClanWars/Prefabs/ClanWarFightDefeat";

		public static ClanWarFightDefeat Create()
		{
			var rslt = ModalDialog.CreateFrom(CLAN_WAR_FIGHT_DEFEAT_PREFAB) as ClanWarFightDefeat;
			rslt.Init();

			return rslt;
		}
		
		public void CloseDialog()
		{
			Destroy();
		}
		
		/// <summary>
		/// Inside the callback it selects the first active tab whose name contains
		/// "ClanWarsPageButton". If the "Main/Tabs" child is missing, it does nothing.
		/// </summary>
		public void GoToTapped()
		{
			CloseDialog();
			
			var clanWarsPageTransform = UnityEngine.GameObject.Find("ClanWarsPage");
			if (clanWarsPageTransform == null)
			{
            	ScreensManager.Instance.SwitchTo<ClansScreen>(null, clansScreen =>
				{
					var tabsTransform = clansScreen.transform.FindChild("Main/Tabs");
					if(tabsTransform != null)
					{
						var tabControl = tabsTransform.GetComponent<NGUIControlsLibrary.TabControl>();
						foreach (var tabButton in tabControl.Items)
						{
							if (!tabButton.gameObject.activeSelf)//skip disabled tabs like infection.
								continue;
							if (tabButton.name.IndexOf("ClanWarsPageButton") != -1)
							{
								tabControl.SelectedItem = tabButton;
								break;
							}
						}
					}
				});
			}
		}
		
		public void OnDestroy()
		{
	
		}
	}
}
