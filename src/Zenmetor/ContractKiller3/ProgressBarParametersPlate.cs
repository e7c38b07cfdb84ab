/*
 * Keeps a grid of ProgressBarParameter rows in step with a provider's parameter count. Init
 * rebinds every existing row to the new provider, then Refresh creates rows from parameterPrefab
 * as needed, hides extra rows, refreshes the visible ones and repositions the grid.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class ProgressBarParametersPlate : MonoBehaviour {
        public string parameterPrefab;
        public UIGrid grid;

        private bool _showNewValue;
        private List<ProgressBarParameter> _parameters;

        private Transform _gridTr;

        private IUpgradeParametersInfoProvider _infoProvider;

        void Awake() {
            // The grid skips inactive rows, so rows hidden after a longer list leave no gaps.
            grid.hideInactive = true;
        }

        public void Init(IUpgradeParametersInfoProvider infoProvider, bool showNewValue) {
            _showNewValue = showNewValue;
            if(_gridTr == null) {
                _gridTr = grid.transform;
            }
            _infoProvider = infoProvider;
            // Existing rows are rebound here because Refresh calls Init only on the rows it
            // creates.
            if(_parameters != null) {                
                for(int i = 0; i < _parameters.Count; i++) {
                    var par = _parameters[i];
                    par.Init(_infoProvider, i, _showNewValue);
                }
            }
            Refresh();
        }

        void Refresh() {
            if(_infoProvider == null) {
                return;
            }
            int parametersAmount = _infoProvider.GetParametersCount();
            _parameters = _parameters ?? new List<ProgressBarParameter>(parametersAmount);
            _parameters.Capacity = Mathf.Max(parametersAmount, _parameters.Count);

            // The loop runs to the larger of the parameter count and the rows already made. With 3
            // rows and 5 parameters, rows 3 and 4 are created. With 5 rows and 3 parameters, rows
            // 3 and 4 are deactivated and kept for later.
            for(int i = 0, count = Mathf.Max(parametersAmount, _parameters.Count); i < count; i++) {
                // A row is added only when i equals the list length, so each new row lands at
                // index i.
                if(i == _parameters.Count) {
                    var bar = Utils.LoadAndInstantiate(parameterPrefab).GetComponent<ProgressBarParameter>();
                    Utils.PlaceUnderAndApplyLayer(bar.gameObject, _gridTr);
                    bar.Init(_infoProvider, i, _showNewValue);
                    _parameters.Add(bar);
                }

                bool isActive = i < parametersAmount;
                _parameters[i].gameObject.SetActive(isActive);
                if(isActive) {
                    _parameters[i].Refresh();
                }
            }
            grid.Reposition();
        }
	}
}
