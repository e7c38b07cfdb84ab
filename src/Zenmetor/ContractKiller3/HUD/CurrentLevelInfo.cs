/*
 * Debug label that shows the protagonist's current room, its node set and the mission id,
 * refreshed on every room change message. SwitchVisibility toggles the label from anywhere by
 * locating the instance in the scene.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.HUD {
public class CurrentLevelInfo : MonoBehaviour, MessagePlayerChangedRoom.ISubscriber {
	public LabelLocalization Label;

	public static void SwitchVisibility ()
	{
		var currentLevelInfo = Utils.FindObjectOfType<CurrentLevelInfo> ();
		// Toggles based on the label's own active flag, not its parents'.
		currentLevelInfo.Label.gameObject.SetActive (!currentLevelInfo.Label.gameObject.activeSelf);
	}

	void Start()
	{
		GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
	}
	
	void OnDestroy()
	{
		GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
	}

	public void OnPlayerChangedRoom(Room newRoom)
	{
		// The room passed in is ignored; GetData reads the protagonist's current room instead.
		Label.nonLocalizedText = GetData();
	}

	private static string GetData()
	{
		var roomName = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.name;
		var nodesSetName = GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.Nodes.SetName;
		var missionId = (string) PrototypeGame.Mission.Ref.id;
		var data = string.Format("Room: {0}\nNodes: {1}\nMission: {2}", roomName, nodesSetName, missionId);

		// The boss debug line is appended only when a boss string exists, and it is fetched a
		// second time to build the text.
		if (BaseAIUnit.DebugBossMindsString() != null)
		{
			data += "\nBoss: " + BaseAIUnit.DebugBossMindsString();
		}

		return data;
	}
	
}
}
