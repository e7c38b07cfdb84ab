// Stands in for the maker's native plugin wrapper AMiscUtils (its JSON reader AJson): see README.md. Parses for real by handing on to LitJson.
using LitJson;

namespace Zenmetor.Plugins.AMiscUtils.Json
{
    public static class AJson
    {
        public static JsonResult ParseString(string json)
        {
            return new JsonResult(JsonMapper.ToObject(json));
        }
    }

    /// <summary>One value of a parsed document: an object, an array or a scalar.</summary>
    public class JsonResult
    {
        private readonly JsonData _data;

        internal JsonResult(JsonData data)
        {
            _data = data;
        }

        public JsonResult this[string key]
        {
            get { return new JsonResult(_data[key]); }
        }

        public JsonResult this[int index]
        {
            get { return new JsonResult(_data[index]); }
        }

        public string AsString()
        {
            return _data.IsString ? (string)_data : _data.ToJson();
        }
    }
}
