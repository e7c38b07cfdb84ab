/*
 * Shows the victory dialog for a clan-war fight. The message is built from a localized format with
 * the number of trophies won, and the go-to button leads to the clan-wars tab the same way the
 * defeat dialog's does.
 */
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class ClanWarFightVictory : ModalDialogContent
	{
		private const string CLAN_WAR_FIGHT_VICTORY_PREFAB = "ClanWars/Prefabs/ClanWarFightVictory";
		
		public LabelLocalization Message;

		public static ClanWarFightVictory Create(int trophies)
		{
			var rslt = ModalDialog.CreateFrom(CLAN_WAR_FIGHT_VICTORY_PREFAB) as ClanWarFightVictory;
			rslt.Init();
			rslt.SetData(trophies);

			return rslt;
		}
		
		public void CloseDialog()
		{
			Destroy();
		}
		
		/// <summary>
		/// Puts the trophy count into the "LID_WON_TROPHIES_AMOUNT" format and shows the result
		/// without further localization.
		/// </summary>
		private void SetData(int trophies)
		{
			string ownerName =  Strings.GetStringFormat("LID_WON_TROPHIES_AMOUNT", trophies);
			this.Message.nonLocalizedText = ownerName;		
		}
		
		/// <summary>
		/// Closes first. When no "ClanWarsPage" object exists, it switches to the clans screen and,
		/// once it is ready, selects the first active tab whose name contains "ClanWarsPageButton".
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
