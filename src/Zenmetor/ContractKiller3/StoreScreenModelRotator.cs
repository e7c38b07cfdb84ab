/*
 * Shows a store model that spins about its vertical axis, either by dragging or on its own, and
 * can also ease it to a set angle. Init loads a model and moves the children of its rotation pivot
 * under RotationPivot and the children of its "StaticPivot" child under StaticPivot. It then
 * destroys the loaded shell and plays the show animation. OnPress and OnDrag record the drag
 * direction and speed, which Update carries on with once the press ends. Any NaN rotation resets
 * to identity.
 */
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenModelRotator : MonoBehaviour
	{
		public Transform RotationPivot;

		public Transform StaticPivot;

		public float DragRotateSpeedY = 1f;

		public float DragRotateSpeedX = 1f;

		public float MaxDragRotateSpeedX = 12f;

		public float RightPanelWidth;

		public Zenmetor.UIAnimation.UIAnimation ShowAnimation;

		public bool AutorotationEnabled = true;

		public float AutorotationDamping = 3f;

		private float _autoRotateSpeed;

		private float _stopAcceleration;

		private bool _pressed;

		private float _lastRotateSpeed;

		private float _lastTouchSign;

		private float _lastTouchTime;

		private bool _autorotation;

		private Quaternion _autorotationAngle;

		private void Awake()
		{
			this._autoRotateSpeed = RefUtils.GetFloat(Env.play.reference, "store_auto_rotate_speed");
			this._stopAcceleration = RefUtils.GetFloat(Env.play.reference, "store_stop_acceleration_speed");
			this._pressed = false;
			// Fits this object to the screen width minus the right panel and centres it there;
			// e.g. width 1280 and panel 400 give scale 880 at x 440.
			float width = Utils.GetWidth() - this.RightPanelWidth;
			base.transform.localPosition = new Vector3(width / 2f, base.transform.localPosition.y, base.transform.localPosition.z);
			base.transform.localScale = new Vector3(width, base.transform.localScale.y, base.transform.localScale.z);
			// With sign -1 and the auto speed, the idle spin turns in the negative direction about
			// up.
			this._lastTouchSign = -1f;
			this._lastRotateSpeed = this._autoRotateSpeed;
			this.ShowAnimation.SetSkipFrame(2);
		}

		private void ResetRotation()
		{
			this.RotationPivot.rotation = Quaternion.identity;
		}

		private void Update()
		{
			if (!this._pressed)
			{
				// After a release, the fling speed eases toward the auto speed at a rate of
				// _stopAcceleration per second.
				this._lastRotateSpeed = Mathf.Lerp(this._lastRotateSpeed, this._autoRotateSpeed, this._stopAcceleration * Time.deltaTime);
				if (float.IsNaN(this._lastRotateSpeed))
				{
					this._lastRotateSpeed = 0f;
				}
				// The eased turn waits until the show animation has stopped or passed 0.7; until
				// then, the normal spin runs.
				if (this._autorotation && (!this.ShowAnimation.isPlaying || this.ShowAnimation.factor > 0.7f))
				{
					this.RotationPivot.localRotation = Quaternion.Lerp(this.RotationPivot.localRotation, this._autorotationAngle, Time.deltaTime * this.AutorotationDamping);
					// The eased turn ends within 0.01 degrees of the target, and the plain spin
					// resumes.
					this._autorotation = (Mathf.Abs(Quaternion.Angle(this.RotationPivot.localRotation, this._autorotationAngle)) > 0.01f);
				}
				else
				{
					float rotateDelta = this._lastTouchSign * this._lastRotateSpeed * Time.deltaTime;
					this.RotationPivot.Rotate(Vector3.up, rotateDelta);
				}
				if (Utils.ContainsNaN(this.RotationPivot.rotation))
				{
					this.ResetRotation();
				}
			}
		}

		public void Init(string modelPath)
		{
			this.Init(modelPath, null);
		}

		public void Init(string modelPath, Action<GameObject> modificateModel)
		{
			this.Clear();
			GameObject model = Utils.LoadAndInstantiate(modelPath);
			// The callback runs before the null check, so it may receive null.
			LangUtils.InvokeEvent<GameObject>(modificateModel, model);
			if (model == null)
			{
				return;
			}
			foreach (Transform child in StoreScreenModelRotator.GetChildren(this.GetRotationPivot(model)))
			{
				Utils.PlaceUnder(child.gameObject, this.RotationPivot);
			}
			Transform staticPivot = model.transform.FindChild("StaticPivot");
			if (staticPivot != null)
			{
				foreach (Transform child in StoreScreenModelRotator.GetChildren(staticPivot))
				{
					Utils.PlaceUnder(child.gameObject, this.StaticPivot);
				}
			}
			UnityEngine.Object.Destroy(model);
			this.ShowAnimation.ForcePlay();
			if (this.AutorotationEnabled)
			{
				this.SetAutorotation(new Vector3(0f, 180f, 0f));
			}
		}

		public void Clear()
		{
			this.RotationPivot.DestroyChildren();
			this.StaticPivot.DestroyChildren();
		}

		/// <summary>
		/// Copies the children into an array first, so the loops in Init do not read the parent's
		/// child list while children are being moved.
		/// </summary>
		private static Transform[] GetChildren(Transform parent)
		{
			Transform[] children = new Transform[parent.childCount];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = parent.GetChild(i);
			}
			return children;
		}

		private void OnPress(bool isPressed)
		{
			this._pressed = isPressed;
			if (this._pressed)
			{
				// Stamps the press time so that the first drag measures its interval from the
				// press.
				this._lastTouchTime = Time.time;
				this._lastRotateSpeed = this._autoRotateSpeed;
			}
		}

		private void OnDrag(Vector2 delta)
		{
			this._autorotation = false;
			// A drag to the right gives a negative turn, and a zero delta also gives -1, since
			// Mathf.Sign(0) is 1.
			this._lastTouchSign = -Mathf.Sign(delta.x);
			float deltaX = Mathf.Abs(delta.x * this.DragRotateSpeedX);
			// This is a cap per event; e.g. 12 at 60 fps allows 0.2 degrees.
			deltaX = Mathf.Clamp(deltaX, 0f, this.MaxDragRotateSpeedX * Time.deltaTime);
			this.RotationPivot.Rotate(Vector3.up, this._lastTouchSign * deltaX);
			if (Utils.ContainsNaN(this.RotationPivot.rotation))
			{
				this.ResetRotation();
			}
			// A zero interval gives infinity, which is clamped to 100, while 0/0 gives NaN, which
			// Update zeroes.
			this._lastRotateSpeed = Mathf.Clamp(deltaX / (Time.time - this._lastTouchTime), 0f, 100f);
			this._lastTouchTime = Time.time;
		}

		/// <summary>
		/// A weapon's pivot wins over a drone's; if neither is found, the model root is used.
		/// </summary>
		public Transform GetRotationPivot(GameObject modelGO)
		{
			StoreWeaponModel weaponModel = modelGO.GetComponent<StoreWeaponModel>();
			if (weaponModel != null)
			{
				return weaponModel.RotationPivot;
			}
			StoreSupportDroneModel droneModel = modelGO.GetComponent<StoreSupportDroneModel>();
			if (droneModel != null)
			{
				return droneModel.RotationPivot;
			}
			return modelGO.transform;
		}

		public void SetAutorotation(Vector3 angle)
		{
			this._autorotationAngle = Quaternion.Euler(angle);
			this._autorotation = true;
		}
	}
}
