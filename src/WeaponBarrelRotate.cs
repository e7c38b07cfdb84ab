/*
 * Spins a weapon barrel through a spin-up, full-speed and spin-down cycle and plays a matching
 * sound for each phase. Callers request a phase with SetNextState and set the top speed with
 * SetMaxRotateSpeed. LateUpdate moves the pending state into the current one, so a request takes
 * effect in the next frame's Update. Update advances the phase timer, samples the start or end
 * curve into a speed factor, switches sounds and rotates the transform about the chosen axis. A
 * finished spin-up queues Shoot on its own unless another state was requested, and a finished
 * spin-down queues None.
 */
using Zenmetor.SoundManager;
using UnityEngine;

public class WeaponBarrelRotate : MonoBehaviour
{
    [System.Serializable]
    public enum Direction
    {
        XAxisLeft,
        XAxisRight,
        YAxisLeft,
        YAxisRight,
        ZAxisLeft,
        ZAxisRight
    }

    public enum State
    {
        None,
        Start,
        Shoot,
        Stop
    }

    /// <summary>
    /// Sound ids are looked up once in Awake. A null or empty id leaves that sound unset, and every
    /// sound call below checks for null first.
    /// </summary>
    public string rotation_start_sound_id = null, rotation_charged_sound_id = null, rotation_stop_sound_id = null;
    public AnimationCurve startRotateCurve;
    public AnimationCurve endRotateCurve;
    public Direction rotationAxis;

    private ISoundEffectInstance rotation_start_sound = null;
    private ISoundEffectInstance rotation_charged_sound = null;
    private ISoundEffectInstance rotation_stop_sound = null;

    /// <summary>
    /// The pending state and the phase duration are written by SetNextState and consumed in
    /// LateUpdate and Update.
    /// </summary>
    State _nextState = State.None;
    float _stateEndTime;

    State _currentState = State.None;
    /// <summary>
    /// Counts up from 0 during Start and down toward 0 during Stop, so its ratio to _stateEndTime
    /// is always the current spin level.
    /// </summary>
    float _currentStateTime;

    float _maxRotateSpeed;

    public void SetMaxRotateSpeed(float maxRotateSpeed)
    {
        this._maxRotateSpeed = maxRotateSpeed;
    }

    /// <summary>
    /// Silences all three sounds and drops to None at once, with no spin-down. _nextState is left
    /// as it was, so LateUpdate can apply it again on the next frame.
    /// </summary>
    public void StopSound()
    {
        _currentState = State.None;

        if(rotation_start_sound != null)
            rotation_start_sound.Stop();

        if(rotation_charged_sound != null)
            rotation_charged_sound.Stop();

        if(rotation_stop_sound != null)
            rotation_stop_sound.Stop();    
    }

    /// <summary>
    /// stateEndTime is the length in seconds of the coming Start or Stop phase. Both phases share
    /// it, so a later call also changes the duration of a phase already in progress.
    /// </summary>
    public void SetNextState(State newState, float stateEndTime)
    {
        _nextState = newState;
        _stateEndTime = stateEndTime;
    }

    /// <summary>
    /// A new spin-up may begin from rest or in the middle of a spin-down.
    /// </summary>
    public bool isCanStart { get { return _currentState == State.None || _currentState == State.Stop; } }
    public bool isShooting { get { return _currentState == State.Shoot; } }

    void Awake()
    {
        this._currentStateTime = 0f;
        this._currentState = State.None;
        this._nextState = State.None;

        if (!string.IsNullOrEmpty(rotation_start_sound_id))
            rotation_start_sound = SoundManager.Instance.GetEffectInstance(rotation_start_sound_id);

        if (!string.IsNullOrEmpty(rotation_stop_sound_id))
            rotation_stop_sound = SoundManager.Instance.GetEffectInstance(rotation_stop_sound_id);

        if (!string.IsNullOrEmpty(rotation_charged_sound_id))                          
            rotation_charged_sound = SoundManager.Instance.GetEffectInstance(rotation_charged_sound_id);
    }

    void OnDestroy()
    {
        if (rotation_start_sound != null)
        {
            rotation_start_sound.Dispose();
            rotation_start_sound = null;
        }

        if (rotation_stop_sound != null)
        {
            rotation_stop_sound.Dispose();
            rotation_stop_sound = null;
        }

        if (rotation_charged_sound != null)
        {
            rotation_charged_sound.Dispose();
            rotation_charged_sound = null;
        }
    }

