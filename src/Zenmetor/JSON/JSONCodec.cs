using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Zenmetor.JSON
{
    /// <summary>
    /// Encodes objects to JSON text and decodes them back, handing the work on to Json.NET. As the
    /// engine serializes them, an object's public fields and properties and its private fields marked
    /// [SerializeField] are written, under the name a [JsonProperty] gives. An object whose class is
    /// not the one its field or list declares is written with its class, so that it is read back as
    /// that class. The namespace prefix that the callers pass names where the decoded types live;
    /// the types are written in full here, so it is not read.
    /// </summary>
    public static class JSONCodec
    {
        private class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = base.GetSerializableMembers(objectType);
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(UnityEngine.SerializeField), true) && !members.Contains(field))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var name = member.GetCustomAttribute<JsonPropertyAttribute>();
                if (name != null)
                {
                    property.PropertyName = name.PropertyName;
                }
                if (member is FieldInfo)
                {
                    property.Readable = property.Writable = true;
                }
                return property;
            }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.Auto,
        };

        public static string Encode(object data, bool useBest = false)
        {
            return JsonConvert.SerializeObject(data, Settings);
        }

        public static T Decode<T>(string json, string namespacePrefix = null)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch (Exception e)
            {
                throw new JSONException("Cannot decode " + typeof(T).Name, e);
            }
        }

        public static object Decode(string json, string namespacePrefix = null)
        {
            try
            {
                return JToken.Parse(json);
            }
            catch (Exception e)
            {
                throw new JSONException("Cannot decode JSON", e);
            }
        }

        public static T DecodeTokenList<T>(List<string> tokens, string namespacePrefix = null)
        {
            return Decode<T>(string.Concat(tokens), namespacePrefix);
        }

        /// <summary>
        /// Appends the tokens of a JSON text to the list: each string literal, number or word as
        /// one token, and each of { } [ ] : , as one; white space between them is dropped.
        /// </summary>
        public static void SplitForTokens(string json, List<string> tokens)
        {
            int i = 0;
            while (i < json.Length)
            {
                char c = json[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if ("{}[]:,".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if (c == '"')
                {
                    int start = i++;
                    while (i < json.Length && json[i] != '"')
                    {
                        i += json[i] == '\\' ? 2 : 1;
                    }
                    i = Math.Min(i + 1, json.Length);
                    tokens.Add(json.Substring(start, i - start));
                }
                else
                {
                    int start = i;
                    while (i < json.Length && !char.IsWhiteSpace(json[i]) && "{}[]:,\"".IndexOf(json[i]) < 0)
                    {
                        i++;
                    }
                    tokens.Add(json.Substring(start, i - start));
                }
            }
        }
    }
}
