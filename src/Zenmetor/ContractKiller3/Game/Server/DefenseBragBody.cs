using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Body when player wanted to send a brag about defense business.
	/// </summary>
	[Serializable]
	public class DefenseBragBody
	{
		/// <summary>
		/// id of the defense mail
		/// </summary>
		public string defenseMailId;
		
		/// <summary>
		/// the text of brag
		/// </summary>
		public string text;

        /// <summary>
        /// Marks a brag sent from a challenge.
        /// </summary>
        public bool onChallenge;
	}
}
