namespace Zenmetor.ContractKiller3.Game.Server
{
    public class HexagonalFieldWalker<T>
    {
    }
}
