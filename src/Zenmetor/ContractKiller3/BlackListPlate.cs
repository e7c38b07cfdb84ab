/*
 * A row in the blocked-players list that shows a player's name. It keeps the id and name so that
 * OnMute can send a black-list chat-filter message that sets the player's view type to OTHER, and
 * so a tap can open that player's profile.
 */
using UnityEngine;
using zenmetor.Telbeto;
using Zenmetor;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{

public class BlackListPlate : MonoBehaviour
{
    const string RESOURCE_PATH = "GUI/Menu/Prefabs/Social/BlackListPlate";

    public LabelLocalization PlayerName;

    string _playerId;
    string _playerName;

    public static BlackListPlate Create(Transform parent, string playerId, string playerName, UIScrollView scrollView)
    {
        var newObj = Utils.LoadAndInstantiate(RESOURCE_PATH);
        Utils.PlaceUnderAndApplyLayer(newObj, parent);
        var newPlate = newObj.GetComponent<BlackListPlate>();

        newPlate.Init(playerName, playerId, scrollView);

        return newPlate;
    }

    public void Init(string playerName, string playerId, UIScrollView scrollView) {
        PlayerName.nonLocalizedText = playerName;
        _playerId = playerId;
        _playerName = playerName;

        // Lets drags that start on the row scroll the list.
        gameObject.GetComponent<UIDragScrollView>().scrollView = scrollView;
    }

    public float GetHeight() { return 0; }

    public void OnMute() {
        GameMessenger.Get<ChatFilterMessage>().Send(_playerId, _playerName, ChatPlayerFilter.ViewType.OTHER, ChatFilterMessage.KindOfLog.BlackList);
    }

    public void TappedAction() {
        // The profile is built only from the id and name stored by Init.
        var profile = new PlayerInfo(_playerId, _playerName);
        PlayerProfileDialog.Create(profile);
    }

    public string GetPlayerId() {
        return _playerId;
    }
}

}
