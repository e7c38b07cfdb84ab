using System;
using System.Collections.Generic;
using LitJson;

namespace Zenmetor.JSON
{
    /// <summary>
    /// Encodes objects to JSON text and decodes them back, handing the work on to LitJson.
    /// The namespace prefix that the callers pass names where the decoded types live; the types
    /// are given by T here, so it is not read.
    /// </summary>
    public static class JSONCodec
    {
        public static string Encode(object data, bool useBest = false)
        {
            return JsonMapper.ToJson(data);
        }

        public static T Decode<T>(string json, string namespacePrefix = null)
        {
            try
            {
                return JsonMapper.ToObject<T>(json);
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
                return JsonMapper.ToObject(json);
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
