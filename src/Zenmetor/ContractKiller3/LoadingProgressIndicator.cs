using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A line of the loading screen that shows one kind of progress data, named by DataTypeName
	/// (ProgressData_Message shows its message, ProgressData_Pack the packs being loaded).
	/// </summary>
	public class LoadingProgressIndicator : MonoBehaviour
	{
		public string DataTypeName = typeof(ProgressData_Message).Name;
		public LabelLocalization Label;

		public Type DataType
		{
			get { return typeof(ProgressData).Assembly.GetType(typeof(ProgressData).Namespace + "." + DataTypeName); }
		}

		public void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public void SetProgress(ProgressData data)
		{
			var message = data as ProgressData_Message;
			var packs = data as ProgressData_Pack;
			if (message != null)
			{
				Label.nonLocalizedText = message.Message;
			}
			else if (packs != null)
			{
				Label.nonLocalizedText = string.Join(", ", packs.PacksToLoad.ToArray());
			}
		}
	}
}
