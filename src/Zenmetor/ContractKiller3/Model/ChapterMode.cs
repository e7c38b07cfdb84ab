/*
 * Chapter difficulty mode: normal or elite.
 */
using System;

namespace Zenmetor.ContractKiller3.Model
{
	[Serializable]
	public enum ChapterMode
	{
		Normal,
		Elite
	}
}
