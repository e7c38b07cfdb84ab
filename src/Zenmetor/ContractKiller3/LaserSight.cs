using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A sniper's laser: a ray from the sight to what it aims at (the targeter's point, or straight
	/// ahead), and a flash at the sight that a boost brings up to full before the shot and an
	/// unboost takes down again.
	/// </summary>
	public class LaserSight : MonoBehaviour
	{
		private const float RAY_LENGTH = 200f;

		public LineRenderer Ray;
		public Transform Flash;

		public Func<Vector3> TargeterOverride;

		private bool _on;
		private bool _rayOn = true;
		private float _boost;
		private Coroutine _boostRoutine;

		public void Switch(bool on)
		{
			_on = on;
			_rayOn = true;
			if (!on)
				SetBoost(0f);
			UpdateRay();
		}

		public void SwitchRay(bool on)
		{
			_rayOn = on;
			UpdateRay();
		}

		/// <summary>
		/// The flash grows to full over duration seconds; then onMax is called.
		/// </summary>
		public void PlayBoost(float duration, Action onMax)
		{
			StartBoost(1f, duration, onMax);
		}

		public void PlayUnBoost(float duration, Action onDone)
		{
			StartBoost(0f, duration, onDone);
		}

		private void StartBoost(float target, float duration, Action onDone)
		{
			if (_boostRoutine != null)
				StopCoroutine(_boostRoutine);
			_boostRoutine = StartCoroutine(Boost(target, duration, onDone));
		}

		private IEnumerator Boost(float target, float duration, Action onDone)
		{
			float from = _boost;
			for (float time = 0f; time < duration; time += Time.deltaTime)
			{
				SetBoost(Mathf.Lerp(from, target, time / duration));
				yield return null;
			}
			SetBoost(target);
			_boostRoutine = null;
			if (onDone != null)
				onDone();
		}

		private void SetBoost(float boost)
		{
			_boost = boost;
			if (Flash != null)
			{
				Flash.gameObject.SetActive(boost > 0f);
				Flash.localScale = Vector3.one * boost;
			}
		}

		private void LateUpdate()
		{
			UpdateRay();
		}

		private void UpdateRay()
		{
			if (Ray == null)
				return;
			Ray.enabled = _on && _rayOn;
			if (!Ray.enabled)
				return;
			Vector3 start = transform.position;
			Vector3 end = TargeterOverride != null ? TargeterOverride() : start + transform.forward * RAY_LENGTH;
			Ray.SetVertexCount(2);
			Ray.SetPosition(0, start);
			Ray.SetPosition(1, end);
		}
	}
}
