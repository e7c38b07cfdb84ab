/*
 * Declares the game's concrete message types for GameMessenger, one class per event. Each class
 * pairs a nested ISubscriber interface with a Send method. Send wraps a call to that interface in
 * a delegate and passes it to the inherited SendAll, which runs it once for each current
 * subscriber with the same captured arguments. A listener implements the nested interface and
 * subscribes to the instance that GameMessenger.Get returns. Some classes expose several Send
 * variants, each aimed at a different method of one interface.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	#region Gameplay Messages

	/// <summary>
	/// The nested ISubscriber hides the inherited Message.ISubscriber inside this class. That is
	/// why the base interface is spelled out both when deriving from it and in the SendAll
	/// delegate's parameter.
	/// </summary>
	public class MessageDetectionProgress : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDetectionProgress(float progress);
		}

		/// <summary>
		/// GameMessenger.Get&lt;T&gt; has a new() constraint, so every message class needs a public
		/// parameterless constructor like this one to be created there on first request.
		/// </summary>
		public MessageDetectionProgress()
		{
		}

		public void Send(float progress)
		{
			// The 'as' cast yields null for a subscriber that implements only the base
			// Message.ISubscriber. The call then throws NullReferenceException, which stops
			// delivery to the rest of the snapshot.
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageDetectionProgress.ISubscriber).OnDetectionProgress(progress);
			});
		}
	}

	/// <summary>
	/// Opening and closing are separate message types, registered separately in GameMessenger. One
	/// object may implement both interfaces, but it needs a Subscribe call on each instance.
	/// </summary>
	public class MessageDoorOpened : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorOpened(Room room);
		}

		public MessageDoorOpened()
		{
		}

		/// <summary>
		/// The room reference is captured once and handed unchanged to every subscriber in the
		/// snapshot, including null if null is passed.
		/// </summary>
		public void Send(Room room)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageDoorOpened.ISubscriber).OnDoorOpened(room);
			});
		}
	}

	public class MessageDoorClosed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorClosed(Room room);
		}
		public MessageDoorClosed()
		{
		}

		/// <summary>
		/// Mirrors MessageDoorOpened.Send but invokes OnDoorClosed on this instance's own, separate
		/// subscriber set.
		/// </summary>
		public void Send(Room room)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageDoorClosed.ISubscriber).OnDoorClosed(room);
			});
		}
	}

	public class MessageClearAfterCutscene : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClearAfterCutscene();
		}

		public MessageClearAfterCutscene()
		{}

		/// <summary>
		/// Carries no payload. When nobody is subscribed, SendAll returns at once, so sending costs
		/// little.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageClearAfterCutscene.ISubscriber).OnClearAfterCutscene();
			});
		}
	}

	public class MessageBriefingSidePanelShowed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel);
		}

		public MessageBriefingSidePanelShowed()
		{
		}

		/// <summary>
		/// Every subscriber receives the same panel reference captured by the delegate.
		/// </summary>
		public void Send(CampaignScreenSidePanel panel)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBriefingSidePanelShowed.ISubscriber).OnBriefingSidePanelShowed(panel);
			});
		}
	}

	public class MessageBriefingSidePanelHided : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBriefingSidePanelHided();
		}

		public MessageBriefingSidePanelHided() 
		{
		}

		/// <summary>
		/// Unlike MessageBriefingSidePanelShowed, this carries no panel, so a subscriber that needs
		/// it must keep the one it was given when the panel was shown.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBriefingSidePanelHided.ISubscriber).OnBriefingSidePanelHided();
			});
		}
	}

	/// <summary>
	/// The wave and round messages are independent types, and no ordering between them is enforced
	/// here. Each is delivered only when its own Send is called.
	/// </summary>
	public class MessageVersusWaveStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnVersusWaveStarted();
		}

		public MessageVersusWaveStarted()
		{
		}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageVersusWaveStarted.ISubscriber).OnVersusWaveStarted();
			});
		}
	}

	public class MessageVersusRoundStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnVersusRoundStarted();
		}

		public MessageVersusRoundStarted()
		{
		}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageVersusRoundStarted.ISubscriber).OnVersusRoundStarted();
			});
		}
	}

	public class MessageVersusRoundEnded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnVersusRoundEnded();
		}

		public MessageVersusRoundEnded()
		{
		}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageVersusRoundEnded.ISubscriber).OnVersusRoundEnded();
			});
		}
	}

	public class MessageExplosionOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExplosionOccured();
		}

		public MessageExplosionOccured()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageExplosionOccured.ISubscriber).OnExplosionOccured();
			});
		}
	}

	public class MessageBombAnimationFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombAnimationFinished();
		}

		public MessageBombAnimationFinished()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBombAnimationFinished.ISubscriber).OnBombAnimationFinished();
			});
		}
	}

	public class MessageDrag : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDrag(Vector2 delta);
		}

		public MessageDrag()
		{}

		/// <summary>
		/// Vector2 is a Unity struct, so the captured delta is copied into each subscriber call,
		/// and a handler changing its parameter cannot affect the others.
		/// </summary>
		public void Send(Vector2 delta)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageDrag.ISubscriber).OnDrag(delta);
			});
		}
	}

	public class MessageAmmoChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAmmoChanged(Zenmetor.Actor.IAmmoWeapon weapon, long ammo, long ammoCapacity);
		}

		public MessageAmmoChanged()
		{}

		/// <summary>
		/// The weapon goes out with both counts as long values, so a subscriber can tell which
		/// weapon an update belongs to.
		/// </summary>
		public void Send(Zenmetor.Actor.IAmmoWeapon weapon, long ammo, long ammoCapacity)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAmmoChanged.ISubscriber).OnAmmoChanged(weapon, ammo, ammoCapacity);
			});
		}
	}

	public class MessageAimingToDestructable : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAimingToDestructable(Zenmetor.Actor.DestructibleActor actorFirst);
		}

		public MessageAimingToDestructable()
		{}

		public void Send(Zenmetor.Actor.DestructibleActor actor)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAimingToDestructable.ISubscriber).OnAimingToDestructable(actor);
			});
		}
	}

	public class MessageChargedShotOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnChargedShotOccured(int charges);
		}

		public MessageChargedShotOccured()
		{}

		/// <summary>
		/// The charge count is forwarded exactly as given, as an int.
		/// </summary>
		public void Send(int charges)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageChargedShotOccured.ISubscriber).OnChargedShotOccured(charges);
			});
		}
	}

	public class MessageUnitAlertStateActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitAlertStateActivated(Unit unit);
		}

		public MessageUnitAlertStateActivated()
		{}

		/// <summary>
		/// This message and MessageEnemyShootToPlayer both pass the Unit involved, so one
		/// subscriber class can implement both interfaces and share its handling of that unit.
		/// </summary>
		public void Send(Unit unit)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageUnitAlertStateActivated.ISubscriber).OnUnitAlertStateActivated(unit);
			});
		}
	}

	public class MessageEnemyShootToPlayer : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnemyShootToPlayer(Unit unit);
		}

		public MessageEnemyShootToPlayer()
		{
		}

		public void Send(Unit unit)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageEnemyShootToPlayer.ISubscriber).OnEnemyShootToPlayer(unit);
			});
		}
	}

	public class MessageAllertingShout : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAlertingShout();
		}

		public MessageAllertingShout()
		{}

		/// <summary>
		/// Carries no payload; subscribers learn only that the shout happened.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAllertingShout.ISubscriber).OnAlertingShout();
			});
		}
	}

	public class MessageBaseUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgraded();
		}

		public MessageBaseUpgraded()
		{}

		/// <summary>
		/// Carries no payload, unlike MessageBaseUpgradeBought, which passes the BaseUpgradeRef
		/// that was bought.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBaseUpgraded.ISubscriber).OnBaseUpgraded();
			});
		}
	}

	public class MessageConsumableIconShow : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconShow(int slot, Zenmetor.ContractKiller3.Model.CountableItemType type);
		}

		public MessageConsumableIconShow()
		{}

		/// <summary>
		/// Show and hide are keyed by the same int slot. The hide message carries no item type, so
		/// a subscriber must map the slot back to whatever the show message placed there.
		/// </summary>
		public void Send(int slot, Zenmetor.ContractKiller3.Model.CountableItemType type)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageConsumableIconShow.ISubscriber).OnConsumableIconShow(slot, type);
			});
		}
	}

	public class MessageConsumableIconHide : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconHide(int slot);
		}

		public MessageConsumableIconHide()
		{}

		public void Send(int slot)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageConsumableIconHide.ISubscriber).OnConsumableIconHide(slot);
			});
		}
	}

	public class MessageCountableAmountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCountableAmountChanged(string id, long amount);
		}

		public MessageCountableAmountChanged()
		{}

		/// <summary>
		/// Identifies the countable by a string id rather than a typed value, paired with its
		/// amount as a long.
		/// </summary>
		public void Send(string id, long amount)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageCountableAmountChanged.ISubscriber).OnCountableAmountChanged(id, amount);
			});
		}
	}

	public class MessageEquipmentButtonPressed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEquipmentButtonPressed();
		}

		public MessageEquipmentButtonPressed()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageEquipmentButtonPressed.ISubscriber).OnEquipmentButtonPressed();
			});
		}
	}

	public class MessageAccuracyDataSetChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyDataSetChanged(AccuracyDataSet data);
		}

		public MessageAccuracyDataSetChanged()
		{
		}

		public void Send(AccuracyDataSet data)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAccuracyDataSetChanged.ISubscriber).OnAccuracyDataSetChanged(data);
			});
		}
	}

	public class MessageCrosshairVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCrosshairVisibilityChanged(bool visible);
		}

		public MessageCrosshairVisibility()
		{
		}

		/// <summary>
		/// One message carries both states through the visible flag, unlike pairs such as
		/// MessageDoorOpened and MessageDoorClosed. A subscriber handles showing and hiding in one
		/// method.
		/// </summary>
		public void Send(bool visible)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageCrosshairVisibility.ISubscriber).OnCrosshairVisibilityChanged(visible);
			});
		}
	}

	public class MessageClanWarStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanWarStarted();
		}

		public MessageClanWarStarted()
		{}

		/// <summary>
		/// Start and end of a clan war are separate types with separate subscriber sets, so hearing
		/// both takes two Subscribe calls.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageClanWarStarted.ISubscriber).OnClanWarStarted();
			});
		}
	}

	public class MessageClanWarEnded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanWarEnded();
		}

		public MessageClanWarEnded()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageClanWarEnded.ISubscriber).OnClanWarEnded();
			});
		}
	}

	public class MessageBossTagged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBossTagged();
		}

		public MessageBossTagged()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBossTagged.ISubscriber).OnBossTagged();
			});
		}
	}

	public class MessageFinalSequence : Message
    {
        /// <summary>
        /// Start and finish share one message and are told apart by this enum, whose implicit
        /// values are Started = 0 and Finished = 1.
        /// </summary>
        public enum Type
        {
            Started,
            Finished
        }

		public interface ISubscriber : Message.ISubscriber
		{
			void OnFinalSequence(MessageFinalSequence.Type messageType);
		}

		public MessageFinalSequence()
		{}

		public void Send(MessageFinalSequence.Type messageType)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageFinalSequence.ISubscriber).OnFinalSequence(messageType);
			});
		}
	}

	/// <summary>
	/// The planting lifecycle is split over four types from here on: started, progress, interrupted
	/// and planted. Each must be subscribed to separately.
	/// </summary>
	public class MessageBombPlantingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingStarted();
		}

		public MessageBombPlantingStarted()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBombPlantingStarted.ISubscriber).OnBombPlantingStarted();
			});
		}
	}

	public class MessageBombPlantingProgress : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingProgress(float progress);
		}

		public MessageBombPlantingProgress()
		{}

		/// <summary>
		/// Delivery is synchronous: each subscriber runs inside this call in turn, so a slow
		/// handler delays the remaining subscribers and the caller.
		/// </summary>
		public void Send(float progress)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBombPlantingProgress.ISubscriber).OnBombPlantingProgress(progress);
			});
		}
	}

	public class MessageBombPlantingInterrupted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingInterrupted();
		}

		public MessageBombPlantingInterrupted()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBombPlantingInterrupted.ISubscriber).OnBombPlantingInterrupted();
			});
		}
	}

	public class MessageBombPlanted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlanted();
		}

		public MessageBombPlanted()
		{}

		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBombPlanted.ISubscriber).OnBombPlanted();
			});
		}
	}
	
	#endregion

	#region Inventory Messages

	public class MessageCurrencyMode : Message
	{
		/// <summary>
		/// Normal is an alias of Regular and shares its value. With Elite = 0, Regular = 1 and
		/// PVPEvent = 2, Mode.Normal == Mode.Regular is true, and a switch cannot list both names
		/// as separate cases.
		/// </summary>
		public enum Mode
		{
			Elite,
			Regular,
			PVPEvent,
			Normal = Regular
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnMessageCurrencyMode(Mode mode);
		}

		public MessageCurrencyMode()
		{}

		public void Send(Mode mode)
		{
			// Uses a direct cast instead of 'as', so a subscriber lacking this interface fails
			// with InvalidCastException rather than NullReferenceException. Unqualified
			// ISubscriber here means MessageCurrencyMode.ISubscriber.
			SendAll(delegate (Message.ISubscriber m) {
				((ISubscriber)m).OnMessageCurrencyMode(mode);
			});
		}
	}

	public class MessageFourthCurrencyVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFourthCurrencyVisibilityChanged(bool visible);
		}

		public MessageFourthCurrencyVisibility()
		{
		}

		public void Send(bool visible)
		{
			// The visibility flag is forwarded as given to every subscriber.
			SendAll(delegate (Message.ISubscriber m) {
				(m as MessageFourthCurrencyVisibility.ISubscriber).OnFourthCurrencyVisibilityChanged(visible);
			});
		}
	}

	public class CurrencyAmountChangedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCurrencyAmountChanged(string currrency, long amount);
		}

		public CurrencyAmountChangedMessage()
		{}

		public void Send(string currency, long amount)
		{
			// The unqualified ISubscriber resolves to this class's nested interface, the same
			// target as the fully spelled casts in the other classes.
			SendAll(delegate (Message.ISubscriber m) {
				(m as ISubscriber).OnCurrencyAmountChanged(currency, amount);
			});
		}
	}
	#endregion
	
	#region UX Messages
	public class MessagePreplayInventoryPressed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPreplayInventoryPressed();
		}

		public MessagePreplayInventoryPressed()
		{}

		public void Send()
		{
			// Carries no payload; a button press is signalled only by the call itself.
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessagePreplayInventoryPressed.ISubscriber).OnPreplayInventoryPressed();
			});
		}
	}

    public class MessageDialogStarted : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnDialogStarted(ModalDialogContent dialog);
        }

        public MessageDialogStarted()
        { }

        /// <summary>
        /// The dialog content object is passed by reference, so every subscriber sees the same
        /// instance.
        /// </summary>
        public void Send(ModalDialogContent dialog)
        {
            SendAll(delegate(Message.ISubscriber m)
            {
                (m as MessageDialogStarted.ISubscriber).OnDialogStarted(dialog);
            });
        }
    }
	#endregion

	#region Base messages
	public class MessageAPChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAPChanged(int ap);
		}

		public MessageAPChanged()
		{}

		/// <summary>
		/// The int value is forwarded unchanged; subscribers get the value sent, not a difference
		/// from the previous one.
		/// </summary>
		public void Send(int ap)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAPChanged.ISubscriber).OnAPChanged(ap);
			});
		}
	}

	public class MessageExperienceChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExperienceChanged(int exp);
		}

		public MessageExperienceChanged()
		{}

		public void Send(int exp)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageExperienceChanged.ISubscriber).OnExperienceChanged(exp);
			});
		}
	}

	public class MessageEnergyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyChanged(int amount);
		}

		public MessageEnergyChanged()
		{}

		/// <summary>
		/// As with the AP and experience messages, subscribers receive the amount passed in, not a
		/// change computed here.
		/// </summary>
		public void Send(int amount)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageEnergyChanged.ISubscriber).OnEnergyChanged(amount);
			});
		}
	}

	public class MessageEnergyRestoreTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyRestoreTimeRemaining(int time);
		}

		public MessageEnergyRestoreTimeRemaining()
		{}

		/// <summary>
		/// The remaining time is forwarded as an int exactly as given.
		/// </summary>
		public void Send(int time)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageEnergyRestoreTimeRemaining.ISubscriber).OnEnergyRestoreTimeRemaining(time);
			});
		}
	}

	public class MessageFBAuthComplete : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFBAuthComplete();
		}

		public MessageFBAuthComplete()
		{}

		/// <summary>
		/// Carries no payload; failures travel through MessageFBErrorOccured instead.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageFBAuthComplete.ISubscriber).OnFBAuthComplete();
			});
		}
	}
	#endregion

	#region Store and Social Messages

	public class MessageBaseUpgradeBought : Message
	{

		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgradeBought(Zenmetor.ContractKiller3.Model.BaseUpgradeRef upRef);
		}

		public MessageBaseUpgradeBought()
		{
		}

		/// <summary>
		/// Subscribers receive the BaseUpgradeRef for the upgrade that was bought.
		/// </summary>
		public void Send(Zenmetor.ContractKiller3.Model.BaseUpgradeRef upRef)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBaseUpgradeBought.ISubscriber).OnBaseUpgradeBought(upRef);
			});
		}

	}

	public class MessageBodySkinAdded : Message
	{

		public interface ISubscriber : Message.ISubscriber
		{
			void OnBodySkinAdded(string itemId);
		}

		public MessageBodySkinAdded()
		{
		}

		/// <summary>
		/// The item is identified only by its string id; MessageClanMapAdded below uses the same
		/// shape.
		/// </summary>
		public void Send(string itemId)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBodySkinAdded.ISubscriber).OnBodySkinAdded(itemId);
			});
		}

	}

	public class MessageClanMapAdded : Message
	{

		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanMapAdded(string itemId);
		}

		public MessageClanMapAdded()
		{
		}

		public void Send(string itemId)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageClanMapAdded.ISubscriber).OnClanMapAdded(itemId);
			});
		}

	}

	public class MessageFBErrorOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFBErrorOccured(Zenmetor.Facebook.SDKError err);
		}

		public MessageFBErrorOccured()
		{}

		/// <summary>
		/// The SDKError value is forwarded unchanged to each subscriber.
		/// </summary>
		public void Send(Zenmetor.Facebook.SDKError err)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageFBErrorOccured.ISubscriber).OnFBErrorOccured(err);
			});
		}
	}

	public class MessageFBLoginStateChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFBLoginStateChanged(Zenmetor.Facebook.LoginState state);
		}

		public MessageFBLoginStateChanged()
		{}

		/// <summary>
		/// Each login state change is delivered with the new state as its only argument.
		/// </summary>
		public void Send(Zenmetor.Facebook.LoginState state)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageFBLoginStateChanged.ISubscriber).OnFBLoginStateChanged(state);
			});
		}
	}

	public class MessageBuyOperationFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBuyOperationFailed();
		}

		public MessageBuyOperationFailed()
		{}

		/// <summary>
		/// Carries no detail about the purchase that failed; subscribers get only the fact of the
		/// failure.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageBuyOperationFailed.ISubscriber).OnBuyOperationFailed();
			});
		}
	}

	public class MessageIAPOperationFinished : Message
	{
		/// <summary>
		/// Succeeded is an alias of COMPLETE and both equal 0, with CANCELED = 1 and FAILED = 2, so
		/// comparing a state with either name gives the same result.
		/// </summary>
		public enum State
		{
			COMPLETE,
			CANCELED,
			FAILED,
			Succeeded = COMPLETE
		}
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPOperationFinished(string productId, State state);
		}
		
		public MessageIAPOperationFinished()
		{}

		/// <summary>
		/// Pairs the product id string with the final state, so a subscriber can match the result
		/// to the purchase it started.
		/// </summary>
		public void Send(string productId, State state)
		{
			SendAll(delegate (Message.ISubscriber m) {
				(m as MessageIAPOperationFinished.ISubscriber).OnIAPOperationFinished(productId, state);
			});
		}
	}
	#endregion

	#region Navigation Messages

	public class MessageAvailableDirectionsChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node);
		}

		public MessageAvailableDirectionsChanged()
		{}

		/// <summary>
		/// The side and node are passed together, so a subscriber reads both from one call.
		/// </summary>
		public void Send(PlayerNodeLink.SideType side, PlayerNode node)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageAvailableDirectionsChanged.ISubscriber).OnAvailableDirectionsChanged(side, node);
			});
		}
	}
	#endregion
	
	#region Endless Mode Messages
	namespace EndlessMode
	{
	/// <summary>
	/// Sits in the nested Zenmetor.ContractKiller3.EndlessMode namespace, so outside code names it
	/// EndlessMode.RewardReceivedMessage. GameMessenger keys instances by type, so it gets its own
	/// registry entry.
	/// </summary>
	public class RewardReceivedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRewardReceived(Zenmetor.ContractKiller3.Model.ScoreRewardRef reward);
		}

		public RewardReceivedMessage()
		{}

		public void Send(Zenmetor.ContractKiller3.Model.ScoreRewardRef reward)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as RewardReceivedMessage.ISubscriber).OnRewardReceived(reward);
			});
		}
	}
	}
	
	/// <summary>
	/// Sits outside the EndlessMode namespace although it is in this region, so its full name is
	/// Zenmetor.ContractKiller3.GameplayAbilityAppliedMessage.
	/// </summary>
	public class GameplayAbilityAppliedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayAbilityApplied(GameplayAbilityController.GameplayAbility eff);
		}
		
		public GameplayAbilityAppliedMessage()
		{}

		public void Send(GameplayAbilityController.GameplayAbility eff)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as GameplayAbilityAppliedMessage.ISubscriber).OnGameplayAbilityApplied(eff);
			});
		}
	}

	public class MessageMedkitBonusEffect : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMedkitBonusEffect(float effect);
		}
		
		public MessageMedkitBonusEffect()
		{
		}
		
		/// <summary>
		/// The float effect value is forwarded as given to every subscriber.
		/// </summary>
		public void Send(float effect)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageMedkitBonusEffect.ISubscriber).OnMedkitBonusEffect(effect);
			});
		}
	}
	
	namespace EndlessMode
	{
	/// <summary>
	/// Each update carries the new total and the delta together, both as long, so subscribers need
	/// not compute the change themselves.
	/// </summary>
	public class MessageScoreUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnScoreUpdated(long newScore, long delta);
		}

		public MessageScoreUpdated()
		{}

		public void Send(long newScore, long delta)
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageScoreUpdated.ISubscriber).OnScoreUpdated(newScore, delta);
			});
		}
	}

    /// <summary>
    /// Subscribers must implement both interface methods; which one is called depends on the Send
    /// overload the caller picks.
    /// </summary>
    public class MessageComboUpdated : Message
    {
        public interface ISubscriber : Message.ISubscriber
        {
            void OnComboUpdated(int newCombo);
            void OnComboTimerUpdated(float newValue);
        }

        public MessageComboUpdated()
        {}

        /// <summary>
        /// Overload resolution chooses by argument type. Send(3) calls OnComboUpdated and Send(3f)
        /// calls OnComboTimerUpdated. A long converts implicitly only to float, so Send(3L) reaches
        /// the timer method.
        /// </summary>
        public void Send(int newCombo)
        {
            SendAll(delegate(Message.ISubscriber m) {
                (m as MessageComboUpdated.ISubscriber).OnComboUpdated(newCombo);
            });
        }

        public void Send(float newValue)
        {
            SendAll(delegate(Message.ISubscriber m) {
                (m as MessageComboUpdated.ISubscriber).OnComboTimerUpdated(newValue);
            });
        }
    }
	}
	
	/// <summary>
	/// One message type carries three notifications. Send, SendStart and SendFinish each call a
	/// different interface method on the same subscriber set, so every subscriber must implement
	/// all three.
	/// </summary>
	public class MessageCheckPointTriggered : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCheckPointTriggered();
			void OnPlayerStartedMovingToCheckPoint();
			void OnPlayerFinishedMovingToCheckPoint();
		}

		public MessageCheckPointTriggered()
		{}

		/// <summary>
		/// Calls OnPlayerStartedMovingToCheckPoint on each subscriber, not OnCheckPointTriggered.
		/// </summary>
		public void SendStart()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageCheckPointTriggered.ISubscriber).OnPlayerStartedMovingToCheckPoint();
			});
		}

		public void SendFinish()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageCheckPointTriggered.ISubscriber).OnPlayerFinishedMovingToCheckPoint();
			});
		}

		/// <summary>
		/// Calls OnCheckPointTriggered. Nothing here orders it relative to SendStart and
		/// SendFinish; each runs only when called.
		/// </summary>
		public void Send()
		{
			SendAll(delegate(Message.ISubscriber m) {
				(m as MessageCheckPointTriggered.ISubscriber).OnCheckPointTriggered();
			});
		}
	}
	#endregion
}   // namespace Zenmetor.ContractKiller3
