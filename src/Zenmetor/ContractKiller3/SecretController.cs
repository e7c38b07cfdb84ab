/*
 * Four corner buttons report presses to a controller that checks them against a configured order.
 * Once the whole order has been pressed in turn, the controller sends the named message to the
 * target object and starts over.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
public class SecretButton : MonoBehaviour {
	
	public enum Type {
		
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
	};
	
	public SecretController Controller;
	public Type ButtonType;
	
	void OnPress(bool pressed) {
		
		if(pressed) {
			
			Controller.SecretButtonPressed(ButtonType);
		}
	}
}

public class SecretController : MonoBehaviour {
	
	public SecretButton.Type[] Sequence;
	public GameObject TargetObject;
	public string TargetObjectFunction;
	
	int _currentSequencePosition;

	public void SecretButtonPressed(SecretButton.Type buttonType) {
		
		if(_currentSequencePosition > Sequence.Length - 1) {
			
			ResetSequence();
		}
		
		// A wrong press resets progress and is not itself counted as a new first press.
		if(Sequence[_currentSequencePosition] == buttonType) {
			
			_currentSequencePosition++;
			
			if(_currentSequencePosition == Sequence.Length) {
				
				OnSequenceEntered();
			}
		}
		else {
				
			ResetSequence();
		}
	}
	
	void ResetSequence() {
		
		_currentSequencePosition = 0;
	}
	
	void OnSequenceEntered() {
		
		TargetObject.SendMessage(TargetObjectFunction);
		
		ResetSequence();
	}
	
	void Start() {
		
		ResetSequence();
	}
}

}
