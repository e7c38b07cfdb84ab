/*
 * Remembers which chat messages were received by keeping their hash codes in PlayerPrefs as one
 * comma-joined string, cut back to the newest hundred.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public static class ChatMessagesPrefs
    {
        private const string PREFS_KEY = "ReceivedChatSystemMessages";

        private const string SEPARATOR = ",";

        private const int MAX_HASHES_COUNT = 100;

        public static bool MessageWasAlreadyReceived(ChatMessage message)
        {
            return ChatMessagesPrefs.GetHashes().Contains(ChatMessagesPrefs.GetHash(message));
        }

        public static void MarkMessageAsReceived(ChatMessage message)
        {
            List<string> hashes = ChatMessagesPrefs.GetHashes();
            hashes.Add(ChatMessagesPrefs.GetHash(message));
            // One entry is dropped per call, the oldest at index 0: 100 stored plus 1 new makes
            // 101, so the first is removed, back to 100.
            if (hashes.Count > ChatMessagesPrefs.MAX_HASHES_COUNT)
            {
                hashes.RemoveAt(0);
            }
            ChatMessagesPrefs.SetHashes(hashes);
        }

        private static string GetHash(ChatMessage message)
        {
            return message.GetHashCode().ToString();
        }

        private static List<string> GetHashes()
        {
            // With nothing stored, splitting the empty default gives a list holding one empty
            // string, which counts toward the limit.
            return new List<string>(PlayerPrefs.GetString(ChatMessagesPrefs.PREFS_KEY, string.Empty).Split(ChatMessagesPrefs.SEPARATOR.ToCharArray()));
        }

        private static void SetHashes(List<string> hashes)
        {
            PlayerPrefs.SetString(ChatMessagesPrefs.PREFS_KEY, string.Join(ChatMessagesPrefs.SEPARATOR, hashes.ToArray()));
            PlayerPrefs.Save();
        }
    }
}
