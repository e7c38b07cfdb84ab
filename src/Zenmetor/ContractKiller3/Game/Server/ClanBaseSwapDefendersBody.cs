/*
 * Serializable body that describes a swap as two Coord cells, each paired with a defender id.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
[Serializable]
public class ClanBaseSwapDefendersBody
{
	public Coord firstCoord;
	public string firstDefenderId;
	public Coord secondCoord;
	public string secondDefenderId;
}
}
