namespace Zenmetor.ContractKiller3.Game.Server
{
  /// <summary>
  /// Defaults describe an ended war with start and end set to the moment of creation.
  /// </summary>
  [System.Serializable]
  public class ClanWarState
  {
    // Status of current Clan War.
    public ClanWarStatus status = ClanWarStatus.Ended;

    // Id of enemy clan.
    public string enemyClanId = string.Empty;

    // Id of field on which current Clan War will be played .
    public string clanWarFieldId = string.Empty;

    // Date and time of Clan War begin.
    public System.DateTime beginTime = System.DateTime.UtcNow;

    // Date and time of Clan War end.
    public System.DateTime endTime = System.DateTime.UtcNow;

    //Identificator of Season Board during which clan war was played
    public string seasonBoard = string.Empty;
    //Name of Clan War season during which clan war was played
    public string clanWarSeasonName = string.Empty;
  }
}
