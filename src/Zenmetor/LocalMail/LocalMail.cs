/*
 * An in-memory mailbox keyed by generated id, persisted in PlayerPrefs under the given key as a
 * JSON array of objects with id, subject and body. The constructor loads stored messages. Changes
 * set a dirty flag, and only Save writes them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

using Debug = System.Diagnostics.Debug;

namespace Zenmetor.LocalMail
{
    public class LocalMail
    {
        #region Logger

        public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.LocalMail");
			}
		}

		#endregion

        private readonly string _prefsKey;
        private readonly Dictionary<string, Message> _msgs = new Dictionary<string, Message>();
        /// <summary>
        /// Any change sets this flag, and Save writes only while it is true.
        /// </summary>
        private bool _dirty = false;

        public LocalMail(string preferenceKey)
        {
            _prefsKey = preferenceKey;
            Load();
        }

        public void Add(string subject, string body)
        {
            // Each message gets a new GUID string, so adding the same subject twice keeps both
            // messages.
            var msg = new Message(Guid.NewGuid().ToString(), subject, body);
            _msgs.Add(msg.id, msg);
            _dirty = true;
        }

        public Message[] GetMsgs()
        {
            return _msgs.Select(item => item.Value).ToArray();
        }

        public void Remove(Message msg)
        {
            Remove(msg.id);
        }

        public void Remove(String id)
        {
            // Unknown ids are ignored and leave the dirty flag unchanged.
            if (_msgs.ContainsKey(id))
            {
                _msgs.Remove(id);
                _dirty = true;
            }
        }


        public void RemoveAll()
        {
            _msgs.Clear();
            _dirty = true;
        }

        public void Save()
        {
            if (!_dirty) return;

            var json = MsgsToJson();
            PlayerPrefs.SetString(_prefsKey, json);
            _dirty = false;
        }

        private void Load()
        {
            // Any parse failure, such as a missing field or a duplicate id, stops loading and
            // keeps the messages read before it.
            try
            {
                var json = PlayerPrefs.GetString(_prefsKey);
                // A missing or empty stored value leaves the mailbox empty.
                if (string.IsNullOrEmpty(json)) return;

                JsonData data = JsonMapper.ToObject(json);

                // Stored JSON that is not an array is ignored.
                if (!data.IsArray) return;

                foreach (JsonData jsonMsg in data)
                {
                    var msg = new Message(jsonMsg["id"].ToString(), jsonMsg["subject"].ToString(), jsonMsg["body"].ToString());
                    _msgs.Add(msg.id, msg);
                }
            }
            catch (Exception)
            {
            }
        }

        private string MsgsToJson()
        {
            var json = new JsonWriter();

            json.WriteArrayStart(); // [
            foreach (var msgItem in _msgs)
            {
                json.WriteObjectStart();
                var msg = msgItem.Value;
            
                json.WritePropertyName("id"); json.Write(msg.id);
                json.WritePropertyName("subject"); json.Write(msg.subject);
                json.WritePropertyName("body"); json.Write(msg.body);

                json.WriteObjectEnd();
            }
            json.WriteArrayEnd(); //]
            return json.ToString();
        }
    }
}
