/*
 * Base for in-mission contextual tutorials. TryToActivate stores the tutorial HUD and clears the
 * active flag, and each subclass then decides whether to start. StartTutorialSequence subscribes
 * to HUD state changes, and subclasses extend it to build an ActionSequence in _tutorialSequence.
 * StopTutorialSequence terminates that sequence, unsubscribes and drops the HUD reference.
 * Completion is stored in PlayerPrefs, so a finished step stays finished across sessions.
 */
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ContextualTutorialStep : Message.ISubscriber, MessageHUDState.ISubscriber
	{
		public bool isTutorialActive { get; protected set; }

		protected TutorialHUD _thud;
		protected ActionSequence _tutorialSequence;

		public ContextualTutorialStep() { }

		/// <summary>
		/// Subclasses call this first and then set isTutorialActive to true only when their own
		/// start condition holds.
		/// </summary>
		public virtual void TryToActivate(object obj, TutorialHUD thud)
		{
			_thud = thud;
			isTutorialActive = false;
		}

		protected virtual void StartTutorialSequence(object obj)
		{
			// StopTutorialSequence removes this subscription, so a started step must be stopped to
			// stop receiving HUD state changes.
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
		}

		public virtual void StopTutorialSequence()
		{
			if (_tutorialSequence != null)
			{
				_tutorialSequence.Terminate();
			}

			isTutorialActive = false;

			GameMessenger.Get<MessageHUDState>().Unsubscribe(this);

			if (_thud != null)
			{
				_thud = null;
			}
		}

		public virtual void FinalizeSequence() { }

		#region TutorialUtils
		protected bool CanShowMissionContextualTutorial()
		{
			return TutorialProps.MissionCantContainContextualTutorial && Env.contextualTutorial.GetActiveTutorial() == null;
		}

		protected bool IsTutorialCompleted()
		{
			// The key is ToString(). None of the steps here override it, so each step type gets
			// its own stored flag under its type name.
			return PlayerPrefs.GetInt(ToString(), 0) != 0;
		}

		protected void CompleteTutorial()
		{
			PlayerPrefs.SetInt(ToString(), 1);
		}

		protected void SendGUIMessage(string lid, float lifeTime, Func<bool> isActual)
		{
			GUIMessage.Message message = new GUIMessage.Message();
			message.message = Strings.GetString(lid);
			message.lifeTime = lifeTime;
			message.priority = 0;
			// A null isActual becomes a predicate that always returns true, so the message stays
			// relevant until its lifetime ends.
			message.isActual = isActual ?? (() => true);
			// With a HUD, the message goes straight to its message widget. Without one, it is
			// broadcast for any HUD listening.
			if (_thud != null)
			{
				_thud.Message.OnShowHUDMessage(message);
			}
			else
			{
				GameMessenger.Get<MessageShowHUDMessage>().Send(message);
			}
		}

		protected void AddCountableItemForTutorial(CountableItemType item_type, int amount)
		{
			Env.play.rules.gameState.Inventory.AddCountableItem(item_type, amount);
			// The new total is broadcast after the inventory change so that counters showing this
			// item refresh.
			GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(item_type), Env.play.rules.GetAmount(item_type));
		}

		protected float GetReferenceValue(string id)
		{
			return RefUtils.GetFloat(Env.play.reference, id);
		}

		protected string GetStringReferenceValue(string id)
		{
			return RefUtils.GetString(Env.play.reference, id);
		}
		#endregion

		#region MessageHUDState.ISubscriber
		public void OnHUDStateChanged(HUDState state)
		{
			if (_thud != null)
			{
				// Entering any of the final-sequence states removes the tutorial focus and arrow,
				// so they do not cover the ending.
				if (state == HUDState.PreFinalSecuenceDefault ||
					state == HUDState.PreFinalSecuenceScope ||
					state == HUDState.FinalSequence)
				{
					_thud.Focus.ClearFocus();
					_thud.Arrow.Hide();
				}
			}
		}
		#endregion
	}
}
