/*
 * Builds a detection level from objects reported each frame and lets it decay when nothing is
 * reported. DetectObject adds the coefficient of the first configured component type found on the
 * object. Update turns that frame's sum into growth of the current level, then resets the sum and
 * the detector map, so reports made between two Updates count once, at the next Update. The level
 * stays between zero and the reaction level.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DetectionController : MonoBehaviour, IObjectDetectionController
	{
		protected bool _detectionEnabled;

		private float _detectionValue;

		protected float _currentDetectionLevel;

		protected float _reactionLevel = 1f;

		protected Dictionary<UnityEngine.Object, GameObject> _lastDetectors = new Dictionary<UnityEngine.Object, GameObject>();

		protected Dictionary<Type, float> _detectionParameters = new Dictionary<Type, float>();

		protected virtual void Update()
		{
			if (_detectionEnabled)
			{
				if (_detectionValue > 0f)
				{
					// Growth stops at the reaction level, and decay is one unit per real second.
					// Example: a sum of 2 over 0.5 s adds 1.
					if (_currentDetectionLevel < _reactionLevel)
					{
						_currentDetectionLevel += _detectionValue * Env.realTime.Delta;
					}
				}
				else if (_currentDetectionLevel > 0f)
				{
					_currentDetectionLevel -= Env.realTime.Delta;
				}
			}
			_currentDetectionLevel = Mathf.Clamp(_currentDetectionLevel, 0f, _reactionLevel);
			_detectionValue = 0f;
			_lastDetectors.Clear();
		}

		public virtual void Init(List<Type> objectsTypes)
		{
			_detectionParameters = new Dictionary<Type, float>();
			foreach (Type objectsType in objectsTypes)
			{
				_detectionParameters.Add(objectsType, 1f);
			}
			_reactionLevel = 1f;
			_detectionEnabled = true;
		}

		public void DetectObject(UnityEngine.Object detector, GameObject detectedObject)
		{
			// Dictionary enumeration order decides which type matches first. Each report adds only
			// one coefficient, but several reports in one frame add up.
			using (Dictionary<Type, float>.Enumerator enumerator = _detectionParameters.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<Type, float> current = enumerator.Current;
					UnityEngine.Component component = detectedObject.GetComponent(current.Key);
					if (component != null)
					{
						_detectionValue += current.Value;
						_lastDetectors[detector] = detectedObject;
						return;
					}
				}
			}
		}

		protected virtual void ClearDetectionLevel()
		{
			_detectionEnabled = true;
			_currentDetectionLevel = 0f;
		}

		protected virtual void DetectionProgressChanged(float progress)
		{
		}

		protected virtual void FinishDetection()
		{
		}

		protected void StopDetection()
		{
			_detectionEnabled = false;
		}
	}
}
