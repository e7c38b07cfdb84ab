/*
 * Holds one chat message as Unity-serializable fields, built by the static Create overloads or
 * decoded from JSON, and read back through getters. Text is stored with double quotes
 * backslash-escaped, and GetText unescapes it. The timestamp is stored as ticks and rebuilt on
 * read. The hash code over text and ticks is what ChatMessagesPrefs uses to tell received messages
 * apart.
 */
using Zenmetor.Crittercism;
using Zenmetor.JSON;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [Serializable]
    public class ChatMessage : IChatMessage, IChatMessageInput
    {
        [SerializeField]
        private long _ticks;

        [SerializeField]
        private string _room;

        [SerializeField]
        private string _nickname;

        [SerializeField]
        private string _text;

        [SerializeField]
        private int _level;

        [SerializeField]
        private string _clanName;

        [SerializeField]
        private string _playerId;

        [SerializeField]
        private string _msgType;

        public ChatMessage()
        {
        }

        public string GetMessageType()
        {
            return this._msgType;
        }

        public string GetNickname()
        {
            return this._nickname;
        }

        public string GetPlayerId()
        {
            return this._playerId;
        }

        /// <summary>
        /// A counter carried with the message, which this class never sets or reads.
        /// </summary>
        public int TriesToSendCount
        {
            get;
            set;
        }

        public string Room
        {
            get
            {
                return this._room;
            }
        }

        public int GetLevel()
        {
            return this._level;
        }

        public string GetClanName()
        {
            return this._clanName;
        }

        public DateTime GetTimeStamp()
        {
            return new DateTime(this._ticks);
        }

        public string GetText()
        {
            return ChatMessage.Unescape(this._text);
        }

        public string Serialize()
        {
            return JSONCodec.Encode(this, false);
        }

        /// <summary>
        /// Room and level stay at their defaults, so messages made here have a null room and level
        /// 0.
        /// </summary>
        public static ChatMessage Create(string text, string clanName, DateTime timestamp, string nickName, string playerId, string msgType = null)
        {
            ChatMessage chatMessage = new ChatMessage();
            chatMessage._text = ChatMessage.Escape(text);
            chatMessage._clanName = clanName;
            chatMessage._ticks = timestamp.Ticks;
            chatMessage._nickname = nickName;
            chatMessage._playerId = playerId;
            chatMessage._msgType = msgType;
            return chatMessage;
        }

        /// <summary>
        /// Only the text is set; every other field keeps its default, so the timestamp is tick 0.
        /// </summary>
        public static ChatMessage CreateMessageOfTheDay(string text)
        {
            return new ChatMessage
            {
                _text = ChatMessage.Escape(text)
            };
        }

        public static ChatMessage Create(string room, string nickname, DateTime timestamp, string text, int level, string clanName, string playerId, string msgType = null)
        {
            ChatMessage chatMessage = new ChatMessage();
            chatMessage._room = room;
            chatMessage._nickname = nickname;
            chatMessage._ticks = timestamp.Ticks;
            chatMessage._text = ChatMessage.Escape(text);
            chatMessage._level = level;
            chatMessage._clanName = clanName;
            chatMessage._playerId = playerId;
            chatMessage._msgType = msgType;
            return chatMessage;
        }

        public static ChatMessage Deserialize(string serializedMessage)
        {
            ChatMessage result = null;
            try
            {
                // Decodes with a type-name prefix passed to JSONCodec. On a JSONException the
                // error is logged and null is returned, so callers must check for null.
                result = JSONCodec.Decode<ChatMessage>(serializedMessage, "Zenmetor.ContractKiller3.Game.Server.");
            }
            catch (JSONException ex)
            {
                Crittercism.Crittercism.LogHandledException(ex);
            }
            return result;
        }

        private static string Escape(string str)
        {
            // Example: the text say "hi" is stored as say \"hi\", and Unescape turns it back.
            str = str.Replace("\"", "\\\"");
            return str;
        }

        private static string Unescape(string str)
        {
            str = str.Replace("\\\"", "\"");
            return str;
        }

        public override string ToString()
        {
            // Prints the stored, escaped text rather than going through GetText.
            return string.Format("{0} [{1}] [{2}] ({3}) (Level {4} from {5}): {6}", new object[]
            {
                new DateTime(this._ticks).ToString("HH:mm:ss"),
                this._room,
                this._nickname,
                this._playerId,
                this._level,
                this._clanName,
                this._text
            });
        }

        public override int GetHashCode()
        {
            // Two messages with equal text and ticks get the same hash, whatever their sender or
            // room.
            return (this._text + this._ticks.ToString()).GetHashCode();
        }
    }
}
