namespace Zenmetor.Actor
{
	using System;
	using UnityEngine;
	using Zenmetor.CharacterActor;
	using Zenmetor.ContractKiller3;

	/// <summary>
	/// Takes a throwable out (prepare or switch), holds it in the hand, throws it and puts it away.
	/// Each step plays its action on the base layer and calls the caller back when the animator
	/// raises the step's parameter; between steps the behaviour is idle.
	/// </summary>
	[Serializable]
	public class PlayerThrowingBehaviour : Actor.Behaviour
	{
		private const int PREPARE_ACTION_ID = 60;
		private const int SWITCH_ACTION_ID = 61;
		private const int THROW_ACTION_ID = 62;
		private const int HIDE_ACTION_ID = 63;

		static private int TAKE_THROWABLE_PARAM_ID = Animator.StringToHash("take_throwable");
		static private int THROWABLE_READY_PARAM_ID = Animator.StringToHash("throwable_ready");
		static private int RELEASE_THROWABLE_PARAM_ID = Animator.StringToHash("release_throwable");
		static private int THROWABLE_HIDDEN_PARAM_ID = Animator.StringToHash("throwable_hidden");

		[SerializeField]
		private string _handDummyName = "throwableHandPos";
		[SerializeField]
		private float _throwVelocity = 20f;
		[SerializeField]
		private float _throwLifeTime = 3f;

		private AnimationBehaviour _animationBeh;
		private Transform _hand;
		private ThrowableObject _throwableObject;
		private ThrowableWeapon _weapon;
		private bool _busy;

		public override void Init(Actor actor)
		{
			base.Init(actor);
			_animationBeh = ((ICharacterAnimation)actor).animationBehaviour;
			_hand = Utils.FindChildTransform(actor.transform, _handDummyName);
			if (_hand == null)
				_hand = actor.transform;
		}

		public override void Cleanup()
		{
			StopWatches();
			DestroyThrowableObject();
			_animationBeh = null;
			_hand = null;
			_weapon = null;
			_busy = false;
			base.Cleanup();
		}

		public bool IsInIdleNow()
		{
			return !_busy;
		}

		/// <summary>
		/// Takes the throwable out from the ammo weapon's pose. prepareCallback runs when the hand
		/// takes it, onComplete when it is ready to throw.
		/// </summary>
		public void Prepare(Action onComplete, Action prepareCallback, ThrowableWeapon weapon)
		{
			TakeOut(PREPARE_ACTION_ID, onComplete, prepareCallback, weapon);
		}

		/// <summary>
		/// As Prepare, from another throwable in the hand.
		/// </summary>
		public void Switch(Action onComplete, Action prepareCallback, ThrowableWeapon weapon)
		{
			TakeOut(SWITCH_ACTION_ID, onComplete, prepareCallback, weapon);
		}

		/// <summary>
		/// Puts the throwable into the hand, dropping one held before.
		/// </summary>
		public void PreThrow(ThrowableObject throwableObject)
		{
			DestroyThrowableObject();
			_throwableObject = throwableObject;
			if (_throwableObject != null)
				_throwableObject.AttachTo(_hand, Vector3.zero, Quaternion.identity);
		}

		/// <summary>
		/// Lets the held throwable fly when the hand releases it. Returns the point it is thrown
		/// from, the hand's position now.
		/// </summary>
		public Vector3 Throw(Vector3 direction, DestructibleActor target, Action onComplete)
		{
			Vector3 throwPoint = _hand.position;
			_busy = true;
			_animationBeh.AddParameterWatch(RELEASE_THROWABLE_PARAM_ID, delegate
			{
				_animationBeh.StopParameterWatch(RELEASE_THROWABLE_PARAM_ID);
				ThrowableObject thrown = _throwableObject;
				_throwableObject = null;
				if (thrown != null)
				{
					thrown.Detach();
					thrown.Throw(direction, target, _throwVelocity, _throwLifeTime);
				}
				Finish(onComplete);
			});
			_animationBeh.BaseLayerAction = THROW_ACTION_ID;
			return throwPoint;
		}

		/// <summary>
		/// Puts the throwable away; onComplete runs once it is gone from the hand.
		/// </summary>
		public void Hide(Action onComplete)
		{
			_busy = true;
			_animationBeh.AddParameterWatch(THROWABLE_HIDDEN_PARAM_ID, delegate
			{
				_animationBeh.StopParameterWatch(THROWABLE_HIDDEN_PARAM_ID);
				DestroyThrowableObject();
				_weapon = null;
				Finish(onComplete);
			});
			_animationBeh.BaseLayerAction = HIDE_ACTION_ID;
		}

		public void DestroyThrowableObject()
		{
			if (_throwableObject != null)
				UnityEngine.Object.Destroy(_throwableObject.gameObject);
			_throwableObject = null;
		}

		private void TakeOut(int actionId, Action onComplete, Action prepareCallback, ThrowableWeapon weapon)
		{
			_weapon = weapon;
			_busy = true;
			_animationBeh.AddParameterWatch(TAKE_THROWABLE_PARAM_ID, delegate
			{
				_animationBeh.StopParameterWatch(TAKE_THROWABLE_PARAM_ID);
				if (prepareCallback != null)
					prepareCallback();
			});
			_animationBeh.AddParameterWatch(THROWABLE_READY_PARAM_ID, delegate
			{
				_animationBeh.StopParameterWatch(THROWABLE_READY_PARAM_ID);
				Finish(onComplete);
			});
			_animationBeh.BaseLayerAction = actionId;
		}

		private void Finish(Action onComplete)
		{
			_busy = false;
			if (onComplete != null)
				onComplete();
		}

		private void StopWatches()
		{
			if (_animationBeh == null)
				return;
			_animationBeh.StopParameterWatch(TAKE_THROWABLE_PARAM_ID);
			_animationBeh.StopParameterWatch(THROWABLE_READY_PARAM_ID);
			_animationBeh.StopParameterWatch(RELEASE_THROWABLE_PARAM_ID);
			_animationBeh.StopParameterWatch(THROWABLE_HIDDEN_PARAM_ID);
		}
	}
}
