/*
 * Places one randomly chosen effect prefab, hidden, at each child named MountPointName when the
 * object starts. EnableEffects reveals the effects one at a time across a duration and then runs a
 * callback, and DisableEffects cancels that and hides them all. SentryGunModel uses this before
 * its death explosion.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.SentryGun
{
	public class SentryGunSparks : MonoBehaviour
	{
		public GameObject[] EffectPrototypes;
		public string MountPointName = "fxMount";
		private List<GameObject> _effectInstances;

		public bool effectsEnabled
		{
			get; private set;
		}
		
		void Start()
		{
			// GetComponentsInChildren includes this object's own transform, so the root can also
			// be a mount.
			List<Transform> mountPoints = new List<Transform>(GetComponentsInChildren<Transform>()).FindAll(
				delegate (Transform t) { return t.name.Equals(MountPointName); });
			_effectInstances = new List<GameObject>(mountPoints.Count);
			for (int i = 0; i < mountPoints.Count; ++i)
			{
				// The integer Random.Range excludes its upper bound, so any prototype can be
				// picked.
				GameObject prototype = EffectPrototypes[UnityEngine.Random.Range(0, EffectPrototypes.Length)];
				GameObject instance = MonoBehaviour.Instantiate(prototype) as GameObject;
				instance.transform.parent = mountPoints[i];
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.SetActive(false);
				_effectInstances.Add(instance);
			}
		}

		public void EnableEffects(float time, System.Action onComplete)
		{
			effectsEnabled = true;
			StartCoroutine(WorkerCoroutine(time, onComplete));
		}
		
		public void DisableEffects()
		{
			// Stopping the worker also cancels its pending onComplete callback.
			StopAllCoroutines();
			foreach (GameObject instance in _effectInstances)
			{
				instance.SetActive(false);
			}
			effectsEnabled = false;
		}

		IEnumerator WorkerCoroutine(float time, System.Action onComplete)
		{
			float startTime = Time.time;
			float startCount = 0f;
			// startCount is zero, so the next loop does nothing and the interval is the duration
			// over the mount count; 3 s across 4 mounts shows one every 0.75 s.
			float interval = time / (_effectInstances.Count - startCount);
			int i = 0;
			for (i = 0; i < startCount; ++i)
			{
				_effectInstances[i].GetComponent<ParticleSystem>().Simulate(0f, true, true);
				_effectInstances[i].SetActive(true);
			}
			// After every effect is shown, the loop keeps waiting until the full time has passed
			// before calling back.
			while (Time.time - startTime < time)
			{
				if (i < _effectInstances.Count)
				{
					_effectInstances[i].GetComponent<ParticleSystem>().Simulate(0f, true, true);
					_effectInstances[i++].SetActive(true);
				}
				yield return new WaitForSeconds(interval);
			}
			if (onComplete != null)
			{
				onComplete();
			}
		}
		
		void Update ()
		{
		}
	}
}
