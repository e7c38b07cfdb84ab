/*
 * Serializable body with one flag telling whether the defense was won.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
[Serializable]
public class ChallengeDefenseBody
{
	public bool hadWin;
}
}
