/*
 * Priority-based tickets: a pool hands out numbered tickets that holders give back through Return.
 */
namespace Zenmetor.ContractKiller3.AI
{
	public interface ITicket
	{
		int number { get; }
		void Return();
	}

	public interface ITicketPool
	{
		ITicket GetTicket(float priority01);
		bool CheckTicket(float priority01);
	}
}
