using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The wreck left by an explosion: its pieces (the children) show up where they lie in the
	/// prefab, stay for the corpse time, then are hidden and the owner told; Rewind puts every
	/// piece back and hides them for a reused unit.
	/// </summary>
	public class ComplexExplosion : MonoBehaviour
	{
		private readonly List<Transform> _pieces = new List<Transform>();
		private readonly List<Vector3> _positions = new List<Vector3>();
		private readonly List<Quaternion> _rotations = new List<Quaternion>();
		private Coroutine _hiding;

		private void Awake()
		{
			foreach (Transform piece in transform)
			{
				_pieces.Add(piece);
				_positions.Add(piece.localPosition);
				_rotations.Add(piece.localRotation);
			}
		}

		public void Explode(float disappearanceTime, Action onHidden)
		{
			gameObject.SetActive(true);
			SetPiecesActive(true);
			if (_hiding != null)
				StopCoroutine(_hiding);
			_hiding = StartCoroutine(HideAfter(disappearanceTime, onHidden));
		}

		public void Rewind()
		{
			if (_hiding != null)
				StopCoroutine(_hiding);
			_hiding = null;
			for (int i = 0; i < _pieces.Count; i++)
			{
				_pieces[i].localPosition = _positions[i];
				_pieces[i].localRotation = _rotations[i];
			}
			SetPiecesActive(false);
		}

		private IEnumerator HideAfter(float time, Action onHidden)
		{
			yield return new WaitForSeconds(time);
			SetPiecesActive(false);
			_hiding = null;
			if (onHidden != null)
				onHidden();
		}

		private void SetPiecesActive(bool active)
		{
			foreach (var piece in _pieces)
				piece.gameObject.SetActive(active);
		}
	}
}
