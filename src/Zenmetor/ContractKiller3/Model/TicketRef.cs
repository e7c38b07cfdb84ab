/*
 * Ticket entry with a floor and a price, listed by endless modes.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class TicketRef : EntityRef
    {
        public int floor;
        public int price;
    }
}
