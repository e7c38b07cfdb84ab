namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// A defender was put on or taken off a cell of the clan base; an empty defenderId means the
    /// cell was freed.
    /// </summary>
    public class DefenderUpdatedEvent
    {
        public readonly Coord cellCoord;
        public readonly string defenderId;

        public DefenderUpdatedEvent(Coord cellCoord, string defenderId)
        {
            this.cellCoord = cellCoord;
            this.defenderId = defenderId;
        }
    }
}
