/*
 * Serializable body with one flag telling whether the challenge attack was won.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
[Serializable]
public class ChallengeAttackBody
{
	public bool win;
}
}
