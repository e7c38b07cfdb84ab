/*
 * Serializable notification body that holds a list of offer ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class CVAOfferNotifyBody
	{
		public List<string> offersIds;
	}
}
