using System;
using System.Collections.Generic;
using System.Globalization;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Reads typed values out of a clan's or a player's attributes by name. A value comes as the
	/// object that was set (offline) or as its text (from the server): numbers and enums are
	/// converted, other types are read from their JSON text.
	/// </summary>
	public class AttributesParser
	{
		private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public AttributesParser(IEnumerable<GroupAttribute> attributes)
		{
			foreach (var attribute in attributes)
			{
				_values[attribute.name] = attribute.value;
			}
		}

		public AttributesParser(IEnumerable<PlayerAttribute> attributes)
		{
			foreach (var attribute in attributes)
			{
				_values[attribute.name] = attribute.value;
			}
		}

		/// <summary>
		/// An attribute that is absent or null gives defaultValue. jsonArray says that the value is
		/// the text of a JSON array, as the slot lists are written; an empty text is an empty list.
		/// </summary>
		public T GetAttribute<T>(string name, T defaultValue, bool jsonArray = false)
		{
			object value;
			if (!_values.TryGetValue(name, out value) || value == null)
			{
				return defaultValue;
			}
			if (value is T)
			{
				return (T)value;
			}

			Type type = typeof(T);
			if (type.IsEnum)
			{
				var text = value as string;
				return (T)(text != null ? Enum.Parse(type, text) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture)));
			}
			if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
			{
				return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}

			var json = value as string ?? JSON.JSONCodec.Encode(value);
			if (jsonArray && json.Length == 0)
			{
				json = "[]";
			}
			return JSON.JSONCodec.Decode<T>(json);
		}

		/// <summary>
		/// A date comes as a DateTime, as its round-trip text or as milliseconds since the Unix
		/// epoch; utc gives it back in universal time.
		/// </summary>
		public DateTime GetDateTimeAttribute(string name, DateTime defaultValue, bool utc)
		{
			object value;
			if (!_values.TryGetValue(name, out value) || value == null)
			{
				return defaultValue;
			}

			DateTime result;
			if (value is DateTime)
			{
				result = (DateTime)value;
			}
			else if (value is string)
			{
				result = DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			}
			else
			{
				result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(Convert.ToDouble(value, CultureInfo.InvariantCulture));
			}
			return utc ? result.ToUniversalTime() : result;
		}
	}
}
