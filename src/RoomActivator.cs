/*
 * Ensures the shared Play service exists, loading offline reference data when first created, then
 * on its first Update announces its Room as both activated and the player's new room, once.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;

public class RoomActivator : MonoBehaviour {
	
	private bool wasActivated = false;

	public RoomActivator() {
	}

	private void Awake() {
		if(Env.play == null) {
			Env.play = Env.StartupService<Services.Play>();
			Env.play.AssignReference(ReferenceReader.ReadDefaultOfflineAndParse());
		}
	}

	void Update() {
		if (!wasActivated) {
			Zenmetor.ContractKiller3.Room r = GetComponent<Zenmetor.ContractKiller3.Room>();
			GameMessenger.Get <MessageRoomActivated>().Send(r);
			GameMessenger.Get <MessagePlayerChangedRoom>().Send(r);
			wasActivated = true;
		}
	}
}
