/*
 * Marker placed at a player node that fades in and out by setting the alpha of its child
 * renderers' materials. Fades last FadeTime and use real-time deltas. Cover states map to show or
 * hide. Start collects the materials and ends Invisible, which deactivates the object. Show
 * reactivates it, and a finished fade-out deactivates it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerNodeMark : MonoBehaviour
	{
		public enum CoverState
		{
			/// <summary>
			/// Safe and Danger both show the mark, and Blocked hides it.
			/// </summary>
			Safe,
			Danger,
			Blocked,
		}

		public PlayerNode Node { get; private set; }

		private float _timeLeft;
		public float FadeTime = 0.5f;
		private VisualState _visualState = VisualState.Invisible;
		private List<Material> _materials = new List<Material>();

		#region Visual state
		private enum VisualState
		{
			Appearing,
			Disappearing,
			Visible,
			Invisible,
		}

		public void SetState(CoverState state)
		{
			switch (state)
			{
				case CoverState.Danger:
				case CoverState.Safe:
					Show();
					break;
				case CoverState.Blocked:
					Hide();
					break;
			}
		}

		public void Setup(PlayerNode node)
		{
			Node = node;
			gameObject.SetActive(Node.IsVisible);
			var posNode = node;		// Node can be transitional, thus its position may vary
			// Follows the first link of each transitional node until it reaches a non-transitional
			// node or one with no links.
			while (posNode.IsTransitional && posNode.Links.Count > 0)
				posNode = posNode.Links[0].LinkedNode as PlayerNode;
			transform.position = posNode.transform.position;
		}

		public void Hide()
		{
			SetState(VisualState.Disappearing);
		}

		public void Show()
		{
			SetState(VisualState.Appearing);
		}

		public void Clear()
		{
			Node = null;
			Hide();
		}
		#endregion

		private void OnDestroy()
		{
			Node = null;
		}

		private void Start()
		{
			var renderers = transform.GetComponentsInChildren<Renderer>();
			foreach (var renderer in renderers)
				_materials.Add(renderer.material);
			SetState(VisualState.Invisible);
		}

		private void Update()
		{
			UpdateVisualState();
		}

		private void SetAlpha(float alpha)
		{
			foreach (Material mat in _materials)
			{
				Color col = mat.GetColor("_Color");
				col.a = alpha;
				mat.SetColor("_Color", col);
			}
		}

		private void SetState(VisualState state)
		{
			switch (state)
			{
				case VisualState.Visible:
					_timeLeft = 0;
					SetAlpha(1.0f);
					break;
				case VisualState.Invisible:
					_timeLeft = 0;
					gameObject.SetActive(false);
					break;
				case VisualState.Appearing:
					// When the mark is already appearing or visible, the fade timer and alpha are
					// left as they are, but the new state is still recorded below.
					if (_visualState == VisualState.Visible || _visualState == VisualState.Appearing)
						break;
					_timeLeft = FadeTime;
					SetAlpha(0.0f);
					gameObject.SetActive(true);
					break;
				case VisualState.Disappearing:
					// When the mark is already disappearing or invisible, the fade is not
					// restarted.
					if (_visualState == VisualState.Disappearing || _visualState == VisualState.Invisible)
						break;
					_timeLeft = FadeTime;
					SetAlpha(1.0f);
					break;
			}
			_visualState = state;
		}

		private void UpdateVisualState()
		{
			switch (_visualState)
			{
				case VisualState.Appearing:
					_timeLeft -= Env.realTime.Delta;
					if (_timeLeft <= 0)
						SetState(VisualState.Visible);
					// Alpha rises linearly. With a FadeTime of 0.5 and 0.2 elapsed, _timeLeft is
					// 0.3 and alpha is 0.4.
					SetAlpha(1.0f - _timeLeft / FadeTime);
					break;
				case VisualState.Disappearing:
					_timeLeft -= Env.realTime.Delta;
					// Reaching Invisible deactivates the object, so Update stops running until
					// Show reactivates it.
					if (_timeLeft <= 0)
						SetState(VisualState.Invisible);
					// Alpha falls linearly. With 0.3 left of 0.5, alpha is 0.6.
					SetAlpha(_timeLeft / FadeTime);
					break;
			}
		}
	}
}
