using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Zenmetor.Localization;

/// <summary>
/// The game's texts by id, read in gettext's catalogue form (msgctxt, msgid, msgstr) from the
/// text asset Localization/&lt;locale&gt; in Resources. An id with no text is shown as it is.
/// </summary>
public static class Strings
{
	private const string RESOURCES_FOLDER = "Localization/";
	private const string DEFAULT_LOCALE = "en";
	private const char CONTEXT_SEPARATOR = '\u0004';

	private static string _locale;
	private static Dictionary<string, string> _texts;

	public static string Locale
	{
		get
		{
			if (_locale == null)
			{
				_locale = DEFAULT_LOCALE;
			}
			return _locale;
		}
	}

	public static string GetString(string id)
	{
		return Find(id);
	}

	public static string GetStringFormat(string id, params object[] args)
	{
		return string.Format(GetString(id), args);
	}

	/// <summary>
	/// The text of an id in one context; the context tells the translator where the text shows.
	/// </summary>
	public static string GetParticularString(string context, string id)
	{
		string text;
		if (Texts.TryGetValue(context + CONTEXT_SEPARATOR + id, out text))
		{
			return text;
		}
		return Find(id);
	}

	public static string GetParticularStringFormat(string context, string id, params object[] args)
	{
		return string.Format(GetParticularString(context, id), args);
	}

	private static string Find(string id)
	{
		string text;
		if (id != null && Texts.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	private static Dictionary<string, string> Texts
	{
		get
		{
			if (_texts == null)
			{
				_texts = new Dictionary<string, string>();
				var asset = Resources.Load(RESOURCES_FOLDER + Locale) as TextAsset;
				if (asset != null)
				{
					Read(asset.text, _texts);
				}
			}
			return _texts;
		}
	}

	/// <summary>
	/// Entries with an empty msgstr stay out, so their ids show as they are.
	/// </summary>
	private static void Read(string catalogue, Dictionary<string, string> texts)
	{
		string context = null;
		string id = null;
		string text = null;
		string field = null;
		using (var reader = new StringReader(catalogue))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				if (line[0] == '"')
				{
					string part = Unquote(line);
					if (field == "msgctxt") context += part;
					else if (field == "msgid") id += part;
					else if (field == "msgstr") text += part;
					continue;
				}
				int space = line.IndexOf(' ');
				if (space < 0)
				{
					continue;
				}
				field = line.Substring(0, space);
				string value = Unquote(line.Substring(space + 1));
				if (field == "msgctxt" || (field == "msgid" && id != null && text != null))
				{
					Add(texts, context, id, text);
					context = null;
					id = null;
					text = null;
				}
				if (field == "msgctxt") context = value;
				else if (field == "msgid") id = value;
				else if (field == "msgstr") text = value;
			}
		}
		Add(texts, context, id, text);
	}

	private static void Add(Dictionary<string, string> texts, string context, string id, string text)
	{
		if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(text))
		{
			return;
		}
		texts[context == null ? id : context + CONTEXT_SEPARATOR + id] = text;
	}

	private static string Unquote(string quoted)
	{
		quoted = quoted.Trim();
		if (quoted.Length >= 2 && quoted[0] == '"' && quoted[quoted.Length - 1] == '"')
		{
			quoted = quoted.Substring(1, quoted.Length - 2);
		}
		return quoted.Replace("\\n", "\n").Replace("\\\"", "\"").Replace("\\\\", "\\");
	}
}
