using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The arc a thrown body follows under gravity, sampled every timeStep seconds from a start
	/// point and velocity until it meets a collider of collisionLayers or maxStepsCount points are
	/// placed. Subclasses draw the points (a line, a ribbon).
	/// </summary>
	public abstract class BallisticTrajectory : MonoBehaviour
	{
		public int maxStepsCount = 30;

		public float timeStep = 0.05f;

		public LayerMask collisionLayers = -1;

		public List<Vector3> positions { get; private set; }

		/// <summary>
		/// Instantiates the trajectory prefab of that name from Resources.
		/// </summary>
		public static BallisticTrajectory Load(string prefabName)
		{
			var prefab = Resources.Load(prefabName) as GameObject;
			if (prefab == null)
				return null;
			var go = Object.Instantiate(prefab) as GameObject;
			return go.GetComponent<BallisticTrajectory>();
		}

		protected virtual void Awake()
		{
			positions = new List<Vector3>(maxStepsCount);
			Init(maxStepsCount);
		}

		protected abstract void Init(int stepsCount);

		protected abstract void PreUpdate();

		protected abstract void PostUpdate();

		protected virtual void SetPosition(int id, Vector3 pos)
		{
			if (id < positions.Count)
				positions[id] = pos;
			else
				positions.Add(pos);
		}

		/// <summary>
		/// p(t) = start + velocity t + gravity t² / 2; the last point is where the arc meets a
		/// collider, when it does.
		/// </summary>
		public void UpdateTrajectory(Vector3 start, Vector3 velocity)
		{
			if (positions == null)
				Awake();
			PreUpdate();
			positions.Clear();

			Vector3 gravity = Physics.gravity;
			Vector3 previous = start;
			SetPosition(0, start);
			for (int i = 1; i < maxStepsCount; ++i)
			{
				float t = i * timeStep;
				Vector3 point = start + velocity * t + gravity * (0.5f * t * t);
				Vector3 step = point - previous;
				RaycastHit hit;
				if (step.sqrMagnitude > 0f && Physics.Raycast(previous, step.normalized, out hit, step.magnitude, collisionLayers.value))
				{
					SetPosition(i, hit.point);
					break;
				}
				SetPosition(i, point);
				previous = point;
			}
			PostUpdate();
		}

		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
