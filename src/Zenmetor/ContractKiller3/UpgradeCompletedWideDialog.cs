using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells the player that a base upgrade has finished, with one row for each parameter that
	/// changed: its name, the value before and the value now.
	/// </summary>
	public class UpgradeCompletedWideDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/UpgradeCompletedWideDialog";

		public class UpgradedParameter
		{
			public string p_name;
			public long p_val_curr;
			public long p_val_last;
		}

		public UIGrid Grid;
		// A row holds three labels: the name, the last value and the current value.
		public GameObject RowTemplate;

		public static UpgradeCompletedWideDialog Create(List<UpgradedParameter> parameters)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedWideDialog;
			foreach (var parameter in parameters)
			{
				var row = (GameObject)Object.Instantiate(dialog.RowTemplate);
				Utils.PlaceUnderAndApplyLayer(row, dialog.Grid.transform);
				row.SetActive(true);
				var labels = row.GetComponentsInChildren<LabelLocalization>(true);
				labels[0].nonLocalizedText = parameter.p_name;
				labels[1].nonLocalizedText = parameter.p_val_last.ToString();
				labels[2].nonLocalizedText = parameter.p_val_curr.ToString();
			}
			dialog.Grid.Reposition();
			dialog.Init();
			return dialog;
		}

		public void OnContinueTapped()
		{
			Destroy();
		}
	}
}
