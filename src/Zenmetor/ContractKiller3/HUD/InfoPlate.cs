/*
 * Floating text plate pinned to a fixed world position. Init sets the text and color, restarts the
 * auto-play animations, and when the longest animation ends the plate asks to be removed through
 * MessageInfoPlateRemove.
 */
using System;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3.HUD
{
	public class InfoPlate : WorldPlate
	{
		public LabelLocalization Label;
		public UISprite Glow;

		public UIAnimationMoveAbsolute RandomizedAnimation;

		public float LiveTime { get; private set; }

		private UILabel _label;
		private Vector3 _worldPos;
		private UIAnimationAutoPlay _animationAutoPlay;

		protected override void Awake()
		{
			_animationAutoPlay = gameObject.GetComponent<UIAnimationAutoPlay>();

			_label = Label.gameObject.GetComponent<UILabel>();

			base.Awake();
		}

		public void Init(Vector3 worldPos, string info, Color color)
		{
			_worldPos = worldPos;
			Label.nonLocalizedText = info;
			_label.color = color;
			Glow.color = color;
			Glow.UpdateAnchors();

			// The sign of the start offset is flipped at random on each Init.
			RandomizedAnimation.from *= (UnityEngine.Random.Range(0f, 1f) < 0.5f) ? 1 : -1;

			// The longest animation sets LiveTime. Its onFinish is cleared before Stop so that
			// stopping does not send the remove message, and it is set again just before Play.
			var aaa = _animationAutoPlay.collectedAnimations.GetLongest();
			LiveTime = aaa.totalDuration;
			aaa.onFinish = null;
			_animationAutoPlay.Stop();
			aaa.onFinish = () => { GameMessenger.Get<MessageInfoPlateRemove>().Send(this); };
			_animationAutoPlay.Play();

			base.Init();
		}

		protected override Vector3? GetWorldPosition()
		{
			return _worldPos;
		}
	}
}
