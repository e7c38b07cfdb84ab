/*
 * Waits for a room change to finish using the base behaviour unchanged; OnFinish only calls the
 * base.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{

public class TutorialStep_Mission02RoomChanged: TutorialStep_WaitForRoomChangeFinished
{
	public TutorialStep_Mission02RoomChanged ()
		: base () { }


	protected override void OnFinish ()
	{
		base.OnFinish ();
	}
}
}
