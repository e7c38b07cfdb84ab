/*
 * Drives the low-health screen effect from the player's health: health messages set a target
 * progress, and Update eases an applied factor toward it in real time and writes it into the
 * shared effect settings. A victory result at the start of the final sequence pins the target at
 * zero. Start relies on the sibling PostProcessController having built SharedConfiguration in its
 * Awake.
 */
using System;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class LowHealthController : MonoBehaviour, Message.ISubscriber, MessageFinalSequence.ISubscriber, MessageUnitHealthChanged.ISubscriber
	{
		private const float LOW_HEALTH_ENABLE_SPEED = 1.3f;
		private const float LOW_HEALTH_DISABLE_SPEED = 2f;
		private PostProcessController _manager;
		private LowHealthPostEffectSettings _lowHealthSettings;
		private float _lowHealthProgress;
		private bool _missionWin;
		private float _lowHealthFactor;
		public void OnUnitHealthChanged(Zenmetor.Actor.DestructibleActor actor)
		{
			if (actor is PlayerUnit)
			{
				// Progress stays 0 until hp drops below 35% of maxHP, then rises linearly to 1 at
				// zero hp; for example, maxHP 100 and hp 20 give 1 - 20/35 ≈ 0.43.
				this._lowHealthProgress = Mathf.Max(0f, 1f - actor.destructible.hp / (actor.destructible.maxHP * 0.35f));
			}
		}
		public void OnFinalSequence(MessageFinalSequence.Type type)
		{
			if (type == MessageFinalSequence.Type.Started)
			{
				this._missionWin = ObjectiveController.IsVictory(GameplayController.ObjectiveController.Objective.Result);
			}
		}
		private void Start()
		{
			this._manager = base.GetComponent<PostProcessController>();
			this._lowHealthSettings = (this._manager.SharedConfiguration.GetSettings(typeof(LowHealthPostEffect)) as LowHealthPostEffectSettings);
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		}
		private void Update()
		{
			if (this._missionWin)
			{
				this._lowHealthProgress = 0f;
			}
			// The factor rises at 1.3 per second and falls at 2 per second, so going from 0 to 1
			// takes about 0.77 s. Real time keeps it moving even when game time is scaled.
			this._lowHealthFactor = Mathf.MoveTowards(this._lowHealthFactor, this._lowHealthProgress, RealTime.deltaTime * ((this._lowHealthProgress > 0f) ? LOW_HEALTH_ENABLE_SPEED : LOW_HEALTH_DISABLE_SPEED));
			// The effect stays enabled until the factor has fully reached 0.
			this._lowHealthSettings.enabled = (this._lowHealthFactor > 0f);
			this._lowHealthSettings.LowHealthSaturation.w = this._lowHealthFactor;
		}
		private void OnDestroy()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Unsubscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
		}
	}
}
