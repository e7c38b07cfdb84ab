namespace Zenmetor.ContractKiller3.Game.Server
{
    public struct Coord
    {
    }
}
