/*
 * Plain data holder for ranks, a leaderboard and a bracket id.
 */
using zenmetor.Telbeto;
using Zenmetor.ContractKiller3.Model;

public class EventMailData
{
    public long rank;
    public long clanRank;
    public long clanWarRank;
    public string leaderboard;
    public string bracketId;
}
