/*
 * Shows the rules content of a PVP event or clan war season in an NGUI scroll view. Init or
 * InitClanWarSeason picks a prefab path and stores the event id, scroll view and grid. The event's
 * own rules prefab is used when set, otherwise a default path read from reference data. Each
 * OnEnable instantiates that prefab into the grid after clearing earlier content.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class RulesPage : MonoBehaviour
    {
        string _prefabPath;
        string _eventId;
        UIScrollView _scrollView;
        UIGrid _uiGrid;

        public void Init(Zenmetor.ContractKiller3.Model.PVPEventRef pvpEvent, bool clan, UIScrollView scrollView, UIGrid grid) {
            string defaultPrefab = Zenmetor.ContractKiller3.Model.RefUtils.GetString(Env.play.reference, "pvp_event_default_rules_dialog_content_path");
            string clanPrefab = !string.IsNullOrEmpty(pvpEvent.clan_rules_prefab) ? pvpEvent.clan_rules_prefab : defaultPrefab;
            string ffaPrefab = !string.IsNullOrEmpty(pvpEvent.rules_prefab) ? pvpEvent.rules_prefab : defaultPrefab;
            // The clan flag chooses clan_rules_prefab or rules_prefab, each falling back to the
            // default when null or empty.
            _prefabPath = !clan ? ffaPrefab : clanPrefab;
            _eventId = pvpEvent.id;
            _scrollView = scrollView;
            _uiGrid = grid;
        }

        public void InitClanWarSeason(Zenmetor.ContractKiller3.Model.ClanWarSeasonRef pvpEvent, UIScrollView scrollView, UIGrid grid) {
            string defaultPrefab = Zenmetor.ContractKiller3.Model.RefUtils.GetString(Env.play.reference, "pvp_event_default_rules_dialog_content_path");
            string clanPrefab = !string.IsNullOrEmpty(pvpEvent.rules_prefab) ? pvpEvent.rules_prefab : defaultPrefab;
            _prefabPath = clanPrefab;            
            _eventId = pvpEvent.id;
            _scrollView = scrollView;
            _uiGrid = grid;
        }

        void OnEnable() {          
            var content = Utils.LoadAndInstantiate(_prefabPath);
            _uiGrid.transform.DestroyChildren();
            // i advances only past the grid, because destroying a child at once shifts the next
            // one into index i; this removes every scroll view child except the grid.
            for (int i = 0; i < _scrollView.transform.childCount;) {
                var obj = _scrollView.transform.GetChild(i).gameObject;
                if (obj != _uiGrid.gameObject)
                    DestroyImmediate(obj);
                else
                    ++i;
            }
            content.transform.parent = _uiGrid.transform;
            content.transform.Reset();
            // The content gets the stored event id and the same scroll view, and its drag
            // component is pointed at that view so drags on the content scroll the page.
            content.GetComponent<PVPEventRulesDialogContent>().Init(_eventId, _scrollView);
            content.GetComponent<UIDragScrollView>().scrollView = _scrollView;
        }
    }
}
