/*
 * Holds a fight reward: the outcome, experience, victory points, AP, trophies, a list of currency
 * amounts and separate third-currency vault and supply parts. amount sums the list and returns 0
 * when it is null. ToString builds a compact log line.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class RewardData 
  	{
		public bool Win;
		public int Experience;
		public int VictoryPoints;
		public int AP;		// Attack Power Bonus (Firearm)
		public int Trophies;
		public List<CurrencyAmount> currencies;
        public long ThirdCurrencyVault;			
        public long ThirdCurrencySupply;

		/// <summary>
		/// The sum of the currencies that the reward gives.
		/// </summary>
		public long amount
		{
			get { return currencies == null ? 0 : currencies.Sum(c => c.amount); }
		}
        

		public override string ToString ()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("xp={0}, r={1}, ap={2}, vp={3}", Experience, Win ? "win" : "lose", AP, VictoryPoints);
			if ( currencies != null )
			{
				for ( int i = 0 ; i < currencies.Count ; ++i )
				{
					CurrencyAmount ca = currencies[ i ];
					long amount = ca.amount;
                    // Only the printed "tc" value adds vault and supply; amount leaves them out.
                    // For example, tc 100 with supply 20 and vault 5 prints tc=125, while amount
                    // counts 100.
                    if (ca.currencyId == "tc")
                    {
                        amount += ThirdCurrencySupply + ThirdCurrencyVault;
                    }
                    builder.AppendFormat( ", {0}={1}", ca.currencyId, amount );
				}
			}
			
			return builder.ToString();
		}	
	}
}
