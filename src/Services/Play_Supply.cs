/*
 * Collects supply through the server while a modal wait is shown and collectingSupplyInProcess is
 * true. The request goes out after the netflow queue flushes. The reply sets the vault currency,
 * supply count and last collect time, then notifies the supply collector and onCollect.
 */
namespace Services
{
	using System;
	using System.Linq;
	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;
	using Zenmetor.ContractKiller3.Game.Server;
	using UnityEngine;

	public partial class Play
	{
		public bool collectingSupplyInProcess
		{
			get;
			private set;
		}

		public void CollectSupply(Action<float> onCollect)
		{
			DialogWait.ShowModal();
			collectingSupplyInProcess = true;
			Env.netflow.FlushOperationsQueue(delegate
			{
				Env.supplyCollector.PauseServiceOnWaitingCollect();
				Env.cgs.SendCmd_collectSupply(new Cmd_collectSupply.Request.Parameters(),
					delegate (Cmd_collectSupply.Response s)
				{
					Env.serverTime.UpdateServerTime(s.serverTime);
					collectingSupplyInProcess = false;
					DialogWait.HideModal();
					string vaultCurrency = rules.GetCurrencyRules().GetVaultCurrency();
					// The server returns the absolute vault value, so only the difference from the
					// local amount is added. A local 100 and a server 130 add 30. A negative
					// difference is still added, but onCollect receives it clamped at 0.
					long difference = s.vaultResultValue - rules.GetCurrencyRules().GetCurrencyAmount(vaultCurrency);
					rules.AddCurrency(difference, vaultCurrency, Zenmetor.ContractKiller3.Game.Server.EventSource.Game, true);
					rules.gameState.PlayerData.SupplyCountNew = s.supplyResultValue;
					rules.gameState.PlayerData.LastTimeOfCollectSupply = s.lastTimeOfCollectSupply;
					Env.supplyCollector.Collect();
					Env.netflow.EnableAutoResolver();
					LangUtils.InvokeEvent(onCollect, Mathf.Max(difference,0));
				});
			});
		}
	}
}
