/*
 * Accepts an Action to execute; when it runs is up to the implementation.
 */
using System;

namespace Zenmetor.ObjectFsm;

public interface IActionQueue
{
	void Execute(Action action);
}