    void Update()
    {
        // At rest nothing rotates and no sound is touched.
        if (_currentState == State.None)
            return;

        float speedFactor = 0f;

        switch (_currentState)
        {
            case State.Start:
                _currentStateTime += Time.deltaTime;
                // Progress is clamped to 0..1 before sampling. For example, 0.3 s into a 0.6 s
                // phase samples the curve at 0.5.
                speedFactor = startRotateCurve.Evaluate(Mathf.Clamp01(_currentStateTime / _stateEndTime));

                if (_currentStateTime >= _stateEndTime)
                {
                    if(rotation_start_sound != null)
                        rotation_start_sound.Stop();

                    if(rotation_charged_sound != null)
                        rotation_charged_sound.Play();

                    if (rotation_stop_sound != null)
                        rotation_stop_sound.Stop();


                    // The state only advances to Shoot when nothing else was requested during
                    // spin-up, so a pending Stop is not overwritten.
                    if (_nextState == _currentState)
                        _nextState = State.Shoot;
                }
                else
                {
                    if(rotation_start_sound != null)
                        rotation_start_sound.Play();
                }
                break;

            case State.Stop:
                _currentStateTime -= Time.deltaTime;
                // The timer runs backward, so 1 minus progress feeds the end curve from 0 upward.
                // With a 0.6 s phase and 0.45 s left, the curve is sampled at 0.25.
                speedFactor = endRotateCurve.Evaluate(1f - Mathf.Clamp01(_currentStateTime / _stateEndTime));
                if (_currentStateTime <= 0f)
                {
                    if(rotation_start_sound != null)
                        rotation_start_sound.Stop();

                    if(rotation_charged_sound != null)
                        rotation_charged_sound.Stop();

                    if (rotation_stop_sound != null)
                        rotation_stop_sound.Stop();

                    // Queues the return to rest. LateUpdate applies it through its default branch.
                    _nextState = State.None;
                }
                else
                {              
                    if(rotation_stop_sound != null)
                        rotation_stop_sound.Play();

                    if(rotation_start_sound != null)
                        rotation_start_sound.Stop();
                    
                    if(rotation_charged_sound != null)
                        rotation_charged_sound.Stop();
                }
                break;

            case State.Shoot:
                speedFactor = 1f;

                if(rotation_charged_sound != null)
                    rotation_charged_sound.Play();

                if(rotation_stop_sound != null)
                    rotation_stop_sound.Stop();

                if(rotation_start_sound != null)
                    rotation_start_sound.Stop();

                break;
        }

        // Degrees per second equal _maxRotateSpeed times the phase factor. For example, 720 at
        // factor 0.5 turns 360 degrees each second.
        transform.Rotate(GetRotateDirection(), _maxRotateSpeed * speedFactor * Time.deltaTime);
	}

    /// <summary>
    /// Runs after every Update, so a state requested during a frame is first used by the next
    /// frame's Update.
    /// </summary>
    void LateUpdate()
    {
        if (_nextState == _currentState)
            return;

        switch (_nextState)
        {
            case State.Start:
                // From rest the timer restarts at 0. From Stop the timer keeps its value, so a
                // spin-down reverses into a spin-up at the same level instead of starting over.
                if (_currentState == State.None)
                {
                    _currentState = _nextState;
                    _currentStateTime = 0f;
                }
                else if (_currentState == State.Stop)
                    _currentState = _nextState;
                break;

            case State.Stop:
                // Stop is ignored when at rest. From Start the timer keeps its value and counts
                // back down. From Shoot the timer is set to the full duration, so spin-down begins
                // at full speed.
                if (_currentState == State.Start)
                    _currentState = _nextState;
                else if (_currentState == State.Shoot)
                {
                    _currentState = _nextState;
                    _currentStateTime = _stateEndTime;
                }
                break;

            case State.Shoot:
            // Shoot and None are applied from any state.
            default:
                _currentState = _nextState;
                break;
        }
    }

    /// <summary>
    /// Maps the inspector choice to a unit axis; the Left and Right variants of each axis are
    /// opposite directions.
    /// </summary>
    Vector3 GetRotateDirection()
    {
        switch (rotationAxis)
        {
            case Direction.XAxisLeft: return Vector3.left;
            case Direction.XAxisRight: return Vector3.right;
            case Direction.YAxisLeft: return Vector3.down;
            case Direction.YAxisRight: return Vector3.up;
            case Direction.ZAxisLeft: return Vector3.back;
            case Direction.ZAxisRight: return Vector3.forward;

            default: return Vector3.up;
        }
    }
}
