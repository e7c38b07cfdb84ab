/*
 * Asset grouping per-build settings into nested serializable sections: asset bundle pack lists,
 * config export, locale conversions, runtime values and startup URLs. The enums choose between
 * variants used by the runtime section.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class SKUSettings : ScriptableObject
	{
		/// <summary>
		/// Serializable lets Unity store each section inline in the asset and edit it as a nested
		/// object.
		/// </summary>
		[Serializable]
		public class ConfigExportSettings
		{
			public TextAsset ConfigSourcesFile;
			public string OutputFolder;
			public bool AutoFillEnabled;
		}
		[Serializable]
		public class RuntimeSettings
		{
			public string ResourcePrefix;
			public bool SkipTutorial;
			public string Intro_SceneName;
			public string MENU_SceneName;
			public string HUD_SceneName;
			public string LOADER_SceneName;
			public string GameStateVersion;
			public string SyncPvpVersion;
			/// <summary>
			/// The four screen prefabs are stored as path strings, not object references.
			/// </summary>
			public SKUSettings.LoadingScreenPaths LoadingScreens;
			public SKUSettings.NanigansInitType NanigansInitializationType;
			public SKUSettings.NanigansProductTrackingType NanigansProductTrackingType;
			public SKUSettings.UISpecialLocalizationMode UISpecialLocalizationMode;
		}
		[Serializable]
		public class LoadingScreenPaths
		{
			public string BootScreenPrefabPath;
			public string DefaultScreenPrefabPath;
			public string TutorialScreenPrefabPath;
			public string GameplayScreenPrefabPath;
		}
		[Serializable]
		public class BuildtimeSettings
		{
			[Serializable]
			public class IconsSettings
			{
				public Texture2D Icon57;
				public Texture2D Icon72;
				public Texture2D Icon76;
				public Texture2D Icon114;
				public Texture2D Icon120;
				public Texture2D Icon144;
				public Texture2D Icon152;
				public Texture2D Icon180;
				/// <summary>
				/// Icons are marked prerendered unless an instance clears this flag.
				/// </summary>
				public bool Prerendered = true;
			}
			public string[] ScenesList;
			public string PlayerSettings_BundleIdentifier;
			public string PlayerSettings_BundleVersion;
			public string PlayerSettings_ProductName;
			public string LocalizationPlist;
			public string FacebookConfPlist;
			public string FacebookAppId;
			public SKUSettings.BuildtimeSettings.IconsSettings Icons;
			public UnityEngine.Object[] HACK_ObjectsToDelete;
		}
		[Serializable]
		public class AssetBundlesSettings
		{
			public List<string> PacksInsideBuild;
			public List<string> PacksOutsideBuild;
			public List<string> PacksOfWeaponsCategory;
			public List<string> PacksOfBodySkinsCategory;
			public List<string> PacksOfLocalizationCategory;
			public List<string> PacksOfClanItemsCategory;
		}
		[Serializable]
		public class LocaleConversionRecord
		{
			public string From;
			public string To;
		}
		[Serializable]
		public class LocaleConversionSettings
		{
			public List<SKUSettings.LocaleConversionRecord> Records;
		}
		[Serializable]
		public class URLSettings
		{
			public string SubmissionStartupBaseUrl;
			public string SubmissionGoogleStartupBaseUrl;
			public string SubmissionAmazonStartupBaseUrl;
			public string DevClientStartupBaseUrl;
			/// <summary>
			/// A list of startup URLs, one entry for each environment.
			/// </summary>
			public List<string> EditorStartupUrlsPerEnv;
		}
		[Serializable]
		public class WeaponExportSettings
		{
			public string ConfigName;
			public string OutputPath;
			public string StoreIconsPath;
			public string PrefabTemplatesPath;
			public string StoreIconRenderingScenePath;
			public Cubemap defaultInGameCubemap;
			public Cubemap defaultStoreCubemap;
		}
		/// <summary>
		/// Referenced from RuntimeSettings; an unset field there holds the first member, since
		/// enums default to zero.
		/// </summary>
		public enum NanigansInitType
		{
			WITH_IDFA,
			WITH_TELBETO_PLAYER_ID
		}
		public enum NanigansProductTrackingType
		{
			FULL_PRODUCT_ID,
			PRODUCT_ID_WITHOUT_IAP_BUNDLE_SECTION
		}
		public enum UISpecialLocalizationMode
		{
			NONE,
			CHINA
		}
		public string Name;
		/// <summary>
		/// Only these five sections and Name are fields of the asset itself; the other nested
		/// classes are types declared here.
		/// </summary>
		public SKUSettings.AssetBundlesSettings Bundles;
		public SKUSettings.ConfigExportSettings ConfigExport;
		public SKUSettings.LocaleConversionSettings LocaleConversions;
		public SKUSettings.RuntimeSettings Runtime;
		public SKUSettings.URLSettings URLs;
	}
}
