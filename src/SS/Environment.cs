/*
 * Owns a group of child sequences tied to the room that contains it. Start records that room,
 * collects child sequences and active conditions, and subscribes to two room messages. When its
 * room is activated it runs a single start action, and when the player enters the room it
 * initialises the sequences; each handler unsubscribes itself after firing. OnEnable reactivates
 * the default-active sequences, resets conditions, clears string variables and re-subscribes to
 * whichever message was dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;

namespace SS {
	
public class Environment : MonoBehaviour, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber, MessageRoomActivated.ISubscriber {

	private bool _messageRoomActivatedSubscribed = false;
	private bool _messagePlayerChangedRoomSubscribed = false;

	private Zenmetor.ContractKiller3.Room _room;

	private List<Sequence> _sequences;
	private List<Sequence> _defaultActiveSequences = new List<Sequence>();
	private List<Condition> _conditions = new List<Condition>();

	/// <summary>
	/// GetVar returns null for names never set; OnEnable empties the table.
	/// </summary>
	private Dictionary<string, string> _variables = new Dictionary<string, string>();

	public void SetVar(string varName, string varValue) {
		_variables[varName] = varValue;
	}

	public string GetVar(string varName) {
		string result;
		if (_variables.TryGetValue(varName, out result)) {
			return result;
		}
		return null;
	}

	private void Start() {
		StoreCurrentRoom();
		CollectSequences();
		_messageRoomActivatedSubscribed = true;
		_messagePlayerChangedRoomSubscribed = true;
		GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
	}

	private void OnDestroy() {
		ReleaseSequences();
		_messageRoomActivatedSubscribed = false;
		_messagePlayerChangedRoomSubscribed = false;
		GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
		GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		_room = null;
		_sequences = null;
		_defaultActiveSequences.Clear();
		_defaultActiveSequences = null;
		_variables = null;
	}
	
	/// <summary>
	/// On the first enable this runs before Start, so the lists are still empty and only the
	/// subscriptions happen here.
	/// </summary>
	private void OnEnable() {
		_conditions.ForEach( c => c.Reset() );
		_variables.Clear();
		foreach (Sequence seq in _defaultActiveSequences) {
			if (!seq.gameObject.activeSelf) {
				seq.gameObject.SetActive(true);
			}
		}
		if (!_messageRoomActivatedSubscribed) {
			GameMessenger.Get<MessageRoomActivated>().Subscribe(this);
			_messageRoomActivatedSubscribed = true;
		}
		if (!_messagePlayerChangedRoomSubscribed) {
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
			_messagePlayerChangedRoomSubscribed = true;
		}		
	}

	/// <summary>
	/// RoomActivator sends this before MessagePlayerChangedRoom, so the start action runs before
	/// the sequences are initialised.
	/// </summary>
	public void OnRoomActivated(Zenmetor.ContractKiller3.Room newRoom) {
		if (newRoom == _room && gameObject.activeInHierarchy) 
		{
			ExecuteStartAction();
			_messageRoomActivatedSubscribed = false;
			GameMessenger.Get<MessageRoomActivated>().Unsubscribe(this);
		}
	}

	public void OnPlayerChangedRoom(Zenmetor.ContractKiller3.Room newRoom) {
		if (newRoom == _room && gameObject.activeInHierarchy ) 
		{
			InitSequences();
			_messagePlayerChangedRoomSubscribed = false;
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}
	}

	private void StoreCurrentRoom() {
		_room = Element.FindInParent<Zenmetor.ContractKiller3.Room>(transform);
	}

	private void CollectSequences() {
		_sequences = Element.GetChildrenOfType<Sequence>(transform);
		foreach (var seq in _sequences) {
			if (seq.gameObject.activeSelf) {
				_defaultActiveSequences.Add(seq);
			}
		}
		// Unlike sequences, conditions are gathered from all descendants including inactive ones,
		// keeping those whose own object is active.
		_conditions = transform.GetComponentsInChildren<Condition>(true).Where(c => c.gameObject.activeSelf).ToList();
	}

	private void InitSequences() {
		foreach (var seq in _sequences) {
			seq.Init();
		}
	}

	private void ReleaseSequences() {
		// Destroyed sequences compare equal to null in Unity and are skipped.
		foreach (var seq in _sequences) {
			if (seq != null) 
				seq.Release();
		}
	}

	/// <summary>
	/// Only direct children count; zero or several Actions give null, and ExecuteStartAction then
	/// does nothing.
	/// </summary>
	public Action FindStartAction() {
		var actions = Element.GetChildrenOfType<Action>(transform);
		if (actions.Count == 1) {
			return actions[0];
		} else {
			return null;
		}
	}

	private void ExecuteStartAction() {
		var startAction = FindStartAction();
		if (startAction != null) {
			startAction.Init();
			startAction.Perform();
			startAction.gameObject.SetActive(false);
		}
	}

#region Logger
	public class Logger : LoggerSingleton<Environment.Logger> {
		public Logger() {SetLoggerName("SS.Environment");}
	}
#endregion
}
}
