/*
 * Serializable brag record holding an opponent id, a mail id and an optional challenge flag; Reset
 * clears all three to null.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
  [Serializable]
  public class BragData
  {
    public string opponentId;
    public string mailId;
    public bool? challenge;

    public bool IsEmpty()
    {
      // Counts as empty when either id is null or empty; the challenge flag plays no part.
      return string.IsNullOrEmpty( opponentId ) || string.IsNullOrEmpty( mailId );
    }

    public void Reset()
    {
      opponentId = null;
      mailId = null;
      challenge = null;
    }
  }
}
