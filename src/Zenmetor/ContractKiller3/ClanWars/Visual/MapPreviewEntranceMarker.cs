using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// The marker of an entrance cell in the store's map preview. It stays over its hex as the
	/// map camera sees it, while the marker itself is drawn by the menu's camera.
	/// </summary>
	public class MapPreviewEntranceMarker : UIElement
	{
		private Transform _target;
		private Camera _mapCamera;

		public void Init(Transform target, Camera mapCamera)
		{
			_target = target;
			_mapCamera = mapCamera;
			Follow();
		}

		private void LateUpdate()
		{
			Follow();
		}

		private void Follow()
		{
			if (_target == null || _mapCamera == null)
				return;
			Camera uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
			if (uiCamera == null)
				return;
			Vector3 viewport = _mapCamera.WorldToViewportPoint(_target.position);
			viewport.z = 0f;
			transform.position = uiCamera.ViewportToWorldPoint(viewport);
		}
	}
}
