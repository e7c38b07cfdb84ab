#define UI_SELECT_ITEM_FOR_CVA_MISSION
using Zenmetor.AOps;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.Localization;
using Zenmetor.StringInterning;
using System;
using System.Text;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Telbeto;

namespace Services
{
	public class CGSOffline : CGS
	{
        class LockData
        {
            public LockData(string id, float duration)
            {
                _id = id;
                _duration = duration;
                _lockStartTime = Time.realtimeSinceStartup;
            }
            private readonly string _id;
            private readonly float _duration;
            private float _lockStartTime;

            public string id { get { return _id; } }
            public bool IsExpired()
            {
                return (Time.realtimeSinceStartup > _lockStartTime + _duration);
            }

            public override string ToString()
            {
                return string.Format("id = {0}, duration = {1}", _id, _duration);
            }
        }

		#region CGS Implementation

        // Mock PVP opponent data
        private const string OPPONENT_ID = "42";
        private const string OPPONENT_NAME = "trololosha";

        private static bool _fbRewardsReceived;
        private List<LockData> _locks = new List<LockData>();

		public void SaveOfflineGame()
		{
			var gameState = Env.play.rules.gameState;
			var json = JSONCodec.Encode(gameState, true);
			StorageManager.Write("offline_progress.json", Encoding.UTF8.GetBytes(json));					
		}


		public GameState LoadOfflineGame()
		{		
			var initiallGameState = GameStateFactory.CreateInitial(Env.play.reference);
			GameState newGameState = null;
			try
			{
				var oldBinaryData = Encoding.UTF8.GetString(StorageManager.Read("offline_progress.json"));
				var oldGameState = JSONCodec.Decode<GameState>(oldBinaryData, "Zenmetor.ContractKiller3.Game.Server.");
				newGameState = LangUtils.MergeInstances(oldGameState, initiallGameState);
			}
			catch (Exception )
			{
				newGameState = initiallGameState;
				Debug.LogError("Exception reading local save, assigning initial game state.");
			}
			
			newGameState.PlayerData.CurrentEventName = "test_event01";
			newGameState.globalChatChannelName = ChatRules.GetGlobalChatChannelName(Env.play.reference, Strings.Locale, "CHAT_APP_ID_PLACEHOLDER");
			return newGameState;
		}

	    public override void Update()
        {
            for (var i = _locks.Count-1; i >= 0; i--)
            {
                if (_locks[i].IsExpired())
                {
                    Debug.Log(string.Format("Unlocking {0}...", _locks[i]));
                    _locks.RemoveAt(i);
                }
            }
        }

