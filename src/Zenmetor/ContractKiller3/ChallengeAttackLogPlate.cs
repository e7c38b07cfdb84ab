/*
 * Builds a battle-log row for a challenge-mode attack mail. It loads the prefab under the parent,
 * reads only the win flag from the decoded body, and takes the name and id from the sender. VP and
 * TC are passed as 0, so the VP label reads 0 and the trophies group is shown in place of TC.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor;
using Zenmetor.JSON;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
public class ChallengeAttackLogPlate : BaseLogPlate {

    public static ChallengeAttackLogPlate Create(Transform parent, zenmetor.Telbeto.MailMessage message, UIScrollView scrollView) {
		GameObject newObj;
        ChallengeAttackLogPlate newPlate;

        newObj = Utils.LoadAndInstantiate ("GUI/Menu/Prefabs/Social/ChallengeAttackLogPlate");

        Utils.PlaceUnderAndApplyLayer(newObj, parent);

        newPlate = newObj.GetComponent<ChallengeAttackLogPlate>();

        var msgBody = JSONCodec.Decode<ChallengeAttackBody>(message.body);
        var playerName = message.fromPlayerInfo.nickName;
		var playerId = message.fromPlayerInfo.playerId;
		newPlate.SetPlateTappedAction(() =>
		{
			PlayerProfileDialog.Create(message.fromPlayerInfo);
		});
        
        newPlate.InitCommon(playerName, playerId,
                            message.createDate.ToUniversalTime(), msgBody.win, 0, 0, scrollView); //no tc and vp for challenge mode;

        return newPlate;
    }
}

}
