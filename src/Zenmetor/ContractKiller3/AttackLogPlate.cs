/*
 * Builds one battle-log row for an attack mail. It instantiates the plate prefab under the parent
 * and decodes the message body. It then works out the opponent's name and what a tap does, sums
 * the TC gained, and passes everything to the shared BaseLogPlate setup, followed by the trap
 * icons.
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
public class AttackLogPlate : BaseLogPlate {
	public StoreItemIcon[] trapContainer;
	public GameObject trapBlock;

    public static AttackLogPlate Create(Transform parent, zenmetor.Telbeto.MailMessage message, UIScrollView scrollView)
    {
		GameObject newObj;
		AttackLogPlate newPlate;

        newObj = Utils.LoadAndInstantiate ("GUI/Menu/Prefabs/Social/AttackLogPlate");
		
		Utils.PlaceUnderAndApplyLayer(newObj, parent);
		 
		newPlate = newObj.GetComponent<AttackLogPlate>();

		var attackMsgBody = JSONCodec.Decode<AttackBody>(message.body);
        
        var id = string.Empty;        
        var playerName = string.Empty;

        // A non-empty botId marks a bot opponent. Its name is looked up first as a walled-garden
        // bot, then as a static bot. If neither matches, the name stays empty. The id stays empty
        // in this branch whatever the lookup finds.
        if (!string.IsNullOrEmpty(attackMsgBody.botId))
        {
            var bot = Env.play.reference.Find<PVPWalledGardenBotRef>(attackMsgBody.botId);

            var staticBot = Env.play.reference.Find<StaticBotRef>(attackMsgBody.botId);

            if (bot != null)
            {
                playerName = Env.play.GetPVPWalledGardenBotName(bot);
            }
            else if (staticBot != null)
            {
                playerName = staticBot.name;
            }

            // The closure captures both lookups, so a tap opens the profile of whichever bot was
            // found, or an info-unavailable dialog naming the raw botId when neither was.
            newPlate.SetPlateTappedAction(() =>
            {
                if (bot != null)
                {
                    PlayerProfileDialog.CreateWalledGardenBotProfile(bot);
                }
                else if (staticBot != null)
                {
                    PlayerProfileDialog.CreateStaticBotProfile(staticBot);
                }
                else
                {
                    StandardDialog.CreateOK(Strings.GetStringFormat("LID_PLAYER_WITH_NICK", attackMsgBody.botId), Strings.GetString("LID_PLAYER_INFO_UNAVAILAIBLE"));
                }

            });
        }
        else
        {
		    // Real players take both name and id from the mail's sender info.
		    playerName = message.fromPlayerInfo.nickName;
            id = message.fromPlayerInfo.playerId;
            newPlate.SetPlateTappedAction(() =>
            {
                PlayerProfileDialog.Create(message.fromPlayerInfo);
            });
        }


		var tcCurr = Env.play.rules.GetCurrencyRules().GetTCCurrency();
        // Only the currency entry whose id matches the TC currency from the rules counts; a
        // missing list or a missing entry yields 0.
        var tcAmount = attackMsgBody.data.currencies == null ? null 
            : attackMsgBody.data.currencies.Find(c => c.currencyId == tcCurr.id);

		var tc = tcAmount == null ? 0 : tcAmount.amount;

        // Vault and supply amounts are added on top, e.g. 100 from currencies plus 20 vault plus 5
        // supply shows 125.
        tc += attackMsgBody.data.ThirdCurrencyVault + attackMsgBody.data.ThirdCurrencySupply;

        newPlate.InitCommon(playerName, id,
			message.createDate.ToUniversalTime(), attackMsgBody.data.Win, attackMsgBody.data.VictoryPoints,
            tc, scrollView,
            attackMsgBody.data.Trophies);

		// Trap icons come from the activated trap ids; with none, the trap block is hidden.
		newPlate.InitTraps(attackMsgBody.activatedTraps, 
			newPlate.trapContainer, newPlate.trapBlock);

        return newPlate;
    }
}

}
