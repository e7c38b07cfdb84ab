/*
 * Plays a slow-motion kill shot by taking over the player camera. StartSequence hides the weapon,
 * puts a bullet model at the muzzle point, slows game time and starts a linear bullet-progress
 * timer. OnUpdate then moves the bullet from its start to the target while the camera swoops after
 * it and changes its field of view. When progress completes, a final phase removes the bullet,
 * fires the death callback, holds a very low time scale, ramps it back to 1 and refocuses the
 * camera on the target. The needed call order is Create, then Init, then StartSequence. Most
 * timers run on real time, so the camera moves at a steady pace while game time is nearly frozen.
 */
using System;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BulletCamera : FinalSequence
    {
        private const string DEFAULT_BULLET_NAME = "BulletCamera/Models/rifle_bullet";
        private const string DEFAULT_BULLET_FX_NAME = "BulletCamera/Prefabs/BulletTrail_SlowMo";

        /// <summary>
        /// Tuning values, one fresh instance per component; StartSequence may overwrite StartFov in
        /// it for close targets.
        /// </summary>
        private BulletCameraData m_data;
        /// <summary>
        /// Bullet progress along its flight, driven toward 1 over distance / BulletSpeed seconds;
        /// its completion ends the travel phase.
        /// </summary>
        private readonly MathUtil.InterpFloat m_bulletInterp = new MathUtil.InterpFloat();
        private float m_bulletInterp_startedSpeedingBackUpTime;
        private Hitable m_target;
        /// <summary>
        /// Target position captured once in CalcCameraParams; the final phase smooths toward this
        /// fixed point.
        /// </summary>
        private Vector3 m_targetPosition;
        /// <summary>
        /// Point the camera faces each frame: ahead of the bullet during travel, then blended
        /// toward the target center.
        /// </summary>
        private Vector3 m_lookTarget;
        private Vector3 m_lookTargetStart;
        private Vector3 m_hitPosition;

        /// <summary>
        /// Camera position when the sequence started; the start transition and the swoop both
        /// interpolate away from it.
        /// </summary>
        private Vector3 m_originalPosition;
        /// <summary>
        /// Swoop origin during travel; reassigned to the camera's current position on the first
        /// frame of the final phase.
        /// </summary>
        private Vector3 m_startPosition;
        /// <summary>
        /// Camera point near the target that the swoop reaches as bullet progress reaches 1.
        /// </summary>
        private Vector3 m_endPosition;
        /// <summary>
        /// FOV the camera starts from; captured again at arrival so the final refocus blends from
        /// whatever FOV travel ended on.
        /// </summary>
        private float m_fovStart;
        /// <summary>
        /// FOV applied last frame, used as the default when no branch sets a new one.
        /// </summary>
        private float m_fov;
        /// <summary>
        /// Eased real-time blend, 0.25 s by default, from the camera's original pose to the
        /// computed one.
        /// </summary>
        private readonly MathUtil.InterpFloat m_startTransitionTimer = new MathUtil.InterpFloat();
        private Quaternion m_startRotation;

        /// <summary>
        /// Smoothed target centers for look and position; Vector3.zero marks them unset until the
        /// final phase begins.
        /// </summary>
        private Vector3 m_animalBoundsCenter_Look;
        private Vector3 m_animalBoundsCenter_Pos;
        /// <summary>
        /// False during bullet travel, true from the frame bullet progress completes.
        /// </summary>
        private bool m_inFinalSloMo;
        private GameObject m_bullet;
        private Vector3 m_bulletStartPosition;
        private readonly MathUtil.InterpFloat m_refocusOnAnimalTimer = new MathUtil.InterpFloat();
        private readonly MathUtil.InterpFloat m_lookAheadDist = new MathUtil.InterpFloat();
        private bool m_firstUpdate = true;
        /// <summary>
        /// Real seconds since the first active update; the speed-up schedule and the swoop are
        /// keyed to it.
        /// </summary>
        private float m_realTimeAccum;
        /// <summary>
        /// fixedDeltaTime before StartSequence cut it to a tenth; restored when the sequence
        /// finishes.
        /// </summary>
        private float m_fixedDeltaTimeAtStart;
        /// <summary>
        /// Non-null only while the hit slow motion is held; replaced by m_SpeedHitBackUpTime when
        /// done.
        /// </summary>
        private MathUtil.InterpFloat m_SpeedHitHoldTimer;
        /// <summary>
        /// Time-scale ramp back to 1, non-null only from the end of the hold until the sequence
        /// finishes.
        /// </summary>
        private MathUtil.InterpFloat m_SpeedHitBackUpTime;
        /// <summary>
        /// The first-person camera's FOV at start, the value both travel and the final phase return
        /// to.
        /// </summary>
        private float m_fovFirstPerson;
        private Action _onUnitDeath;
        private GameObject _fx;

        /// <summary>
        /// Adds the component to the camera controller's object, so transform here is that object's
        /// transform; Unity runs Awake inside AddComponent, so the bullet and trail exist before
        /// Init.
        /// </summary>
        public static BulletCamera Create()
        {
            var controller = GameplayController.PlayerController.PlayerCameraController;

            return controller.gameObject.AddComponent<BulletCamera>();
        }

        /// <summary>
        /// Must come before StartSequence, which reads the target; onUnitDeath may be null and is
        /// invoked on arrival.
        /// </summary>
        public void Init(Hitable hitable, Action onUnitDeath)
        {
            _onUnitDeath = onUnitDeath;
            m_target = hitable;
        }

        /// <summary>
        /// Both objects are loaded inactive; SpawnBullet shows the bullet and OnUpdate shows the
        /// trail once the sequence runs.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            m_data = new BulletCameraData();
            m_bullet = Utils.LoadAndInstantiate(DEFAULT_BULLET_NAME);
            _fx = Utils.LoadAndInstantiate(DEFAULT_BULLET_FX_NAME);            
            m_bullet.SetActive(false);
            _fx.SetActive(false);
        }

        public override void StartSequence()
        {
            GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);

            //stop game music
            SoundManager.SoundManager.Instance.PauseSoundSystem(0.5f, SoundManager.AudioType.MUSIC);
            SoundManager.SoundManager.Instance.GetEffect(Model.RefUtils.GetString(Env.play.reference, "cutscene_bullet_cam")).Play();

            m_fovFirstPerson = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView;
            m_fovStart = m_fovFirstPerson;
            var playerCameraController = GameplayController.PlayerController.PlayerCameraController;
            // Player input stops moving the camera while OnUpdate drives it.
            playerCameraController.SetControl(false);
            playerCameraController.Camera.fieldOfView = m_fovStart;

            // SpawnBullet must run first: CalcCameraParams turns the bullet toward the hit point,
            // and the lines below read m_bulletStartPosition and m_targetPosition.
            SpawnBullet();
            CalcCameraParams();

            float duration;
            {
                // bullet travel time
                Vector3 dist = m_target.transform.position - m_bulletStartPosition;
                // For example, 100 m at the default BulletSpeed of 250 gives 0.4 s of progress
                // time.
                duration = dist.magnitude / (m_data.BulletSpeed);
            }
            // OnUpdate advances this timer with Time.deltaTime, so it moves only as fast as scaled
            // frame time allows.
            m_bulletInterp.InterpTo(1, duration, MathUtil.EInterpType.INTERP_TYPE_LINEAR);
            
            Env.playTime.SetTimeScale(m_data.GameSpeedStart);
            m_fixedDeltaTimeAtStart = Time.fixedDeltaTime;
            // Physics steps shrink to a tenth while time runs slowly; the saved value is restored
            // when the time scale is back at 1.
            Time.fixedDeltaTime *= 0.1f;

            float distFromTarget = ( m_bulletStartPosition - m_targetPosition ).magnitude;
            // Close shots start nearer the first-person FOV: at 3 m with CorrectFovDistance 6,
            // StartFov lands halfway between the first-person FOV and 12.5, and at 0 m it equals
            // the first-person FOV.
            if( distFromTarget < m_data.CorrectFovDistance )
            {
                m_data.StartFov = Mathf.Lerp( m_fovFirstPerson, m_data.StartFov, distFromTarget / m_data.CorrectFovDistance );
            }

            m_fov = m_fovStart;
            m_startTransitionTimer.InterpTo(1, m_data.StartTransitionTime,
                                            MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);

            // lerp look ahead dists to end values                                           
            m_lookAheadDist.Set(m_data.LookAheadDistStart);
            // With the default start and end both 0.25, the look-ahead stays constant; the
            // interpolation only matters when they differ.
            m_lookAheadDist.InterpTo(m_data.LookAheadDistEnd, m_data.LookAheadTransitionTime, MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);

            base.StartSequence();
        }

        protected override void OnUpdate()
        {
            if( m_data == null )
            {
                return;
            }

            if( m_firstUpdate )
            {
                // some objects take a frame to update their positions... mainly MeleeEnemies that are being run
                m_firstUpdate = false;
                return;
            }

            if (!_started)
            {
                return;
            }

            // The trail is shown only from the first active update, after the bullet has been
            // placed.
            if (_fx)
                _fx.SetActive(true);
            
            // Real time drives camera motion and timers so they keep pace while game time is
            // slowed.
            float realTimeDelta = Env.realTime.Delta;
            m_realTimeAccum += realTimeDelta;
            float travelTime = m_realTimeAccum;


            // Only bullet progress advances by scaled frame time; the transition timer uses real
            // time.
            m_bulletInterp.Update(Time.deltaTime);
            m_startTransitionTimer.Update(realTimeDelta);

            Vector3 pos = transform.position;
            float fov = m_fov;

            if( m_inFinalSloMo )
            {
                // A zero center means the final phase just began: seed both smoothed centers and
                // freeze the current camera position and look target as the refocus start.
                if( m_animalBoundsCenter_Look == Vector3.zero )
                {
                    m_animalBoundsCenter_Look = m_targetPosition;
                    m_animalBoundsCenter_Pos = m_targetPosition;
                    m_startPosition = transform.position;
                    m_lookTargetStart = m_lookTarget;
                }

                m_animalBoundsCenter_Look = MathUtil.SmoothTo(m_animalBoundsCenter_Look, m_targetPosition,
                                                        m_data.AnimalTargetSmoothSpeed_Look, realTimeDelta);

                m_animalBoundsCenter_Pos = MathUtil.SmoothTo(m_animalBoundsCenter_Pos, m_targetPosition,
                                                        m_data.AnimalTargetSmoothSpeed_Pos, realTimeDelta);

                // get end pos pointing toward the target from the current cam
                Vector3 dirToEnd = transform.position - m_animalBoundsCenter_Pos;
                // Flattened so the end point follows the camera's bearing in the ground plane; if
                // the camera is straight above the center, Normalize yields a zero vector and the
                // end point lands directly above it.
                dirToEnd.y = 0;
                dirToEnd.Normalize();

                // The end point is CamDieOffset2d (1.688 by default) out from the center on the
                // camera's side and CamDieOffsety (2.325) above it.
                Vector3 offset = dirToEnd * m_data.CamDieOffset2d;
                offset.y = m_data.CamDieOffsety;

                Vector3 endPos = m_animalBoundsCenter_Pos + offset;

                // The refocus runs over hold plus back-up time on real time, so position, look
                // target and FOV arrive about when the time scale finishes its return to 1.
                m_refocusOnAnimalTimer.Update(realTimeDelta);

                pos = Vector3.Lerp(m_startPosition, endPos, m_refocusOnAnimalTimer);
                m_lookTarget = Vector3.Lerp(m_lookTargetStart, m_animalBoundsCenter_Look, m_refocusOnAnimalTimer);                
                fov = MathUtil.ClampScale(m_refocusOnAnimalTimer, 0, 1, m_fovStart, m_fovFirstPerson);

                // After the hold, the back-up ramp starts from the current Time.timeScale rather
                // than from GameSpeedHit.
                if (m_SpeedHitHoldTimer != null)
                {
                    m_SpeedHitHoldTimer.Update(realTimeDelta);
                    if (m_SpeedHitHoldTimer.IsDone())
                    {
                        m_SpeedHitHoldTimer = null;
                        m_SpeedHitBackUpTime = new MathUtil.InterpFloat(Time.timeScale);
                        m_SpeedHitBackUpTime.InterpTo(1, m_data.GameSpeedHit_SpeedBackUpTime);
                    }
                }
                
                if( m_SpeedHitBackUpTime != null )
                {
                    // The value is applied before the timer updates, so each frame uses the
                    // previous frame's ramp value.
                    Env.playTime.SetTimeScale(m_SpeedHitBackUpTime.Get());
                    m_SpeedHitBackUpTime.Update(realTimeDelta);
                    // Finishing restores the physics step and music, ends the sequence and shows
                    // the weapon again; this is the only FinishSequence call here.
                    if( m_SpeedHitBackUpTime.IsDone() )
                    {
                        m_SpeedHitBackUpTime = null;

                        Time.fixedDeltaTime = this.m_fixedDeltaTimeAtStart;
                        SoundManager.SoundManager.Instance.ResumeSoundSystem(0.5f, SoundManager.AudioType.MUSIC);

                        this.FinishSequence(FinalSequence.CompleteStatus.Complete);
                        GameplayController.PlayerController.WeaponController.CurrentWeapon.gameObject.SetActive(true);
                    }
                }
            }
            else
            {   // interp towards bullet
                // On arrival: switch to the final phase, drop to the hit time scale, start the
                // hold and the refocus, remove the bullet, play the optional hit sound and report
                // the death.
                if( m_bulletInterp.IsDone() )
                {
                    m_inFinalSloMo = true;                    
                    Env.playTime.SetTimeScale(m_data.GameSpeedHit);

                    m_SpeedHitHoldTimer = new MathUtil.InterpFloat();
                    m_SpeedHitHoldTimer.InterpTo(1, m_data.GameSpeedHit_HoldTime);

                    // The FOV in effect at arrival becomes the refocus start.
                    m_fovStart = fov;
                    m_refocusOnAnimalTimer.InterpTo(1,
                                                    m_data.GameSpeedHit_HoldTime +
                                                    m_data.GameSpeedHit_SpeedBackUpTime,
                                                    MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);
                    
                    if (m_bullet)
                    {
                        Destroy(m_bullet);
                        m_bullet = null;
                    }

                    // The hit sound is optional; an empty reference string skips it.
                    var effectId = Model.RefUtils.GetStringOrDefault(Env.play.reference, "cutscene_bullet_cam_bodyhit", string.Empty);
                    if (!string.IsNullOrEmpty(effectId))
                        SoundManager.SoundManager.Instance.GetEffect(effectId).Play();

                    // Runs once, since this branch executes only on the frame m_inFinalSloMo turns
                    // true.
                    if (_onUnitDeath != null)
                        _onUnitDeath();
                }
                else if (travelTime >= m_data.SpeedUpEndTime)
                {
                    // Past SpeedUpEndTime (2.6 s real by default), game time holds at
                    // GameSpeedTravel and the FOV stays at first-person.
                    Env.playTime.SetTimeScale(m_data.GameSpeedTravel);
                    fov = m_fovFirstPerson;
                }
                else if (travelTime >= m_data.SpeedUpStartTime)
                {
                    // Zero marks the field unset, so it keeps the progress value from the first
                    // ramp frame.
                    if (m_bulletInterp_startedSpeedingBackUpTime == 0)
                        m_bulletInterp_startedSpeedingBackUpTime = m_bulletInterp.Get();

                    // Between 1.6 s and 2.6 s real (defaults), the time scale ramps from
                    // GameSpeedStart to GameSpeedTravel; at 2.1 s it is halfway, about 0.053.
                    float scale = 
                        MathUtil.ClampScale( travelTime, 
                                    m_data.SpeedUpStartTime, m_data.SpeedUpEndTime,
                                    m_data.GameSpeedStart, m_data.GameSpeedTravel);

                    Env.playTime.SetTimeScale(scale);
                                             
                    // Over the same window, the FOV moves from StartFov to the first-person FOV.
                    fov = MathUtil.ClampScale( travelTime, 
                                    m_data.SpeedUpStartTime, m_data.SpeedUpEndTime,
                                    m_data.StartFov, m_fovFirstPerson );
                }
                else
                {
                    // In the first 0.15 s real, the FOV moves from the starting FOV to StartFov,
                    // then holds there until the ramp.
                    fov = MathUtil.ClampScale(travelTime, 0, 0.15f, m_fovStart, m_data.StartFov);
                }
                
                // The swoop goal slides from the original camera position to the end point near
                // the target, in step with bullet progress.
                Vector3 targetSwoop = Vector3.Lerp(m_originalPosition, m_endPosition, m_bulletInterp.Get());

                Vector3 circle_center = m_startPosition;

                // The Max keeps a zero SpeedUpStartTime from dividing by zero; squaring the eased
                // value slows the start, so 0.5 becomes 0.25.
                float circleAt = 
                    MathUtil.EaseFrom(travelTime / Mathf.Max(m_data.SpeedUpStartTime, .001f));
                circleAt = circleAt * circleAt;                
                pos = Vector3.Lerp( circle_center, targetSwoop, circleAt );                

                // The bullet exists only before arrival; the look target stays lookAheadDist ahead
                // of it along its path to the hit point.
                if( m_bullet != null )
                {
                    m_bullet.transform.position = Vector3.Lerp( m_bulletStartPosition, m_hitPosition, m_bulletInterp.Get( ) );
                    m_lookAheadDist.Update(realTimeDelta);
                    Vector3 pos1 = m_bullet.transform.position;
                    m_lookTarget = pos1 + (m_hitPosition - pos1).normalized * m_lookAheadDist;
                }
            }

            // interp to match position and look toward target
            transform.position = Vector3.Lerp(m_originalPosition, pos, m_startTransitionTimer);

            // Rotation blends from the starting rotation over the same transition; once the timer
            // reaches 1, the camera looks straight at m_lookTarget.
            var lookTargetPos = Quaternion.LookRotation(m_lookTarget - transform.position);

            transform.rotation = Quaternion.Slerp(m_startRotation, lookTargetPos, m_startTransitionTimer);
            GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView = fov;
            m_fov = fov;
        }

        private void CalcCameraParams()
        {
            m_originalPosition = transform.position;
            // Target and hit point are the same world position, taken once; later target movement
            // is not followed here.
            m_targetPosition = m_target.transform.position;
            m_hitPosition = m_target.transform.position;

            // Horizontal unit vector pointing from the hit point toward the camera.
            Vector3 dirToTarget = transform.position - m_hitPosition;
            dirToTarget.y = 0;
            dirToTarget.Normalize();

            Vector3 offsetInterp = new Vector3();
            // (-z, 0, x) is that direction turned a quarter turn in the ground plane; unzoomed
            // shots shift sideways by CamStartOffsetX (-0.1 by default), while zoomed shots only
            // rise.
            if (!GameplayController.PlayerController.WeaponController.CurrentWeapon.zoomMode)
            {
                offsetInterp += new Vector3(-dirToTarget.z, 0, dirToTarget.x) * m_data.CamStartOffsetX;
            }

            offsetInterp += Vector3.up * m_data.CamStartOffsetY;

            m_startPosition = m_originalPosition + offsetInterp +
                              (m_hitPosition - m_targetPosition).normalized;

            // The end point sits CamHitOffset2d (2.25) from the hit point toward the camera and
            // CamHitOffsety (0.6) above it.
            Vector3 offset = dirToTarget * m_data.CamHitOffset2d;
            offset.y = m_data.CamHitOffsety;

            m_endPosition = m_hitPosition + offset;

            m_startRotation = transform.rotation;
            m_bullet.transform.LookAt(m_hitPosition);
        }


        private void SpawnBullet()
        {
            // The camera's BulletCameraDummy child marks where the bullet appears; it is turned
            // toward the target first, so the muzzle point copies that aim.
            var bulletCameraDummy = GameplayController.PlayerController.PlayerCameraController.Camera.transform.FindChild(
                "BulletCameraDummy");
            bulletCameraDummy.LookAt(m_target.transform.position);

            var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
            (GameplayController.PlayerController.Protagonist.weaponBehaviour as PlayerWeaponBehaviour).ReattachWeaponToThirdPerson();

            if (weapon.zoomMode)
            {
                // remove the sideways offset of the camera, since zooming and firing relaxes the cross hairs
                bulletCameraDummy.localPosition = new Vector3(0, bulletCameraDummy.localPosition.y, bulletCameraDummy.localPosition.z);
            }


            GameObject weaponModel = weapon.Model;

            // The weapon model stays visible while the weapon object itself is hidden.
            weaponModel.gameObject.SetActive(true);
            weapon.gameObject.SetActive(false);

            // sever links
            weapon.bulletDummyTransform.parent = null;
            // Assigning parent keeps the world pose, so the muzzle transform ends at the camera
            // dummy's position and rotation while attached to the weapon model.
            weapon.bulletDummyTransform.rotation = bulletCameraDummy.rotation;
            weapon.bulletDummyTransform.position = bulletCameraDummy.position;
            weapon.bulletDummyTransform.parent = weaponModel.transform;

            // Bullet start, used for travel time, FOV correction and the flight lerp.
            m_bulletStartPosition = weapon.bulletDummyTransform.position;

            m_bullet.transform.position = m_bulletStartPosition;
            m_bullet.transform.LookAt(m_target.transform.position);

            //start effects after creation of the bullet, for whatever the reason
            _fx.transform.parent = m_bullet.transform;
            _fx.transform.position = m_bullet.transform.position;
            _fx.transform.rotation = m_bullet.transform.rotation;
            
            //enable bullet and disable weapon effects
            m_bullet.SetActive(true);
            // The trail stays inactive here; OnUpdate enables it once the sequence has started.
            _fx.SetActive(false);
            weapon.StopFiring();
            // The muzzle flash replays at the bullet's start, pointing along its flight to the
            // target.
            weapon.ReplayMuzzleEffect(
                m_bulletStartPosition,
                (m_target.transform.position - m_bulletStartPosition).normalized);
        }
    }
}