		public override void SendCmd_load(Cmd_load.Request.Parameters args, System.Action<Cmd_load.Response> onResponse)
		{
			string sampleLeaderboard = "TopScoreVP";
			new ActionSequence(
				new ActionCall(() =>
				{
					var data = this.LoadOfflineGame();
					LangUtils.InvokeEvent(onResponse, new Cmd_load.Response
						{ 
						data = data,
                        serverTime = DateTime.UtcNow,
                        lastLeaderboardSync = DateTime.UtcNow,
                        activeLeaderboards = new List<LeaderboardInfo>{ new LeaderboardInfo{ start = DateTime.UtcNow, end = DateTime.UtcNow + new TimeSpan(1, 0, 0), leaderboard = sampleLeaderboard, leaderboardTelbeToName = sampleLeaderboard } }
					});
				}))
				.Start();
		}
		
			
		public override void SendCmd_startSession(Cmd_startSession.Request.Parameters args, System.Action<Cmd_startSession.Response> onResponse)
		{
			string sampleLeaderboard = "TopScoreVP";
			
			new ActionSequence(
				new ActionCall(() =>
				{
					var data = this.LoadOfflineGame();
					LangUtils.InvokeEvent(onResponse, new Cmd_startSession.Response
						{ 
						data = data,
                        serverTime = DateTime.UtcNow,
                        lastLeaderboardSync = DateTime.UtcNow,
                        activeLeaderboards = new List<LeaderboardInfo> { new LeaderboardInfo { start = DateTime.UtcNow, end = DateTime.UtcNow + new TimeSpan(1, 0, 0), leaderboard = sampleLeaderboard, leaderboardTelbeToName = sampleLeaderboard } }
					});
				}))
				.Start();
		}
		
		
		public override void SendCmd_validateIAP(Cmd_validateIAP.Request.Parameters args, System.Action<IAPResponse> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new IAPResponse
            {
            });
		}	
		
		
		public override void SendCmd_IAPValidateGVS(Cmd_IAPValidateGVS.Request.Parameters args, string productId, System.Action<IAPResponse> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new IAPResponse
            {
            });
		}
		
		
		public override void SendCmd_IAPValidateGSS(Cmd_IAPValidateGSS.Request.Parameters args, string productId, System.Action<GSSIAPResponse> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new GSSIAPResponse
            {
            });
		}
		
					
		public override void SendCmd_clanCheat(Cmd_clanCheat.Request.Parameters args, System.Action<Cmd_clanCheat.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_clanCheat.Response());		
			SaveOfflineGame();
		}


		public override void SendCmd_cheat(Cmd_cheat.Request.Parameters args, System.Action<Cmd_cheat.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_cheat.Response());
			SaveOfflineGame();
		}
			
		
		public override void SendCmd_cheatChangeBlockingTime(Cmd_cheatChangeBlockingTime.Request.Parameters args, System.Action<Cmd_cheatChangeBlockingTime.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_cheatChangeBlockingTime.Response());		
		}
		

		public override void SendCmd_startMission(Cmd_startMission.Request.Parameters args, System.Action<Cmd_startMission.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_startMission.Response());
		}


		public override void SendCmd_finishMission(Cmd_finishMission.Request.Parameters args, System.Action<Cmd_finishMission.Response> onResponse)
		{
			var drop = new List<string>();

			Env.play.rules.GetDropForMission(args.result.win, Env.play.rules.gameState.ActiveMissionID).ForEach(dr_it => drop.Add(dr_it.id));
			LangUtils.InvokeEvent(onResponse, new Cmd_finishMission.Response
			{
				win = args.result.win,
				rewardId = Env.play.rules.GetRewardsForMission(Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.ActiveMissionID), args.result.win).id,
				dropped_store_items = drop,
                serverTime = DateTime.UtcNow
			});
			SaveOfflineGame();
		}

        public override void SendCmd_findWGOpponent(System.Action onResponse)
        {
            SimulateDelay(1.0f, () =>
                {
                    LangUtils.InvokeEvent(onResponse);
                    SaveOfflineGame();
                });
        }

		public override void SendCmd_findOpponent(Cmd_findOpponent.Request.Parameters args, System.Action<Cmd_findOpponent.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, CreateFindOpponentResponse());
				SaveOfflineGame();
			});
		}
		
		
		public override void SendCmd_startDuel(Cmd_startDuel.Request.Parameters args, System.Action<Cmd_startDuel.Response> onResponse)
		{
			var response = new Cmd_startDuel.Response {};
			LangUtils.InvokeEvent(onResponse, response);
			SaveOfflineGame();
		}


		public override void SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters args, System.Action<Cmd_finishDuel.Response> onResponse)
		{
			var drop = new List<string>();

			Env.play.rules.GetDropForDuel(args.result.win).ForEach(dr_it => drop.Add(dr_it.id));

            float victoryMultiplier = Env.play.rules.gameState.IsDuelAllIn ? RefUtils.GetFloat(Env.play.reference, "all_in_pvp_reward_multiplier") : 1.0f;

            LangUtils.InvokeEvent(onResponse, new Cmd_finishDuel.Response
			{
                reward = new RewardData
                {
                    Win = args.result.win,
                    Experience = args.result.win ? (int)(10*victoryMultiplier) : 1,
                    ThirdCurrencyVault = args.result.win ? (int)(10*victoryMultiplier) : 1,
                    ThirdCurrencySupply = args.result.win ? (int)(10*victoryMultiplier) : 1,
                    VictoryPoints = RefUtils.GetInt(Env.play.reference, args.result.win ? "vp_win" : "vp_lose"),
                    AP = args.result.win ? (int)(10*victoryMultiplier) : 1,
                },

				mailId="mail1",
                serverTime = DateTime.UtcNow,
				dropped_store_items = drop,
			});
			SaveOfflineGame();
		}

		
		public override IFunc<Cmd_startSyncPVPMission.Response> SendCmd_startSyncPVPMission(Cmd_startSyncPVPMission.Request.Parameters args)
		{						
			var response = UnityOperations.
				FromRoutine(Delay(1.0f), new CoroutineStarter())
				.ToFunc(_=>new Cmd_startSyncPVPMission.Response
			     	{
                        weaponId = RefUtils.GetString(Env.play.reference, "spvp_default_weapon")
                    }
                )
                .Do(op=> { SaveOfflineGame(); });

            return response;
		}
		
		
		public override void SendCmd_finishSyncPVPMission(Cmd_finishSyncPVPMisssion.Request.Parameters args, System.Action<Cmd_finishSyncPVPMisssion.Response> onResponse)
		{
            var activeMission = Env.play.reference.Get<MissionRef>(Env.play.rules.gameState.LastPlayedMissionID);
			var reward = Env.play.rules.GetRewardsForMission(activeMission, args.result.win);

			LangUtils.InvokeEvent(onResponse, new Cmd_finishSyncPVPMisssion.Response
			{
				win = args.result.win,
                rewardId = reward.id,
                serverTime = DateTime.UtcNow
			});
			SaveOfflineGame();
		}


		public override IFunc<Cmd_joinSMMRoom.Response> SendCmd_joinRoom(Cmd_joinSMMRoom.Request.Parameters args)
		{
            Cmd_joinSMMRoom.Response response = BuildJoinRoomResponse(args);

			return UnityOperations.
				FromRoutine(Delay(1.0f), new CoroutineStarter())
				.ToFunc(op=>response);
        }

        private Cmd_joinSMMRoom.Response BuildJoinRoomResponse(Cmd_joinSMMRoom.Request.Parameters args)
        {
            var response = new Cmd_joinSMMRoom.Response();
            var settings = Settings.Get<SyncPvpDevSettings>();
            var mission = Env.play.reference.Get<MissionRef>(settings.missionId);

            response.room = settings.roomName;
            response.region = settings.region;
            response.mission = mission.id;
            response.rank = 1;
            response.group = "Group" + UnityEngine.Random.Range(1, 7);
            response.playerId = UnityEngine.Random.Range(1, 100000);

            Debug.Log(response.group);

            return response;
        }

        private static IEnumerator Delay(float time) { yield return new WaitForSeconds(time); }

		
		public override void SendCmd_leaveRoom(Cmd_leaveRoom.Request.Parameters args, System.Action<Cmd_leaveRoom.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
                LangUtils.InvokeEvent(onResponse, new Cmd_leaveRoom.Response { result = "OK" });
                SaveOfflineGame();
			});
		}
		
		
		public override void SendCmd_buyWeaponUpgrade(Cmd_buyWeaponUpgrade.Request.Parameters args, System.Action<Cmd_buyWeaponUpgrade.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_buyWeaponUpgrade.Response
            {
                serverTime = DateTime.UtcNow
            });
			SaveOfflineGame();
		}


		public override void SendCmd_buyBaseUpgrade(Cmd_buyBaseUpgrade.Request.Parameters args, System.Action<Cmd_buyBaseUpgrade.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_buyBaseUpgrade.Response
            {
                serverTime = DateTime.UtcNow
            });

			SaveOfflineGame();
		}
		
		
		public override void SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters args, System.Action<Cmd_buyWeapon.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if (canBeBought) {
				LangUtils.InvokeEvent(onResponse, new Cmd_buyWeapon.Response
				{
					result = "OK",
				});
			} else {
				LangUtils.InvokeEvent(onResponse, new Cmd_buyWeapon.Response
				{
					result = "Error",
				});
			}
			
			SaveOfflineGame();
		}
		
		
		public override void SendCmd_evolveTrap(Cmd_evolveTrap.Request.Parameters args, System.Action<Cmd_evolveTrap.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_evolveTrap.Response());
		}
		
		
		public override void SendCmd_buySupportDroneWeapon(Cmd_buySupportDroneWeapon.Request.Parameters args, System.Action<Cmd_buySupportDroneWeapon.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if (canBeBought) {
				LangUtils.InvokeEvent(onResponse, new Cmd_buySupportDroneWeapon.Response
				{
					result = "OK",
				});
			} else {
				LangUtils.InvokeEvent(onResponse, new Cmd_buySupportDroneWeapon.Response
				{
					result = "Error",
				});
			}
			
			SaveOfflineGame();
		}
		
		
		public override void SendCmd_fuseItem(Cmd_fuseItem.Request.Parameters args, System.Action<Cmd_fuseItem.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_fuseItem.Response	
			{
				result = "OK",
			});
		}
			
		
		public override void SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters args, System.Action<Cmd_buyBaseUnitSet.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if (canBeBought) {
				LangUtils.InvokeEvent(onResponse, new Cmd_buyBaseUnitSet.Response
				{
					result = "OK",
				});
			} else {
				LangUtils.InvokeEvent(onResponse, new Cmd_buyBaseUnitSet.Response
				{
					result = "Error",
				});
			}
			
			SaveOfflineGame();
		}
		
		
		public override void SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters args, System.Action<Cmd_buyCountable.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if(canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyCountable.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyCountable.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();
		}
		
		
		public override void SendCmd_buyItemPack(Cmd_buyItemPack.Request.Parameters args, System.Action<Cmd_buyItemPack.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if(canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyItemPack.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyItemPack.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();
		}


		public override void SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters args, System.Action<Cmd_buyArmor.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if(canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyArmor.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyArmor.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();
		}
		
		
		public override void SendCmd_equipItem(Cmd_equipItem.Request.Parameters args, System.Action<Cmd_equipItem.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_equipItem.Response	
			{
				result = "OK",
			});
		}
		
		
		public override void SendCmd_buyAndOpenMysteryBox(Cmd_buyAndOpenMysteryBox.Request.Parameters args, System.Action<Cmd_buyAndOpenMysteryBox.Response> onResponse)
		{
			SaveOfflineGame();
			var mbox = Env.play.reference.Get<MysteryBoxRef>(args.itemId);
			var drop = new List<string>();
			//fill something for offline game
			for (int i = 0; i < mbox.Get_amount(); ++i)
			{
				var item = mbox.items.Where(it => Env.store.CanBeAdded(Env.play.reference.Get<StoreItemRef>(it.storeItemId).item_id, string.Empty));
				if (item.Count() == 0)
				{
					break;
				}

				var rndItem = (string)LangUtils.GetRandomByWeights(item.ToDictionary(it => it.storeItemId, it => it.weight));
				drop.Add(rndItem);
			}
			
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyAndOpenMysteryBox.Response
				{
					droppedItems = drop,
				});
			});
		}
		
