using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// One item in an escrow queue.
	/// </summary>
	public class EscrowItem
	{
		public EscrowItem()
		{
		}
	}
}
