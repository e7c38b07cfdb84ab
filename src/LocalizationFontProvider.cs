/*
 * Resolves a font for a locale id in order: a shared font for locales listed in a reference
 * variable, then the serialized per-id map, then fallBackFont. Both the comma-separated locale
 * list and the shared font's asset path come from CommonRef variables in Env.play.reference. The
 * shared font is cached in a static field once a load succeeds. Fonts are loaded only when asset
 * bundles are enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationFontProvider : FontProvider
{
	private const string LOCALES_VAR_NAME = "locales_to_use_droid_sans";
	private const string PATH_TO_FONT_VAR_NAME = "path_to_droid_sans";
	private const char LOCALES_VAR_SEPARATOR = ',';

    [System.Serializable]
    public class IDtoFont
    {
        public string id;
        public string fontPath;

        public IDtoFont(string id, string fontPath)
        {
            this.id = id;
            this.fontPath = fontPath;
        }
    }

    public List<IDtoFont> localizationFontMap;
    public Font fallBackFont;

	/// <summary>
	/// Shared by every instance; while the path variable is missing or the load fails it stays null
	/// and loading is retried on each call.
	/// </summary>
	private static Font DroidSans = null;

    public override Font GetFont(string id)
    {
		Font font = null;
		
		// special handling of specific locales
		if (Env.play != null)
		{
			// Example: with the locale list "ja,ko" and id "ko", the shared font is returned and
			// the map is never consulted.
			font = GetFontForLocale(id, Env.play.reference);
			if (font != null)
			{
				return font;
			}
		}
		
        if (localizationFontMap != null)
        {
            // Find returns the first entry whose id matches, so later duplicates are ignored.
            var mapEntry = localizationFontMap.Find(item => (item.id == id));

            if (mapEntry != null)
            {
				font = LoadAsset(mapEntry.fontPath) as Font;
            }
        }

        if (font == null)
        {
            font = fallBackFont;
        }

        return font;
    }
	
	public override Font GetFont()
	{
		return GetFont(Zenmetor.Localization.Strings.Locale);
	}

	private static Font GetFontForLocale(string locale, Zenmetor.ContractKiller3.Model.IReference reference)
	{
		Font font = null;
		
		if (NeedToUseDroidSans(locale, reference))
		{
			if (DroidSans == null)
			{
				DroidSans = LoadDroidSans(reference);
			}
			font = DroidSans;
		}
		
		return font;
	}
	
	private static Font LoadDroidSans(Zenmetor.ContractKiller3.Model.IReference reference)
	{
		Font font = null;
		
		string pathToFont = GetCommonRefVariable(reference, PATH_TO_FONT_VAR_NAME);
		if (pathToFont != null)
		{
			font = LoadAsset(pathToFont) as Font;
		}
		
		return font;
	}
	
	private static Object LoadAsset(string assetPath)
	{
		Object asset = null;
		
        // When bundles are off this returns null, so map entries fall through to fallBackFont and
        // the shared font is never found.
        if (Env.props.UseAssetBundles)
        {
			asset = Zenmetor.AssetBundles.AssetBundles.Load(assetPath);
        }
        
        return asset;
	}
	
	private static bool NeedToUseDroidSans(string locale, Zenmetor.ContractKiller3.Model.IReference reference)
	{
		// The variable is re-read and the list rebuilt on every call. Matching is exact, so spaces
		// after commas stay part of the locale names.
		return GetLocalesToUseDroidSans(reference).Contains(locale);
	}
	
	private static List<string> GetLocalesToUseDroidSans(Zenmetor.ContractKiller3.Model.IReference reference)
	{
		var localesToUseDroidSans = new List<string>();
		
		string locales = GetCommonRefVariable(reference, LOCALES_VAR_NAME);
		if (locales != null)
		{
			LangUtils.AddArray(localesToUseDroidSans, locales.Split(LOCALES_VAR_SEPARATOR));
		}
		
		return localesToUseDroidSans;
	}
	
	private static string GetCommonRefVariable(Zenmetor.ContractKiller3.Model.IReference reference, string variableName)
	{
		string variableValue = null;
		
		// Yields null when there is no reference or no CommonRef with this name.
		if (reference != null)
		{
			Zenmetor.ContractKiller3.Model.CommonRef commonRef = reference.Find<Zenmetor.ContractKiller3.Model.CommonRef>(variableName);
			if (commonRef != null)
			{
				// Reads the variable's "value" field through GetOverrideOrDefault, with
				// commonRef.value as the default.
				variableValue = reference.GetOverrideOrDefault<string>(variableName, "value", commonRef.value);
			}
		}
		
		return variableValue;
	}
}
