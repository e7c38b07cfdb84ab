/*
 * Pairs the first child Condition with the first child Action. After Init, Update polls the
 * condition each frame; once it succeeds, Update performs and marks the action, then deactivates
 * this object, which stops further Update calls until it is reactivated.
 */
using UnityEngine;

namespace SS {

public class Sequence : Element {

	private bool _initialized;

	private Condition _condition;
	private Action _action;

	private void OnDestroy() {
		Release();
	}

	public override void Init() {
		_condition = GetChildOfType<Condition>(transform);
		_action = GetChildOfType<Action>(transform);
		_condition.Init();
		_action.Init();
		_initialized = true;
	}

	public override void Release() {
		if (_condition != null) {
			_condition.Release();
			_condition = null;
		}
		if (_action != null) {
			_action.Release();
			_action = null;
		}
		base.Release();
	}

	private void Update() {
		if (_initialized && _condition.Succeeded()) {
			_action.Perform();
			_action.MarkAsActivated();
			gameObject.SetActive(false);
		}
	}

#region Logger
	public class Logger : LoggerSingleton<Sequence.Logger> {
		public Logger() {SetLoggerName("SS.Sequence");}
	}
#endregion
}

}
