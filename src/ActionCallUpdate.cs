/*
 * Calls a delegate on every step of a coroutine from Start until the action is paused or released.
 * The coroutine runs through one CoroutineStarter shared by all instances. Pause clears _run, so
 * the loop exits at its next check. Resume starts a fresh coroutine only if the action is still
 * Started.
 */
using System;
using System.Collections;
using Zenmetor.AOps.Coroutines;

public class ActionCallUpdate : GameAction {
    private static CoroutineStarter _coroutine = new CoroutineStarter();
    
    private IEnumerator _updateCoroutine;
    private bool _run;
    private Action _toCall;

    public ActionCallUpdate(Action toCall) {
        _toCall = toCall;
    }

    private IEnumerator HandleUpdate() {
        while (_run) {
            if (_toCall != null) {
                _toCall();
            }
            yield return null;
        }
    }

    public override void Pause() {
        base.Pause();
        _run = false;
    }

    public override void Resume() {
        base.Resume();
        _run = true;
        if (actionState == ActionState.Started) {
            _coroutine.StopCoroutine(_updateCoroutine);
            _updateCoroutine = HandleUpdate();
            _coroutine.StartCoroutine(_updateCoroutine);
        }
    }

    public override void Start() {
        base.Start();

        _run = true;
        _updateCoroutine = HandleUpdate();
        _coroutine.StartCoroutine(_updateCoroutine);

    }

    protected override void Release() {
        base.Release();
        if (_updateCoroutine != null) {
            _toCall = null;
            _coroutine.StopCoroutine(_updateCoroutine);
        }
        _run = false;
    }

    /// <summary>
    /// Subclasses pass null to the base constructor and set an instance method here, since a
    /// constructor initializer cannot refer to this.
    /// </summary>
    protected void SetActionToCall(Action toCall) {
        _toCall = toCall;
    }
}
