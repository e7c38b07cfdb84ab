using System;

/// <summary>
/// Binds one argument to a callback so it can be fired later with no arguments.
/// </summary>
public class RefinedAction {
	//Action target
	private System.Object data;
	//Action itself
	private Action<System.Object> del;
	
	public RefinedAction (System.Object data, Action<System.Object> del) {
		this.data = data;
		this.del = del;
	}
	
	//Fires an action, passing a storaged value to it
	public void Delegate() {
		// Throws if the stored delegate is null.
		del(data);
	}
}
