/*
 * Colors the throwing crosshair each frame. While a consumable weapon is selected, a ray from the
 * main camera, limited to that weapon's range, is tested against the KnifeArea layer. The sprites
 * turn TargetedColor when the hit belongs to a BaseAIUnit, and NormalColor otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerThrowingCrosshair : MonoBehaviour
	{
		public Color NormalColor = Color.white;
		public Color TargetedColor = Color.red;
		private Color _targetColor;

		[SerializeField]
		private List<UISprite> _sprites;

		private PlayerController _playerController;

		private int KNIFE_AREA_MASK;

		private void Awake()
		{
			// The layer index becomes a single-bit mask, so layer 9 gives 512 and the raycast only
			// hits that layer.
			KNIFE_AREA_MASK = 1 << LayerMask.NameToLayer("KnifeArea");
		}

		private void Start()
		{
			_playerController = GameplayController.PlayerController;
		}

		private void OnDestroy()
		{
		}

		private void Update()
		{
			// With no consumable weapon selected, the colors are left unchanged.
			if (_playerController.ConsumableWeaponController.GetCurrentWeapon() == null)
			{
				return;
			}

			RaycastHit hit;
			float range = _playerController.ConsumableWeaponController.GetCurrentWeaponRange();

			if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward, out hit, range, KNIFE_AREA_MASK))
			{
				var unit = NGUITools.FindInParents<Unit>(hit.collider.transform);
				if (unit is BaseAIUnit)
				{
					_targetColor = TargetedColor;
				}
				else
				{
					_targetColor = NormalColor;
				}
			}
			else
			{
				_targetColor = NormalColor;
			}
			UpdateColor();
		}

		private void UpdateColor()
		{
			foreach (var sprite in _sprites)
			{
				sprite.color = _targetColor;
			}
		}
	}
}
