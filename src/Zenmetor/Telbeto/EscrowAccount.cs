using System;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The account that queued items are sent from or to, named by its owner's id.
	/// </summary>
	public class EscrowAccount
	{
		public EscrowAccount()
		{
		}

		public string ownerId
		{
			get;
			set;
		}

		public override string ToString()
		{
			return "    ownerId: " + ownerId;
		}
	}
}
