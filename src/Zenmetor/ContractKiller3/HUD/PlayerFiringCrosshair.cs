/*
 * Drives the firing crosshair from messages. The four accuracy bars spread with weapon dispersion.
 * The layout switches between first person (bars and center dot) and third person (the third-view
 * image). Weapons implementing IWeaponWithHidableCrosshair can hide the whole crosshair in first
 * person. _currentView and _isActive are kept so that weapon-change messages can rebuild the
 * current layout.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerFiringCrosshair : MonoBehaviour, MessagePlayerAccuracyChanged.ISubscriber, MessageCrosshairVisibility.ISubscriber, MessageViewChangeStarted.ISubscriber, MessageViewChangeImmediately.ISubscriber, MessagePlayerWeaponChangeStarted.ISubscriber, MessagePlayerWeaponChangeFinished.ISubscriber
	{
		public GameObject MainCross;
		public GameObject LeftBar;
		public GameObject RightBar;
		public GameObject TopBar;
		public GameObject BottomBar;
		public GameObject Center;
		public GameObject ThirdViewImage;

		private bool _isActive = true;
		private ViewType _currentView = ViewType.ThirdPerson;

		#region MessagePlayerAccuracyChanged.ISubscriber
		public void OnAccuracyChanged(float dispersion)
		{
			if (!_isActive)
				return;

			float cameraFOV = GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView;
			float spreadAngle = AmmoWeapon.DispersionToSpreadAngle(dispersion);
			// The spread angle becomes a fraction of the camera's field of view, scaled by
			// Utils.GetHeight(). For example, a height of 720, a 3° spread and a 60° FOV give an
			// offset of 36.
			float barOffset = Utils.GetHeight() * spreadAngle / cameraFOV;

			LeftBar.transform.localPosition = Vector3.left * barOffset;
			RightBar.transform.localPosition = Vector3.right * barOffset;
			TopBar.transform.localPosition = Vector3.up * barOffset;
			BottomBar.transform.localPosition = Vector3.down * barOffset;

			// The bars are switched off and on again only when they are already shown, so bars
			// hidden in third person stay hidden.
			if (TopBar.activeSelf)
			{
				SetBarsVisibility(false);
				SetBarsVisibility(true);
			}
		}
		#endregion

		#region MessageCrosshairVisibility.ISubscriber
		public void OnCrosshairVisibilityChanged(bool visible)
		{
			MainCross.SetActive(visible);
		}
		#endregion

		#region MessageViewChangeImmediately.ISubscriber implementation
		public void OnViewChangeImmediately(ViewType viewType)
		{
			_currentView = viewType;
			SwitchView(viewType == ViewType.FirstPerson);
		}
		#endregion

		#region MessageViewChangeStarted.ISubscriber implementation
		public void OnViewChangeStarted(ViewType viewType)
		{
			_currentView = viewType;
			SwitchView(viewType == ViewType.FirstPerson);
		}
		#endregion

		#region MessagePlayerWeaponChangeStarted.ISubscriber
		public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
		{
			bool wasActive = _isActive;
			// The crosshair counts as active unless the new weapon implements
			// IWeaponWithHidableCrosshair, in which case its crosshairIsVisible decides.
			_isActive = true;
			if (weapon is IWeaponWithHidableCrosshair)
				_isActive = (weapon as IWeaponWithHidableCrosshair).crosshairIsVisible;
			// The layout is rebuilt here only when the crosshair goes from active to inactive.
			// OnPlayerWeaponChangeFinished rebuilds it in every case.
			if (wasActive && wasActive != _isActive)
				SwitchView(_currentView == ViewType.FirstPerson);
		}
		#endregion

		#region MessagePlayerWeaponChangeFinished.ISubscriber
		public void OnPlayerWeaponChangeFinished(PlayerWeapon weapon)
		{
			SwitchView(_currentView == ViewType.FirstPerson);
		}
		#endregion

		private void Awake()
		{
			// Starts in the third-person layout, matching the default _currentView.
			SwitchView(false);
		}

		private void Start()
		{
			GameMessenger.Get<MessagePlayerAccuracyChanged>().Subscribe(this);
			GameMessenger.Get<MessageCrosshairVisibility>().Subscribe(this);
			GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessagePlayerWeaponChangeFinished>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		private void SwitchView(bool firstView)
		{
			// In third person the object is always active. In first person it is active only while
			// _isActive is true.
			gameObject.SetActive(!firstView || _isActive);
			if (ThirdViewImage != null)
				ThirdViewImage.SetActive(!firstView);
			SetBarsVisibility(firstView);
			Center.SetActive(firstView);
		}

		private void SetBarsVisibility(bool visivle)
		{
			LeftBar.SetActive(visivle);
			RightBar.SetActive(visivle);
			TopBar.SetActive(visivle);
			BottomBar.SetActive(visivle);
		}
	}
}
