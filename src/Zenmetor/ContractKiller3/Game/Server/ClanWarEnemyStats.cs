/*
 * Serializable enemy clan statistics: creation time, XP and played clan war count, all zero by
 * default.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
  [System.Serializable]
  public class ClanWarEnemyStats
  {
    public long enemyClanCreationTime = 0L;
    public long enemyClanXP = 0L;
    public long enemyClanPlayedCW = 0L;
  }
}
