/*
 * Teaches camera dragging. OnStart hides the HUD, shows the hands hint and message, hides the
 * crosshair, and records the required angle and the starting look direction. The step completes
 * once the view has turned by at least that angle. OnFinish restores the crosshair and logs
 * T1_DRAG_CAMERA.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{

public class TutorialStep_ShowHands: TutorialStep
{
	float _neededAngleDifference;
	Vector3 _initialLookVector;


	public TutorialStep_ShowHands (): base () { }


	protected override string Text (){ return "LID_TM_HANDS"; }


	protected override void OnStart ()
	{
		HideAll ();
		hud.Hands.Show ();
		hud.Message.Show (LocalizedText);
        GameMessenger.Get<MessageCrosshairVisibility>().Send(false);
        _neededAngleDifference = Env.play.reference.GetFloat ("tutorial_hands_rotation_angle");
		_initialLookVector = PlayerLookVector;
	}


	protected override void OnFinish ()
	{
        GameMessenger.Get<MessageCrosshairVisibility>().Send(true);
	    Env.gameAnalytics.tutorial.Process (TutorialAnalytics.Step.T1_DRAG_CAMERA);
	}


	protected override void OnCleanup () { }


	protected override bool IsComplete ()
	{
		// Returns false while no gameplay controller is present, before PlayerLookVector is read.
		if (!GameplayController.Present)
			return false;

		// Vector3.Angle gives the unsigned angle in degrees. For example, a setting of 30 is met
		// by turning 30 degrees in any direction from the start.
		return Vector3.Angle (_initialLookVector, PlayerLookVector) >= _neededAngleDifference;
	}


	Vector3 PlayerLookVector
	{
		get { return GameplayController.PlayerController.Protagonist.lookingBehaviour.lookDirection; }
	}
}
}
