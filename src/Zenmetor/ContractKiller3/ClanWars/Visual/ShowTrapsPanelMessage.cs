/*
 * Shows or hides the traps panel by broadcasting to ISubscriber implementers. SendShow hands each
 * subscriber the caller's own dictionary of trap levels and set of deactivated traps.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.ClanWars.Visual {
	public class ShowTrapsPanelMessage : Message {
		public interface ISubscriber : Message.ISubscriber {
			void OnShowTrapsPanel( Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps );
			void OnHideTrapsPanel();
		}

		public void SendShow( Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps ) {
			SendAll( m => ( m as ISubscriber ).OnShowTrapsPanel( trapsLevels, deactivatedTraps ) );
		}

		public void SendHide() {
			SendAll( m => ( m as ISubscriber ).OnHideTrapsPanel() );
		}
	}
}
