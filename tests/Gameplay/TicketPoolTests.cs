using Tests.Social;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.AI;

namespace Tests.Gameplay
{
    public class TicketPoolTests
    {
        // A room's AI takes tickets to shoot, relocate or play an idle: a pool hands out at most its
        // size, waits its global cooldown (shortened by priority) after each, and a returned ticket
        // cools down on its own before it is handed out again.
        [Fact]
        public void TicketsAreLimitedAndCoolDownAfterTheirReturn()
        {
            Frames.RunUntil(() => Time.time > 1.5f, 100);
            var pool = new TicketPool(2, 1f, 0.6f);

            ITicket first = pool.GetTicket(0f);
            Assert.NotNull(first);
            Assert.False(pool.CheckTicket(0.5f));       // the global wait, halved, still runs
            ITicket second = pool.GetTicket(1f);        // full priority skips it
            Assert.NotNull(second);
            Assert.NotEqual(first.number, second.number);

            float returned = Time.time;
            first.Return();
            Frames.RunUntil(() => Time.time > returned + 0.7f);
            Assert.Null(pool.GetTicket(0f));            // its own cooldown isn't over
            Frames.RunUntil(() => Time.time > returned + 1.05f);
            Assert.Equal(first.number, pool.GetTicket(0f).number);
            Assert.Null(pool.GetTicket(1f));            // both are out
        }
    }
}
