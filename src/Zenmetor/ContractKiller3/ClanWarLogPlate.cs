/*
 * Builds one clan war log entry from a battle log entry. Only the attack or the defense status
 * block is shown, depending on which side the clan was on. Create chooses the tap action from the
 * reference flag cktv_disabled. When the flag is set, a tap opens the enemy clan overview.
 * Otherwise the tap logs an analytics event and shows CktvLoader, which opens that overview
 * through its callback. Taps go through a connection check first.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ClanWarLogPlate : UnityEngine.MonoBehaviour
    {
	    public ClanWarLogPlateStatus attackStatus;
	    public ClanWarLogPlateStatus defenseStatus;

        System.Action _onTappedAction;

        public static ClanWarLogPlate Create(UnityEngine.Transform parent, ClanWarBattleLogEntry entry, UIScrollView scrollView)
        {
		    UnityEngine.GameObject prefab = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/ClanWarLogPlate");
		    Utils.PlaceUnderAndApplyLayer(prefab, parent);

		    ClanWarLogPlate plate = prefab.GetComponent<ClanWarLogPlate>();

            // A missing flag defaults to false, which selects the loader path.
            bool cktvDisabled = RefUtils.GetBoolOrDefault(Env.play.reference, "cktv_disabled", false);
            if (cktvDisabled)
            {
                plate.SetPlateTappedAction(() => 
                {
                    ClanOverviewDialog.Create(entry.enemyClan);
                });
            }
            else
            {
                plate.SetPlateTappedAction(delegate() 
                {
                    Env.gameAnalytics.cktv.AW__TV_CLICK(entry);
                    CktvLoader.ShowCktvLoader(entry, () => 
                    {
                        ClanOverviewDialog.Create(entry.enemyClan);
                    });
                });
            }
                    
            plate.Init(entry, scrollView);

		    return plate;
	    }

	    public void Init(ClanWarBattleLogEntry entry, UIScrollView scrollView)
	    {
            attackStatus.gameObject.SetActive(entry.isAttacker);
            defenseStatus.gameObject.SetActive(!entry.isAttacker);
		    // Both blocks are filled even though only one is shown.
		    attackStatus.Init(entry);
		    defenseStatus.Init(entry);
		    GetComponent<UIDragScrollView>().scrollView = scrollView;
	    }

        public void SetPlateTappedAction(System.Action tapAction)
        {
            _onTappedAction = tapAction;
        }

        public void OnPlateTapped()
        {
            if (_onTappedAction != null)
            {
                // The action runs through CheckConnectionAndInvoke rather than being called
                // directly. With no action set, a tap does nothing.
                Env.play.CheckConnectionAndInvoke(_onTappedAction);
            }
        }
    }
}
