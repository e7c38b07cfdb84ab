/*
 * Decides whether a client and a server game state match by normalizing both, encoding each as
 * indented JSON text and comparing the strings. Normalizing changes the passed-in objects, and it
 * has to run before encoding. On a mismatch, both texts are written to the temporary cache folder.
 */
using System.IO;
using Zenmetor.JSON;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public static class StateComparator
	{
		private const string CLIENT_STATE_FILENAME = "unsynced_CLIENT_State.txt";
		private const string SERVER_STATE_FILENAME = "unsynced_SERVER_State.txt";

		public static bool CompareStates(GameState clientState, GameState serverState)
		{
			PrepareStateS(clientState,  serverState);
			string clientStateStringed = JSONCodec.Encode(clientState, true);
			string serverStateStringed = JSONCodec.Encode(serverState, true);

			bool areStatesEqual = (clientStateStringed == serverStateStringed);
			if(!areStatesEqual)
			{
				SaveStates(clientStateStringed, serverStateStringed);
			}
			return areStatesEqual;
		}

		private static void PrepareStateS(GameState clientState, GameState serverState)
		{
			PrepareState(clientState);
			PrepareState(serverState);
			// Server values overwrite the client's here, so these three fields can never cause a
			// mismatch.
			clientState.PlayerData.LastLeaderboardSync = serverState.PlayerData.LastLeaderboardSync;
			clientState.LastPlayedMissionID = serverState.LastPlayedMissionID;
			clientState.ActiveMissionID = serverState.ActiveMissionID;
		}

		private static void PrepareState(GameState state)
		{
			// Sorting keeps a different item order from making otherwise equal inventories encode
			// differently.
			state.Inventory.SortById();
		}

		private static void SaveStates(string clientStateStringed, string serverStateStringed)
		{
			// CreateText overwrites any earlier file, so only the most recent mismatch is kept.
			using(StreamWriter writer = File.CreateText(Application.temporaryCachePath + "/" + CLIENT_STATE_FILENAME))
			{
				writer.WriteLine(clientStateStringed);
			}

			using(StreamWriter writer = File.CreateText(Application.temporaryCachePath + "/" + SERVER_STATE_FILENAME))
			{
				writer.WriteLine(serverStateStringed);
			}
		}
	}
}
