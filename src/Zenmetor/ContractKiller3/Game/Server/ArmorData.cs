/*
 * Serializable armor record pairing an id with accumulated damage, which Reset zeroes.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
  [Serializable]
  public class ArmorData
  {
    public string Id;
    public float SufferedDamage;

    public void Reset()
    {
      SufferedDamage = 0f;
    }
  }
}
