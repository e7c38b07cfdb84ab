using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	// key of dictionaries is a string in format "x,y" where x and y are coordinates of cell being changed
	[Serializable]
	public class ClanBaseSetupUpdateBody
	{
		/// <summary>
		/// Keys are "x,y" cell coordinates, for example "3,5"; values are the new occupant of that
		/// cell.
		/// </summary>
		public Dictionary<string, string> defendersSetup;
		public Dictionary<string, string> trapsSetup;
	}
}
