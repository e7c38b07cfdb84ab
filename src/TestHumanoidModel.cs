/*
 * Drives the one HumanoidModelMB found in the scene through its idle, covered, shooting,
 * motion-shooting and relocation states from an immediate-mode GUI panel. Start places the model
 * at LocationMarker with the chosen weapon grip. OnGUI sends transition requests, and their
 * callbacks store the delivered state model in _currentModel, which decides which per-state
 * buttons are drawn. Each frame Update orbits this object around the world origin from keys and
 * lets the right mouse button move and turn LocationMarker, the destination for every path and
 * pose request. Shots fire small physics spheres from FireDummy.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

public class TestHumanoidModel : MonoBehaviour
{
	public Transform FireDummy;
	public Transform Target;
	public Transform LocationMarker;
	public GameObject RifleModel;
	public GameObject PistolModel;
	public GameObject MinigunModel;

	private LineRenderer _lineRenderer;
	private int _toolbarSelection;
	private IdlePoses _idlePose;
	private CoveredPoses _coveredPose;
	private ShootingPoses _shootingPose;
	private AIHumanoidWeaponGrip _weaponGrip;
	private INavigation _navigation;
	/// <summary>
	/// Holds the state model the latest transition callback delivered; it is set to null right
	/// after each request, and the per-state panels at the end of OnGUI show only while it holds a
	/// model of a matching interface.
	/// </summary>
	private object _currentModel;
	private bool _idleLookAtEnabled;
	/// <summary>
	/// Zero means no shot has been recorded yet, so MakeShot reports 0 for the first shot.
	/// </summary>
	private float _lastShotTime;
	private float _lastShotDuration;
	private float _timeScale = 1f;
	private float _shotInterval = 0.5f;

	public void Update()
	{
		UpdateControls();
		UpdateCoverPosition();
		Debug.DrawRay(FireDummy.position, FireDummy.forward * 20f, Color.yellow, 0f, true);
	}

	public void Start()
	{
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.enabled = false;
		AnimatorTools.DISABLE = false;
		var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;
		UpdateWeaponModels();
		_navigation = new Navigation(point => point, point => point);
		// The last argument is true only for the assault rifle grip; _weaponGrip still holds its
		// default, the first enum value, at this point.
		humanoid.HumanoidModel.Init(LocationMarker.position, LocationMarker.forward, _weaponGrip, _weaponGrip == AIHumanoidWeaponGrip.AssaultRifle);
	}

	private void UpdateWeaponModels()
	{
		RifleModel.SetActive(_weaponGrip == AIHumanoidWeaponGrip.AssaultRifle);
		PistolModel.SetActive(_weaponGrip == AIHumanoidWeaponGrip.Pistol);
		MinigunModel.SetActive(_weaponGrip == AIHumanoidWeaponGrip.Minigun);
	}

	public void OnGUI()
	{
		var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;
		GUILayout.Label("Use WASD to move camera");
		GUILayout.Label("click and drag with right mouse button to relocate cover");
		AnimatorTools.DISABLE = !GUILayout.Toggle(!AnimatorTools.DISABLE, "Enable LookAt");

		// The toolbar index is cast straight to the enum, so the label at position i selects grip
		// value i.
		var grip = (AIHumanoidWeaponGrip)GUILayout.Toolbar((int)_weaponGrip, new string[]{"AssaultRifle", "Pistol", "Minigun"});
		if (grip != _weaponGrip)
		{
			_weaponGrip = grip;
			IHumanoidModel model = humanoid.HumanoidModel;
			model.Init(model.position, model.direction, _weaponGrip, _weaponGrip == AIHumanoidWeaponGrip.AssaultRifle);
			UpdateWeaponModels();
		}

		float timeScale = GUILayout.HorizontalSlider(_timeScale, 0.1f, 1f, GUILayout.Width(400f));
		// This sets the global time scale, so it also slows the camera movement in UpdateControls,
		// which uses Time.deltaTime.
		Time.timeScale = timeScale;
		_timeScale = timeScale;

		_toolbarSelection = GUILayout.Toolbar(_toolbarSelection, new string[]{"Idle", "Covered", "Shooting"});

		if (GUILayout.Button("To Motion Shooting"))
		{
			// Requests a path from the humanoid to LocationMarker while aiming at Target; each of
			// the two callbacks stores the model it receives.
			humanoid.HumanoidModel.ToMotionShooting(
				_navigation.CalculatePath(new Vector3[]{humanoid.transform.position, LocationMarker.position}, true),
				() => Target.transform.position,
				motionShootingModel => { _currentModel = motionShootingModel; },
				shootingModel => { _currentModel = shootingModel; });
			_currentModel = null;
		}

		switch (_toolbarSelection)
		{
			case 0:
				OnGUI_Idle();
				break;
			case 1:
				OnGUI_Covered();
				break;
			case 2:
				OnGUI_Shooting();
				break;
		}

		if (GUILayout.Button("HIT"))
		{
			humanoid.HumanoidModel.Hit();
		}

		if (GUILayout.Button("Setup in place"))
		{
			// Transitions without moving. The idle case resets the look-at flag so the Enable
			// LookAt button is offered for the new idle model.
			switch (_toolbarSelection)
			{
				case 0:
					_idleLookAtEnabled = false;
					humanoid.HumanoidModel.ToIdle(_idlePose, (IHumanoidIdleModel m) =>
					{
						LogWarning("Idle ready");
						_currentModel = m;
					});
					break;
				case 1:
					humanoid.HumanoidModel.ToCovered(_coveredPose, (IHumanoidCoveredModel m) =>
					{
						LogWarning("Covered ready");
						_currentModel = m;
					});
					break;
				case 2:
					humanoid.HumanoidModel.ToShooting(_shootingPose, () => Target.position, (IHumanoidShootingModel m) =>
					{
						LogWarning("Shooting ready");
						_currentModel = m;
					});
					break;
			}
			_currentModel = null;
		}

		// Relocate handles only the Idle and Covered tabs, so these buttons are hidden on the
		// Shooting tab.
		if (_toolbarSelection != 2)
		{
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("Relocate Run"))
			{
				Relocate(MotionPoses.Run);
			}
			if (GUILayout.Button("Relocate Walk"))
			{
				Relocate(MotionPoses.Walk);
			}
			GUILayout.EndHorizontal();
		}

		if (_currentModel is IHumanoidShootingModel)
		{
			GUILayout.Label("Shot interval: " + _shotInterval);
			_shotInterval = GUILayout.HorizontalSlider(_shotInterval, 0.1f, 1f, GUILayout.Width(300f));
			var shootingModel = _currentModel as IHumanoidShootingModel;
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("StartIdle"))
			{
				shootingModel.StartIdle();
			}
			if (GUILayout.Button("StartFiring"))
			{
				shootingModel.StartFiring(_shotInterval, MakeShot);
			}
			GUILayout.EndHorizontal();
			GUILayout.Label("Time between two last shots" + _lastShotDuration.ToString("0.000"));
			if (GUILayout.Button("Do reload button"))
			{
				shootingModel.DoReload(2f, () => LogWarning("Reloaded"));
			}
		}

		// These three panels are exclusive: a model matching an earlier test hides the later ones.
		if (_currentModel is IHumanoidCoveredModel)
		{
			var coveredModel = _currentModel as IHumanoidCoveredModel;
			if (GUILayout.Button("Do reload button"))
			{
				coveredModel.DoReload(() => LogWarning("Reloaded"));
			}
			if (GUILayout.Button("Do Idle anim"))
			{
				coveredModel.DoIdleAnim(() => LogWarning("Idle anim played"));
			}
			if (GUILayout.Button("Do SwitchWeapon"))
			{
				coveredModel.DoSwitchWeapon(() => LogWarning("Weapon switched"), () => LogWarning("Weapon switch finished"));
			}
		}
		else if (_currentModel is IHumanoidMotionShootingModel)
		{
			GUILayout.Label("MotionShooting");
			var motionShootingModel = _currentModel as IHumanoidMotionShootingModel;
			GUILayout.BeginHorizontal();
			if (GUILayout.Button("StartIdle"))
			{
				motionShootingModel.StartIdle();
			}
			if (GUILayout.Button("StartFiring"))
			{
				motionShootingModel.StartFiring(_shotInterval, MakeShot);
			}
			GUILayout.EndHorizontal();
		}
		else if (_currentModel is IHumanoidIdleModel)
		{
			var idleModel = _currentModel as IHumanoidIdleModel;
			if (!_idleLookAtEnabled)
			{
				if (GUILayout.Button("Enable LookAt"))
				{
					idleModel.EnableLookAt(() => Target.transform.position);
					_idleLookAtEnabled = true;
				}
			}
			else if (GUILayout.Button("Disable LookAt"))
			{
				idleModel.DisableLookAt();
				_idleLookAtEnabled = false;
			}
		}
	}

	private void OnGUI_Idle()
	{
		_idlePose = RenderEnumSelector<IdlePoses>(_idlePose);
	}

	private void OnGUI_Covered()
	{
		_coveredPose = RenderEnumSelector<CoveredPoses>(_coveredPose);
	}

	private void OnGUI_Shooting()
	{
		_shootingPose = RenderEnumSelector<ShootingPoses>(_shootingPose);
	}

	/// <summary>
	/// Requests a walk or run from the humanoid to LocationMarker, ending in the pose picked on the
	/// current tab and facing the marker's forward. The first callback stores the motion model, the
	/// second the final idle or covered model. On the Shooting tab nothing is requested and only
	/// _currentModel is cleared.
	/// </summary>
	private void Relocate(MotionPoses motionPose)
	{
		var humanoid = FindObjectOfType(typeof(HumanoidModelMB)) as HumanoidModelMB;
		switch (_toolbarSelection)
		{
			case 0:
				humanoid.HumanoidModel.RelocateToIdle(motionPose,
					_navigation.CalculatePath(new Vector3[]{humanoid.transform.position, LocationMarker.position}, true),
					LocationMarker.forward, _idlePose,
					(IHumanoidMotionModel m) =>
					{
						LogWarning("Motion started");
						_currentModel = m;
					},
					(IHumanoidIdleModel m) =>
					{
						LogWarning("Relocated Idle ready");
						_currentModel = m;
					});
				break;
			case 1:
				humanoid.HumanoidModel.RelocateToCovered(motionPose,
					_navigation.CalculatePath(new Vector3[]{humanoid.transform.position, LocationMarker.position}, true),
					LocationMarker.forward, _coveredPose,
					(IHumanoidMotionModel m) =>
					{
						LogWarning("Motion started");
						_currentModel = m;
					},
					(IHumanoidCoveredModel m) =>
					{
						LogWarning("Relocated Cover ready");
						_currentModel = m;
					});
				break;
		}
		_currentModel = null;
	}

	private void MakeShot()
	{
		// Measured in scaled Time.time; shots at 3.0 and 3.5 show 0.500.
		_lastShotDuration = 0f;
		if (_lastShotTime > 0f)
		{
			_lastShotDuration = Time.time - _lastShotTime;
		}
		_lastShotTime = Time.time;

		if (FireDummy != null)
		{
			GameObject bullet = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			bullet.transform.localScale = 0.06f * Vector3.one;
			bullet.transform.position = FireDummy.position;
			bullet.transform.rotation = FireDummy.rotation;
			bullet.AddComponent<Rigidbody>();
			bullet.rigidbody.AddForce(400f * FireDummy.transform.forward);
			Destroy(bullet, 4f);
		}
		LogWarning("Boom");
	}

	private void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	/// <summary>
	/// Draws one toggle per enum name and returns the chosen value. Enum.GetValues and
	/// Enum.GetNames list members in the same order, so index i matches in both.
	/// </summary>
	private T RenderEnumSelector<T>(T currentValue)
	{
		var values = new List<T>();
		foreach (T value in Enum.GetValues(typeof(T)))
		{
			values.Add(value);
		}

		int selected = values.IndexOf(currentValue);
		string[] names = Enum.GetNames(typeof(T));
		// The selected toggle keeps returning true, and a clicked one also does, so the later
		// index wins. Example: selected 1, user clicks 3: toggle 1 sets 1, then toggle 3 sets 3.
		// Clicking the selected one off returns false and keeps the choice.
		for (int i = 0; i < names.Length; i++)
		{
			if (GUILayout.Toggle(selected == i, names[i]))
			{
				selected = i;
			}
		}
		return values[selected];
	}

	/// <summary>
	/// Only one key acts per frame, in priority D, A, W, S: D and A orbit the world origin at 45
	/// degrees per second, W and S move up or down at 2 units per second. The object always ends
	/// facing the origin.
	/// </summary>
	private bool UpdateControls()
	{
		bool moved = false;
		Vector3 position = transform.position;
		if (Input.GetKey(KeyCode.D))
		{
			moved = true;
			transform.RotateAround(Vector3.zero, Vector3.up, 45f * Time.deltaTime);
		}
		else if (Input.GetKey(KeyCode.A))
		{
			moved = true;
			transform.RotateAround(Vector3.zero, Vector3.up, -45f * Time.deltaTime);
		}
		else if (Input.GetKey(KeyCode.W))
		{
			moved = true;
			position.y += 2f * Time.deltaTime;
			transform.position = position;
		}
		else if (Input.GetKey(KeyCode.S))
		{
			moved = true;
			position.y -= 2f * Time.deltaTime;
			transform.position = position;
		}
		transform.LookAt(Vector3.zero, Vector3.up);
		return moved;
	}

	private void UpdateCoverPosition()
	{
		// On the press frame the marker jumps to the ground point, clamped to -4.5..4.5 on x and
		// z, and the line runs 1.2 units along its current facing.
		if (Input.GetMouseButtonDown(1))
		{
			Vector3 point = GetClickGroundPoint();
			point.x = Mathf.Clamp(point.x, -4.5f, 4.5f);
			point.z = Mathf.Clamp(point.z, -4.5f, 4.5f);
			LocationMarker.transform.position = point;
			_lineRenderer.enabled = true;
			_lineRenderer.SetPosition(0, point + 0.01f * Vector3.up);
			_lineRenderer.SetPosition(1, point + LocationMarker.transform.forward * 1.2f + 0.01f * Vector3.up);
		}
		else if (Input.GetMouseButton(1))
		{
			Vector3 point = GetClickGroundPoint();
			LocationMarker.transform.LookAt(point, Vector3.up);
			_lineRenderer.enabled = true;
			Vector3 markerPosition = LocationMarker.transform.position;
			_lineRenderer.SetPosition(1, markerPosition + (point - markerPosition).normalized + 0.01f * Vector3.up);
		}
		else
		{
			_lineRenderer.enabled = false;
		}
	}

	/// <summary>
	/// Intersects the main camera's mouse ray with the plane y = 0; a ray that misses it, such as
	/// one aimed above the horizon, yields the world origin.
	/// </summary>
	private Vector3 GetClickGroundPoint()
	{
		var ground = new Plane(Vector3.up, Vector3.zero);
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		float distance;
		if (ground.Raycast(ray, out distance))
		{
			return ray.GetPoint(distance);
		}
		return Vector3.zero;
	}
}
