/*
 * Broadcasts base-management events of a given Type to ISubscriber implementers through SendAll.
 * The three Send overloads differ only in how the argument dictionary is built, so subscribers
 * always receive a non-null dictionary: an empty one, one holding a single key/value pair, or the
 * caller's own dictionary.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.ClanWars.Visual {
	public class ClanWarsBaseManagementMessage : Message {
		public enum Type {
			ViewModeChanged
		}

		public interface ISubscriber : Message.ISubscriber {
			void OnBaseManagementMsg( Type type, Dictionary<string, object> args );
		}

		public void Send( Type type ) {
			SendAll( m => ( m as ISubscriber ).OnBaseManagementMsg( type, new Dictionary<string, object>() ) );
		}
		
		public void Send( Type type, string key, object value ) {
			// The dictionary is built inside the lambda, so a new instance is created on each call
			// of it rather than one being shared.
			SendAll( m => ( m as ISubscriber ).OnBaseManagementMsg( type, new Dictionary<string, object> { { key, value } } ) );
		}
	
		public void Send( Type type, Dictionary<string, object> args ) {
			// A null args is replaced by an empty dictionary; a non-null one is passed through as
			// the same instance.
			SendAll( m => ( m as ISubscriber ).OnBaseManagementMsg( type, args ?? new Dictionary<string, object>() ) );
		}
	}
}
