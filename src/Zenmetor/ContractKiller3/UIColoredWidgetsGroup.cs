/*
 * Sets one color on every widget in an editor-assigned list. A null list is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{

public class UIColoredWidgetsGroup : MonoBehaviour {

	public List<UIWidget> widgetsGroup;

	public void SetColor(Color newColor)
	{
		if(widgetsGroup == null)
			return;

		for (var i = 0; i < widgetsGroup.Count; i++)
		{
			widgetsGroup[i].color = newColor;
		}
	}
}
}
