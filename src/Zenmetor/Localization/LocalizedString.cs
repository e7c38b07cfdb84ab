using System;

namespace Zenmetor.Localization;

/// <summary>
/// A text kept by its id, so it reads in the locale current when it is shown.
/// </summary>
[Serializable]
public class LocalizedString
{
	public string id;

	public LocalizedString(string id)
	{
		this.id = id;
	}

	public static implicit operator string(LocalizedString localizedString)
	{
		return localizedString == null ? null : Strings.GetString(localizedString.id);
	}

	public override string ToString()
	{
		return Strings.GetString(id);
	}
}