#if UI_SELECT_ITEM_FOR_CVA_MISSION

		public override void SendCmd_unlockRepeatableMissionsSet(Cmd_unlockRepeatableMissionsSet.Request.Parameters args, System.Action<Cmd_unlockRepeatableMissionsSet.Response> onResponse)
		{
			SaveOfflineGame();
		}
#endif

		public override void SendCmd_consumeEnergyItem(Cmd_consumeEnergyItem.Request.Parameters args, System.Action<Cmd_consumeEnergyItem.Response> onResponse)
		{
			SaveOfflineGame();
		}

		
		public override void SendCmd_craftItem(Cmd_craftItem.Request.Parameters args, System.Action<Cmd_craftItem.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_craftItem.Response
			{
				result = "OK",
			});
			SaveOfflineGame();
		}


		public override void SendCmd_leaderboardsSync(Cmd_leaderboardsSync.Request.Parameters args, System.Action<Cmd_leaderboardsSync.Response> onResponse)
		{
			string sampleLeaderboard = "TopScoreVP";
			new ActionSequence(
				new ActionDelayRealtimeSec(1f),
				new ActionCall(() =>
				{
					LangUtils.InvokeEvent(onResponse, new Cmd_leaderboardsSync.Response
					{
						lastLeaderboardSync = DateTime.UtcNow,
                        activeLeaderboards = new List<LeaderboardInfo> { new LeaderboardInfo { start = DateTime.UtcNow, end = DateTime.UtcNow + new TimeSpan(1, 0, 0), leaderboard = sampleLeaderboard, leaderboardTelbeToName = sampleLeaderboard } }
					});
				}))
				.Start();
		}


		public override void SendCmd_setGameSettings(Cmd_setGameSettings.Request.Parameters args, System.Action<Cmd_setGameSettings.Response> onResponse)
		{
			SaveOfflineGame();
		}


		public override void SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters args, System.Action<Cmd_setTutorialStep.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_setTutorialStep.Response { result = "OK" });
				SaveOfflineGame();
			});
		}

		
		public override void SendCmd_changeNickname(Cmd_changeNickname.Request.Parameters args, System.Action<Cmd_changeNickname.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_changeNickname.Response());
				SaveOfflineGame();
			});
		}


		public override void SendCmd_checkPartnerCurrency(Cmd_checkPartnerCurrency.Request.Parameters args, System.Action<Cmd_checkPartnerCurrency.Response> onResponse, object domainOfUniqueness, bool isTimeCritical)
		{ 
		}
		

		public override void SendCmd_markMailMessagesAsRead(Cmd_markMailMessagesAsRead.Request.Parameters args, System.Action<Cmd_markMailMessagesAsRead.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, (Cmd_markMailMessagesAsRead.Response)null);
		}


		public override void SendCmd_pushNotificationsButtonPressed(Cmd_pushNotificationsButtonPressed.Request.Parameters args, System.Action<Cmd_pushNotificationsButtonPressed.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_pushNotificationsButtonPressed.Response
			{
				result = "OK",
			});
			
			SaveOfflineGame();
		}


		public override void SendCmd_ratedOrDeniedButtonPressed(Cmd_ratedOrDeniedButtonPressed.Request.Parameters args, System.Action<Cmd_ratedOrDeniedButtonPressed.Response> onResponse)
		{
			if(onResponse != null)
			{
				var response = new Cmd_ratedOrDeniedButtonPressed.Response();
				onResponse(response);
			}

			SaveOfflineGame();
		}


		public override void SendCmd_ratedPost(Cmd_ratedPost.Request.Parameters args, System.Action<Cmd_ratedPost.Response> onResponse)
		{
			if(onResponse != null)
			{
				var response = new Cmd_ratedPost.Response();
				onResponse(response);
			}

			SaveOfflineGame();
		}


		public override void SendCmd_collectSupply(Cmd_collectSupply.Request.Parameters args, System.Action<Cmd_collectSupply.Response> onResponse)
		{
			var collectableSupply = Env.play.rules.GetCollectableSupplyCount(Env.serverTime.UtcNow);
			var vaultCurrency = Env.play.rules.GetCurrencyRules().GetVaultCurrency();
			var currencyVault = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(vaultCurrency);

			LangUtils.InvokeEvent(onResponse, new Cmd_collectSupply.Response
			{
				supplyResultValue = Mathf.Max(0 ,(float)(Env.play.rules.gameState.PlayerData.SupplyCountNew - collectableSupply)),
				vaultResultValue = currencyVault + (long)collectableSupply,
				lastTimeOfCollectSupply = Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply
			});

			SaveOfflineGame();
		}


		public override void SendCmd_verifyVIPEventReward(Cmd_verifyVIPEventReward.Request.Parameters args, System.Action<Cmd_verifyVIPEventReward.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_verifyVIPEventReward.Response
			{ 
				verifiedRewardIds = args.rewardIds.ToList()
			});
			SaveOfflineGame();
		}


		public override void SendCmd_sendDefenseBragMail(Cmd_sendDefenseBragMail.Request.Parameters args, System.Action<Cmd_sendDefenseBragMail.Response> onResponse)
		{
			SaveOfflineGame();

			LangUtils.InvokeEvent(onResponse, new Cmd_sendDefenseBragMail.Response
			{
				result = String.Empty
			});
		}


		public override void SendCmd_debugGetCgsDetails(Cmd_debugGetCgsDetails.Request.Parameters args, System.Action<Cmd_debugGetCgsDetails.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_debugGetCgsDetails.Response
			{
				busLink = "offline - no host"
			});
		}


		public override void SendCmd_buyRegionUnlock(Cmd_buyRegionUnlock.Request.Parameters args, System.Action<Cmd_buyRegionUnlock.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if(canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyRegionUnlock.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyRegionUnlock.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();
		}


		public override void SendCmd_saveDoubleCVAMission(Cmd_saveDoubleCVAMission.Request.Parameters args, System.Action<Cmd_saveDoubleCVAMission.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_saveDoubleCVAMission.Response
			{
				result = "OK",
			});
		}

		//This methods are fake to allow comparing
		public override void SendCmd_completeDroneTutorial(Cmd_completeDroneTutorial.Request.Parameters args, System.Action<Cmd_completeDroneTutorial.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
				{
					LangUtils.InvokeEvent(onResponse, new Cmd_completeDroneTutorial.Response { result = "OK" });
					SaveOfflineGame();
				});
		}


		public override void SendCmd_completeSupportDroneTutorial(Cmd_completeSupportDroneTutorial.Request.Parameters args, System.Action<Cmd_completeSupportDroneTutorial.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_completeSupportDroneTutorial.Response { result = "OK" });
				SaveOfflineGame();
			});
		}


		public override void SendCmd_giveDoMobReward(Cmd_giveDoMobReward.Request.Parameters args, System.Action<Cmd_giveDoMobReward.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_giveDoMobReward.Response { result = true });
				SaveOfflineGame();
			});
		}


		public override void SendCmd_buyBodySkin(Cmd_buyBodySkin.Request.Parameters args, System.Action<Cmd_buyBodySkin.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if (canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyBodySkin.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyBodySkin.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();

		}


		// Clans

		public override void SendCmd_createClan(Cmd_createClan.Request.Parameters args, Action<Cmd_createClan.Response> onResponse)
		{
			// The offline clans refuse only a name that another group has.
			Env.clan.API.CreateGroup(args.name, "clan", new List<GroupAttribute>(), args.joinType == ClanState.JoinType.AnyoneCanJoin, default(CreateGroupRequest.OwnerAbandonBehaviour),
				(CreateGroupMessage message) =>
				{
					if (message.response.status == TelbetoResponseStatus.SUCCESS) OnCreateClanResponse(null, args, onResponse);
					else onResponse.Invoke(new Cmd_createClan.Response { status = Cmd_createClan.Status.ClanNameExist });
				}, 1f);
		}

        private void OnCreateClanResponse(ClanState clanState, Cmd_createClan.Request.Parameters args, Action<Cmd_createClan.Response> onResponse)
        {
            ClanMemberState playerData = ClanMemberState.Create(Env.clan.API.PlayerInfo, 
                                                        ClanMemberState.Rank.ClanLeader, 
                                                        Env.play.rules.gameState, 
                                                        Env.play.reference);

            SetMemberAttributes(args.name, playerData, () => { onResponse.Invoke(new Cmd_createClan.Response()); });
        }

        private void SetMemberAttributes(string clanName, ClanMemberState memberState, Action onComplete)
        {
            Env.clan.API.SetGroupMemberAttributes(
                clanName,
                "clan",
                new List<string> { memberState.player_info.playerId },
                memberState.Attributes,
                (SetGroupMemberAttributesMessage deleg) => { onComplete.Invoke(); },
                1f);
        }

		public override void SendCmd_leaveClan(Cmd_leaveClan.Request.Parameters args, Action<RemoveFromClanCmdResponse> onResponse)
		{
            Env.clan.API.LeaveGroup(Env.clan.rules.GetClanName(), "clan",
                (LeaveGroupMessage deleg) => { onResponse.Invoke(new RemoveFromClanCmdResponse()); },
                1f);
		}

		public override void SendCmd_joinClan(Cmd_joinClan.Request.Parameters args, Action<Cmd_joinClan.Response> onResponse)
		{
            Env.clan.API.SendJoinGroupRequest(
                args.name, 
                "clan",
                Env.play.rules.consts.ClanMembersCountMax, 
                (SendJoinGroupRequestMessage deleg) => 
                    { OnJoinClanResponse(deleg, args, onResponse); },
                1f);
		}

        private void OnJoinClanResponse(SendJoinGroupRequestMessage message, Cmd_joinClan.Request.Parameters args, Action<Cmd_joinClan.Response> onResponse)
        {
            ClanMemberState playerData = ClanMemberState.Create(Env.clan.API.PlayerInfo, 
                                                        ClanMemberState.Rank.Member, 
                                                        Env.play.rules.gameState, 
                                                        Env.play.reference);

            // The clan joined comes with the answer, as the server gives it for a clan that anyone can join.
            SetMemberAttributes(args.name, playerData, () => JoinedClanState(state => onResponse.Invoke(new Cmd_joinClan.Response { status = Cmd_joinClan.Status.NO_ERROR, state = state })));
        }

        // The state of the clan the player is in now, with its members, as his clan's status reads it
        // (on the default base map where the clan has equipped none).
        private void JoinedClanState(Action<ClanState> onState)
        {
            var action = GetClanStateWithMembersAction.Create(Env.clan.API);
            action.Complete += _ =>
            {
                if (string.IsNullOrEmpty(action.clanState.clanInventory.GetEquippedBaseMap()))
                    ClanMapUtils.SetDefaultField(action.clanState.clanInventory, Env.play.rules.reference);
                onState(action.clanState);
            };
            action.Start();
        }

		public override void SendCmd_kickFromClan(Cmd_kickFromClan.Request.Parameters args, System.Action<RemoveFromClanCmdResponse> onResponse)
		{
            Env.clan.API.RemovePlayerFromGroup(Env.clan.rules.GetClanName(), "clan",
                args.userId,
                (RemovePlayerFromGroupMessage deleg) => { onResponse.Invoke(new RemoveFromClanCmdResponse()); },
                1f);
		}

		public override void SendCmd_setRankInClan(Cmd_setRankInClan.Request.Parameters args, System.Action<Cmd_setRankInClan.Response> onResponse)
		{
            List<PlayerAttribute> attributes = Env.clan.rules.GetMemberAttributes(args.userId);
            PlayerAttribute rankAttribute = attributes.Find((PlayerAttribute attr) => attr.name == "rank");
            rankAttribute.value = args.rank;

			Env.clan.API.SetGroupMemberAttributes(
				Env.clan.rules.GetClanName(), 
				"clan",
                new List<string> { args.userId },
                attributes,
				(SetGroupMemberAttributesMessage deleg) => { onResponse.Invoke(new Cmd_setRankInClan.Response()); },
				1f);
		}

		public override void SendCmd_acceptClanJoinRequest(Cmd_acceptClanJoinRequest.Request.Parameters args, Action<Cmd_acceptClanJoinRequest.Response> onResponse)
		{
			base.SendCmd_acceptClanJoinRequest (args, onResponse);
		}

		public override void SendCmd_acceptClanInviteRequest(Cmd_acceptClanInviteRequest.Request.Parameters args, Action<Cmd_acceptClanInviteRequest.Response> onResponse)
		{
			base.SendCmd_acceptClanInviteRequest (args, onResponse);
		}

		public override void SendCmd_setClanAttributes(Cmd_setClanAttributes.Request.Parameters args, Action<Cmd_setClanAttributes.Response> onResponse)
		{
			var attributes = new List<GroupAttribute> { new GroupAttribute("desc", args.description), new GroupAttribute("join_type", (int)args.joinType),
				new GroupAttribute("min_level", args.minLevel), new GroupAttribute("min_vp", args.minVP) };
			KeepWithClan(attributes, () => onResponse.Invoke(new Cmd_setClanAttributes.Response()));
		}

		public override void SendCmd_setClanMessageOfTheDay(Cmd_setClanMessageOfTheDay.Request.Parameters args, Action<Cmd_setClanMessageOfTheDay.Response> onResponse)
		{
			KeepWithClan(new List<GroupAttribute> { new GroupAttribute("ann", args.ann) }, () => onResponse.Invoke(new Cmd_setClanMessageOfTheDay.Response()));
		}

		// The offline clan keeps these as its attributes, where its next status reads them; then onKept runs.
		private void KeepWithClan(List<GroupAttribute> attributes, Action onKept)
		{
			Env.clan.API.SetGroupAttributes(Env.clan.rules.GetClanName(), "clan", attributes, (SetGroupAttributesMessage message) => onKept(), 1f);
		}

				
		public override void SendCmd_startChallengeDuel(Cmd_startChallengeDuel.Request.Parameters args, System.Action<Cmd_startChallengeDuel.Response> onResponse)
		{
			var response = new Cmd_startChallengeDuel.Response {};
			LangUtils.InvokeEvent(onResponse, response);
			SaveOfflineGame();
		}


		public override void SendCmd_finishChallengeDuel(Cmd_finishChallengeDuel.Request.Parameters args, System.Action<Cmd_finishChallengeDuel.Response> onResponse)
		{
			var drop = new List<string>();

			Env.play.rules.GetDropForChallenge(args.result.win).ForEach(dr_it => drop.Add(dr_it.id));

            LangUtils.InvokeEvent(onResponse, new Cmd_finishChallengeDuel.Response
			{
                reward = new RewardData
                {
                    Win = args.result.win,
                    VictoryPoints = Env.play.rules.GetChallengeDuelVictoryPointsCount(args.result.win)
                },

				mailId="mail1",
				dropped_store_items = drop,
			});
			SaveOfflineGame();
		}
		
		
		public override void SendCmd_buyAndRefillChallenges(Cmd_buyAndRefillChallenges.Request.Parameters args, System.Action<Cmd_buyAndRefillChallenges.Response> onResponse)
		{
			var itemStore = Env.play.reference.Get<StoreItemRef>(args.itemId);
			var currencyType = args.currencyType;

			var canBeBought = Env.store.CanBeBought(args.itemId, itemStore.item.id, itemStore.item.id, currencyType, args.currencyAmount, Env.serverTime.UtcNow, Env.play.GetTierCoeffForItem(args.itemId));
			if (canBeBought)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyAndRefillChallenges.Response
				{
					result = "OK",
				});
			}
			else
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_buyAndRefillChallenges.Response
				{
					result = "Error",
				});
			}

			SaveOfflineGame();
		}

		
		public override void SendCmd_clanContributeCurrency(Cmd_clanContributeCurrency.Request.Parameters args, Action<Cmd_clanContributeCurrency.Response> onResponse)
		{
			AnswerContribution(() => Env.clan.rules.GetCurrencyContributionAvailability(args.currencyType, args.cxpToGain), result =>
				LangUtils.InvokeEvent(onResponse, new Cmd_clanContributeCurrency.Response { contributionResult = result, serverTime = DateTime.UtcNow }));
		}

		
		public override void SendCmd_clanContributeDroneWeapons(Cmd_clanContributeDroneWeapons.Request.Parameters args, Action<Cmd_clanContributeDroneWeapons.Response> onResponse)
		{
			AnswerContribution(() => Env.clan.rules.GetDroneWeaponsContributionAvailability(args.weapons), result =>
				LangUtils.InvokeEvent(onResponse, new Cmd_clanContributeDroneWeapons.Response { contributionResult = result, serverTime = DateTime.UtcNow }));
		}

		// A contribution is answered after its delay with the clan rules' verdict and the clan's xp.
		// Once the answer has applied one that holds, the clan's xp is kept with the offline clan,
		// where its next status reads it.
		private void AnswerContribution(Func<ContributionResult.ResultType> verdict, Action<ContributionResult> answer)
		{
			SimulateDelay(1.0f, () =>
			{
				var result = new ContributionResult { resultType = verdict(), clanXp = Env.clan.rules.GetClanXP() };
				answer(result);
				if (result.resultType == ContributionResult.ResultType.Ok)
				{
					KeepWithClan(new List<GroupAttribute> { new GroupAttribute("exp", Env.clan.rules.GetClanXP()) }, () => { });
				}
				SaveOfflineGame();
			});
		}

		
		public override void SendCmd_contributionDailyLimitReset(Cmd_contributionDailyLimitReset.Request.Parameters args, Action<Cmd_contributionDailyLimitReset.Response> onResponse)
		{
			SimulateDelay(1.0f, () =>
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_contributionDailyLimitReset.Response { success = Env.clan.rules.CanResetContributionDailyLimit(), serverTime = DateTime.UtcNow });
				SaveOfflineGame();
			});
		}
		
		
		public override void SendCmd_SubsValidate(Cmd_SubsValidate.Request.Parameters args, System.Action<Cmd_SubsValidate.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_SubsValidate.Response
			{
				result = "OK",
			});
			SaveOfflineGame();
		}


		public override void SendCmd_fbLogin(Cmd_fbLogin.Request.Parameters args, System.Action<Cmd_fbLogin.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_fbLogin.Response
			{
				result = "OK",
			});

			SaveOfflineGame();
		}
		
		
		public override void SendCmd_fbMessage(Cmd_fbMessage.Request.Parameters args, System.Action<Cmd_fbMessage.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_fbMessage.Response
			{
				result = "OK",
			});

			SaveOfflineGame();
		}
		
		
		public override void SendCmd_fbUpdate(Cmd_fbUpdate.Request.Parameters args, System.Action<Cmd_fbUpdate.Response> onResponse)
		{
			
			var response = new Cmd_fbUpdate.Response();
			var loginReward = RefUtils.GetString(Env.play.reference, "facebook_login_reward");		
			response.messages = new List<Zenmetor.ContractKiller3.Game.Server.FacebookEDSMessage>();
			if (!_fbRewardsReceived && Env.fb.loginAllowed && !String.IsNullOrEmpty(loginReward))
			{
				response.messages.Add(new Zenmetor.ContractKiller3.Game.Server.FacebookEDSMessage
				{
					from = new FacebookPlayer { fbId = "testId", fbName = "Test facebook player" },
					giftId = loginReward,
					messageType = Zenmetor.ContractKiller3.Game.Server.FBMessageType.Gift,
					messageId = "1"
				});
			}

			LangUtils.InvokeEvent(onResponse, response);
		}
		
		
		public override void SendCmd_fbReceive(Cmd_fbReceive.Request.Parameters args, System.Action<Cmd_fbReceive.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_fbReceive.Response
			{
				result = "OK",
			});

			SaveOfflineGame();
			
			_fbRewardsReceived = true; //to prevent multiple reward receiving
		}


		public override void SendCmd_getClanWarBatlleLog(Cmd_getClanWarBatlleLog.Request.Parameters args, Action<Cmd_getClanWarBatlleLog.Response> onResponse)
		{
			// The clan war never runs offline: a clan's battle log is empty.
			LangUtils.InvokeEvent(onResponse, new Cmd_getClanWarBatlleLog.Response { status = Cmd_getClanWarBatlleLog.Status.NO_ERROR });
		}

		public override void SendCmd_lockClanBase(Action<Cmd_lockClanBase.Response> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new Cmd_lockClanBase.Response ());
		}


		public override void SendCmd_updateClanBaseSetup(Cmd_updateClanBaseSetup.Request req, Action<Cmd_updateClanBaseSetup.Response> onResponse)
		{
			// The clan rules' verdict on the setup; one that holds is kept with the clan (a copy, as the
			// server keeps what it was sent) under its map's name, where the clan's next status reads it.
			var errorCode = Env.clan.defenderRules.UpdateClanBaseSetupAndValidate(req.defendersSetup, req.clanMapId);
			if (errorCode != ClanWarRules.ErrorCode.NO_ERROR)
			{
				LangUtils.InvokeEvent(onResponse, new Cmd_updateClanBaseSetup.Response { errorCode = errorCode });
				return;
			}
			var attributes = new List<GroupAttribute> { new GroupAttribute("equippedClanBaseMap", req.clanMapId), new GroupAttribute(req.clanMapId, new Dictionary<string, string>(req.defendersSetup)) };
			KeepWithClan(attributes, () => onResponse.Invoke(new Cmd_updateClanBaseSetup.Response { errorCode = errorCode }));
		}

		
		public override void SendCmd_unlockClanBase(Action<Cmd_unlockClanBase.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_unlockClanBase.Response ());
		}

		
		public override void SendCmd_startFight(StartFightCmdParams args, Action<StartFightCmdResponse> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new StartFightCmdResponse () {errorCode = ClanWarRules.ErrorCode.NO_ERROR});
		}

		
		public override void SendCmd_finishFight(FinishFightCmdParams args, Action<FinishFightCmdResponse> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new FinishFightCmdResponse () {errorCode = ClanWarRules.ErrorCode.NO_ERROR});
		}

		
		public override void SendCmd_updateClanWar(System.Action<UpdateClanWarCmdResponse> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new UpdateClanWarCmdResponse () {warState = Env.clan.rules.GetClanState().war, serverTime = DateTime.UtcNow});
		}

		
		public override void SendCmd_forceClanWar(Action<ForceClanWarCmdResponse> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new ForceClanWarCmdResponse () {warState = Env.clan.rules.GetClanState().war});
		}

		
		public override void SendCmd_forceStopClanWar(Action<ForceStopClanWarCmdResponse> onResponse)
		{			
			LangUtils.InvokeEvent(onResponse, new ForceStopClanWarCmdResponse () {warState = Env.clan.rules.GetClanState().war});
		}


		public override void SendCmd_checkForPrizes(Cmd_checkForPrizes.Request.Parameters args, Action<Cmd_checkForPrizes.Response> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new Cmd_checkForPrizes.Response { rewards = new List<RewardEventBody>() });
		}
		
		
		public override void SendCmd_checkPointEndlessMission(CheckPointEndlessMissionCmdParams args, Action<CheckPointEndlessMissionCmdResponse> onResponse)
		{
			var scoreFrom = Env.play.rules.gameState.endlessModeScoreFromLastCheckpoint;
			var rewardIndex = UnityEngine.Random.Range(0, PlayRules.EndlessModeRewardIndexDivider);
			LangUtils.InvokeEvent(onResponse, new CheckPointEndlessMissionCmdResponse
			{
				rewards = Env.play.rules.GetEndlessModeRules().GetEndlessModeRewardsForParticipating(scoreFrom, scoreFrom + args.additionalScore, rewardIndex),
                serverTime = Env.serverTime.UtcNow,
				endlessModeRewardIndex = rewardIndex
			});
		}
		
		
		public override void SendCmd_startEndlessMission(StartEndlessMissionCmdParams args, Action<StartEndlessMissionCmdResponse> onResponse)
		{
			long scoreFrom = 0;
			TicketRef ticket;
			if (!string.IsNullOrEmpty(args.ticketID))
			{
				ticket = Env.play.rules.reference.Get<TicketRef>(args.ticketID);
				Env.play.rules.gameState.endlessModeHiScorePerFloor.TryGetValue(ticket.floor, out scoreFrom);
			}
			var rewardIndex = UnityEngine.Random.Range(0, PlayRules.EndlessModeRewardIndexDivider);
            LangUtils.InvokeEvent(onResponse, new StartEndlessMissionCmdResponse
            {
                rewards = string.IsNullOrEmpty(args.ticketID) ? new List<string>() : Env.play.rules.GetEndlessModeRules().GetEndlessModeRewardsForParticipating(0, scoreFrom, rewardIndex),
                serverTime = Env.serverTime.UtcNow,
                endlessModeRewardIndex = rewardIndex
            });
		}

		
		public override void SendCmd_finishEndlessMission(FinishEndlessMissionCmdParams args, Action<FinishEndlessMissionCmdResponse> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new FinishEndlessMissionCmdResponse());
		}


		public override void SendCmd_resetEndlessCooldown(ResetEndlessCooldownCmdParams args, System.Action<DefaultResponse> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new DefaultResponse());
		}


		public override void SendCmd_equipRobot(EquipRobotCmdParams args, System.Action<DefaultResponse> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new DefaultResponse());
			SaveOfflineGame();
		}


		public override void SendCmd_evolveRobot(EvolveRobotCmdParams args, System.Action<DefaultResponse> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new DefaultResponse());
		}


		public override void SendCmd_setEliteModeTutorialState(Cmd_setEliteModeTutorialState.Request.Parameters args, Action<Cmd_setEliteModeTutorialState.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_setEliteModeTutorialState.Response
			{
				result = "OK",
			});
		}


		public override void SendCmd_setMDUTutorialState(Cmd_setMDUTutorialState.Request.Parameters args, Action<Cmd_setMDUTutorialState.Response> onResponse)
		{
			SaveOfflineGame();
			LangUtils.InvokeEvent(onResponse, new Cmd_setMDUTutorialState.Response
			{
				result = "OK",
			});	
		}
		
		
		public override void SendCmd_startInvasionMission(StartInvasionMissionCmdParams args, Action<StartInvasionMissionCmdResponse> onResponse)
		{
			var errorCode = Env.play.invasion.CanStartInvasionMission(args.forCurrency);
			if (errorCode == Zenmetor.ContractKiller3.Model.CanStartInvasionStatus.CanStart)
			{
				var invasionBot = Env.play.invasion.GetActiveInvasionBotRef();
				var missionId = Env.play.invasion.FindMissionForInvasionBot(invasionBot.id);
				var levels = Env.play.invasion.GetInvasionBaseUpgradeDataByPower(missionId);
				var response = new StartInvasionMissionCmdResponse
				{
					mission_id = missionId,
					enemy_ai_level = Env.play.invasion.GetInvasionEnemyLevel(levels),
					enemy_sg_level = Env.play.invasion.GetInvasionSentryGunsLevel(levels),
					enemy_robot_level = Env.play.invasion.GetInvasionRobotLevel(missionId),
					startTime = DateTime.UtcNow,
				};
				LangUtils.InvokeEvent(onResponse, response);
			}
		}


		public override void SendCmd_finishInvasionMission(FinishInvasionMissionCmdParams args, Action<FinishInvasionMissionCmdResponse> onResponse)
		{
			if (!Env.play.invasion.IsMissionResultsValid(args.result, args.stats, DateTime.UtcNow))
			{
				return;
			}

			var invasionBot = Env.play.invasion.GetActiveInvasionBotRef();
			var droppedItems = Env.play.rules.GenerateDrop(invasionBot.dropGroup_id);
			
			var response = new FinishInvasionMissionCmdResponse
			{
				win = args.result.win,
				points = Env.play.invasion.GetInvasionEventRewardPoints(args.result.win, args.stats),
				dropped_store_items = droppedItems.ConvertAll<string>(si => si.id),
				serverTime = DateTime.UtcNow
			};
			LangUtils.InvokeEvent(onResponse, response);
		}
		
		
		public override void SendCmd_cancelFreeInvasion(Action<DefaultResponse> onResponse)
		{
			LangUtils.InvokeEvent(onResponse, new DefaultResponse());
		}


		public override void SendCmd_findFreeInvasion(Action<FindFreeInvasionCmdResponse> onResponse)
		{
			var response = new FindFreeInvasionCmdResponse()
			{
				findFreeTime = DateTime.UtcNow
			};
			LangUtils.InvokeEvent(onResponse, response);
		}

		private static Cmd_findOpponent.Response CreateFindOpponentResponse()
		{
			var response = new Cmd_findOpponent.Response
				{
					opponentStats = CreateOpponentStats(),
					duelData = CreateDuelData(),
				};

			return response;
		}

		private static Cmd_findOpponent.Response CreateEmptyFindOpponentResponse()
		{
			return new Cmd_findOpponent.Response { };
		}

		private static OpponentStatsPVP CreateOpponentStats()
		{
	
		var response = new OpponentStatsPVP
		{
			id = OPPONENT_ID,
			name = OPPONENT_NAME,
			level = 1,
			victoryPoints = 42,
			baseData = CreateOpponentBaseData(),
			sniperPower = 1000000,
			assaultPower = 1000000,
			weapons = new List<string>()
		};
			
			{
				response.opponentSkin = RefUtils.GetString(Env.play.reference, "default_player_body_skin_id");
				
				response.supportDrone = new SupportDroneData64
				{
					Id = "Support_drone_1",
					Xp = 4000
				};
				
				response.equippedSupportDroneWeapons = new List<SupportDroneWeaponData64>
				{
					new SupportDroneWeaponData64 { Id = "SD_MG_Common_1", Xp = 120 },
				};
			}
		
			return response;
		}


		private static DuelData CreateDuelData()
		{
			var response = new DuelData
			{
				opponentId = OPPONENT_ID,
				opponentRoomSetId = Env.play.reference.GetAll<BaseRoomSetRef>().First().id,

				resultSelf = CreateDuelResultDataSelf(),
				resultOpponent = CreateDuelResultDataOpponent()
			};

			return response;
		}

		private static OpponentBasePVP CreateOpponentBaseData()
		{

			var response = new OpponentBasePVP
			{
				UnitSetId = Env.play.reference.GetAll<BaseUnitSetRef>().First().id,
				power = 100,
			};
			return response;
		}

		private static DuelResultData CreateDuelResultDataSelf() 
		{
			return CreateDuelResultDataOpponent();
		}
		

		private static DuelResultData CreateDuelResultDataOpponent()
		{
			var response = new DuelResultData
			{
				tcVaultRewardWin = 42,
				tcSupplyRewardWin = 18,
			};

			return response;
		}

		private static string CreateOfflineMissionReward(bool win)
		{
			var activeMissionId = Env.play.rules.gameState.ActiveMissionID;
			var activeMission = Env.play.reference.Get<MissionRef>(activeMissionId);
			return win ? activeMission.reward_id_win : activeMission.reward_id_lose;
		}
		
		
		private static void SimulateDelay(float delay, System.Action onDelayExpired)
		{
			new ActionSequence(
				new ActionDelayRealtimeSec(delay),
				new ActionCall(onDelayExpired))
				.Start();
		}
		#endregion
	}
}
