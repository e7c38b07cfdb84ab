/*
 * Serializable duel-challenge record: opponent id, revenge mail id and the base tier captured when
 * the duel started.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
  [Serializable]
  public class ChallengeDuelData
  {
    public string opponentId;
    public string revengeMailId;
    public float baseTierOnStartDuel;
  }
}
