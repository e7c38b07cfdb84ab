/*
 * Defines typed messages on the shared Message base. Each class declares a nested ISubscriber
 * interface with a single callback, plus a Send method that forwards its arguments through SendAll
 * to every subscriber. Each subscriber is cast to that class's interface before the call. A
 * subscriber implements only the interfaces for the messages it wants, and one object can
 * implement several.
 */
namespace Zenmetor.ContractKiller3
{
    #region MessageUsableWeaponPressed
    public class MessageUsableWeaponPressed : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnUsableWeaponPressed(Unit unit);
        }

        public void Send(Unit unit)
        {
            // The explicit cast throws InvalidCastException if a subscriber that does not
            // implement this ISubscriber reaches SendAll; every Send below uses the same pattern.
            SendAll(m => ((ISubscriber)m).OnUsableWeaponPressed(unit));
        }
    }
    #endregion

    #region MessageVPChanged
    public class MessageVPChanged : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnVPChanged(int vp);
        }

        public void Send(int vp)
        {
            // vp is an int captured by value, so a subscriber cannot change what later subscribers
            // receive.
            SendAll(m => ((ISubscriber)m).OnVPChanged(vp));
        }
    }
    #endregion

    #region MessageViewChangeFinished
    /// <summary>
    /// The finished, started and immediately messages below carry the same ViewType payload but use
    /// separate interfaces, so a subscriber chooses which phases it receives.
    /// </summary>
    public class MessageViewChangeFinished : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnViewChangeFinished(ViewType viewType);
        }

        public void Send(ViewType viewType)
        {
            // The lambda captures viewType once, so all subscribers get the same value for this
            // send.
            SendAll(m => ((ISubscriber)m).OnViewChangeFinished(viewType));
        }
    }
    #endregion

    #region MessageViewChangeStarted
    public class MessageViewChangeStarted : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnViewChangeStarted(ViewType viewType);
        }

        public void Send(ViewType viewType)
        {
            SendAll(m => ((ISubscriber)m).OnViewChangeStarted(viewType));
        }
    }
    #endregion

    #region MessageViewChangeImmediately
    /// <summary>
    /// Separate from the started and finished messages, so a handler for those phases is not called
    /// for an immediate change unless it also implements this interface.
    /// </summary>
    public class MessageViewChangeImmediately : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnViewChangeImmediately(ViewType viewType);
        }

        public void Send(ViewType viewType)
        {
            SendAll(m => ((ISubscriber)m).OnViewChangeImmediately(viewType));
        }
    }
    #endregion

    #region MessageViewTransitionAnimationEvent
    public class MessageViewTransitionAnimationEvent : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnViewTransitionAnimationEvent(ViewTransitionEvents animationEvent);
        }

        public void Send(ViewTransitionEvents animationEvent)
        {
            // The animation event is forwarded unchanged; no filtering by event kind happens here.
            SendAll( m => ((ISubscriber) m).OnViewTransitionAnimationEvent(animationEvent) );
        }
    }
    #endregion

	#region MessageWatchdogItemAdded
	/// <summary>
	/// Both watchdog messages carry only the item id string, so a subscriber implementing both can
	/// match an expiry to its earlier addition by id.
	/// </summary>
	public class MessageWatchdogItemAdded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWatchdogItemAdded(string itemId);
		}

		public void Send( string itemId )
		{
			SendAll( m => ((ISubscriber)m).OnWatchdogItemAdded( itemId ) );
		}
	}
	#endregion

	#region MessageWatchdogItemExpired
	public class MessageWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWatchdogItemExpired( string itemId );
		}

		public void Send( string itemId )
		{
			SendAll( m => ((ISubscriber)m).OnWatchdogItemExpired( itemId ) );
		}
	}
	#endregion

    #region MessageWeaponAdded
    public class MessageWeaponAdded : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnWeaponAdded(string itemId);
        }

        public void Send(string itemId)
        {
            SendAll(m => ((ISubscriber)m).OnWeaponAdded(itemId));
        }
    }
    #endregion

    #region MessageWeaponCharging
    /// <summary>
    /// t is forwarded as given; no range is checked here.
    /// </summary>
    public class MessageWeaponCharging : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnWeaponCharging(float t);
        }

        public void Send(float t)
        {
            SendAll(m => ((ISubscriber)m).OnWeaponCharging(t));
        }
    }
    #endregion

    #region MessageWeaponReloading
    public class MessageWeaponReloading : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnWeaponReloading(Weapon weapon);
        }

        public void Send(Weapon weapon)
        {
            // All subscribers receive the same Weapon instance, so changes one subscriber makes to
            // it are visible to the rest.
            SendAll(m => ((ISubscriber)m).OnWeaponReloading(weapon));
        }
    }
    #endregion

    #region MessageWeaponSwitchButtonVisibility
    public class MessageWeaponSwitchButtonVisibility : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnWeaponSwitchButtonVisibility(bool visible);
        }

        public void Send(bool visible)
        {
            SendAll(m => ((ISubscriber)m).OnWeaponSwitchButtonVisibility(visible));
        }
    }
    #endregion

    #region MessageWeaponUpgradeBought
    public class MessageWeaponUpgradeBought : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            /// <summary>
            /// global:: resolves these types from the root namespace, so a nested name in this
            /// namespace cannot shadow them.
            /// </summary>
            void OnWeaponUpgradeBought(global::Zenmetor.ContractKiller3.Model.PlayerWeaponRef weaponRef, global::Zenmetor.ContractKiller3.Model.WeaponUpgradeRef upRef);
        }

        public void Send(global::Zenmetor.ContractKiller3.Model.PlayerWeaponRef weaponRef, global::Zenmetor.ContractKiller3.Model.WeaponUpgradeRef upRef)
        {
            SendAll(m => ((ISubscriber)m).OnWeaponUpgradeBought(weaponRef, upRef));
        }
    }
    #endregion

    #region UnitSpawnedMessage
    public class UnitSpawnedMessage : Message
    {
        /// <summary>
        /// The five spawn categories share one message, so subscribers branch on this value instead
        /// of subscribing per kind.
        /// </summary>
        public enum Type
        {
            Boss,
            BossDrone,
            Enemy,
            Player,
            PlayerDrone
        }

        public interface ISubscriber : Message.ISubscriber
        {
            void OnUnitSpawned(Type type, Unit unit);
        }

        public void Send(Type type, Unit unit)
        {
            // Type and unit travel together in one call, so a subscriber sees both in a single
            // callback.
            SendAll(m => ((ISubscriber)m).OnUnitSpawned(type, unit));
        }
    }
    #endregion
}
