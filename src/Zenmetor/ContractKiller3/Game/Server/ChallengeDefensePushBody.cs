/*
 * Serializable push body with the defense outcome, the opponent's skin id and a mail id.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
[Serializable]
public class ChallengeDefensePushBody
{
	public bool hadWin;
	public string opponentSkinId;
	public string mailId;
}
}
