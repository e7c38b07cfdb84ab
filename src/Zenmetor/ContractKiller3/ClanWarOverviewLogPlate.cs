/*
 * Displays one clan war battle log entry and decides what tapping it does.
 */
using System;
using UnityEngine;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarOverviewLogPlate : MonoBehaviour 
    {
        /// <summary>
        /// Loads the prefab, places it under the parent and initialises it in one step.
        /// </summary>
        public static ClanWarOverviewLogPlate Create(Transform parent, ClanWarBattleLogEntry entry, UIScrollView scrollView)
        {            
            GameObject plateGo = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Clan/ClanWarOverviewLogPlate");
            Utils.PlaceUnderAndApplyLayer(plateGo, parent);

            var plate = plateGo.GetComponent<ClanWarOverviewLogPlate>();
            plate.Init(entry, scrollView);
            return plate;
        }
        public ClanWarLogPlateStatus attackStatus;
        public ClanWarLogPlateStatus defenseStatus;

        Action _onTappedAction;
        
        public void Init(ClanWarBattleLogEntry entry, UIScrollView scrollView)
        {
		    // Only the status for the entry's side is visible, though both are initialised.
		    attackStatus.gameObject.SetActive(entry.isAttacker);
		    defenseStatus.gameObject.SetActive(!entry.isAttacker);

            attackStatus.Init(entry);
            defenseStatus.Init(entry);

            // Lets drags on the plate scroll the given list.
            GetComponent<UIDragScrollView>().scrollView = scrollView;

            // When the reference flag "cktv_disabled" is true (false if absent), a tap opens the
            // enemy clan overview; otherwise it logs a click event and shows the CktvLoader,
            // passing the overview opening to it as a callback.
            bool showHq= RefUtils.GetBoolOrDefault(Env.play.reference, "cktv_disabled", false);
            if (showHq)
            {
                _onTappedAction = () => ClanOverviewDialog.Create(entry.enemyClan);

            }
            else {
                _onTappedAction = () =>
               {
                   Env.gameAnalytics.cktv.AW__TV_CLICK(entry);
                   CktvLoader.ShowCktvLoader(entry,
                       () =>
                          ClanOverviewDialog.Create(entry.enemyClan));

               };

            }
        }

        public void OnPlateTapped()
        {
            // Taps do nothing before Init; otherwise the action runs through
            // CheckConnectionAndInvoke.
            if (_onTappedAction != null) 
                Env.play.CheckConnectionAndInvoke(_onTappedAction);
        }
    }
}
