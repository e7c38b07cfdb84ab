/*
 * A ScriptableObject asset, loaded from Resources by Load, that holds build and environment
 * settings. GetStartupUrl chooses the startup config address from the environment selection mode
 * and the SKU URL settings. In the submission mode it first checks for a redirect file on external
 * storage. The TextAsset properties locate the offline reference config: the editor loads it from
 * the export folder, while a player returns the serialized fields. GetConvertedLocale maps a
 * locale through the SKU conversion table.
 */
using Zenmetor.StringInterning;
using System.IO;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class GameProperties : ScriptableObject
    {
        /// <summary>
        /// Path under a Resources folder, without an extension, as Resources.Load expects.
        /// </summary>
        private const string ASSET_PATH = "Config/GameProperties";

        public SKUSettings SKU;
        public bool Online;

        public EnvironmentSelectionMode EnvironmentSelection;
        /// <summary>
        /// Read only by the editor mode; an out-of-range value is reset to 0 when the URL is built.
        /// </summary>
        public int ManuallySelectedEnvIndex = 0;

        public bool SauronsEye              = false;
        public bool AvoidMaintenance        = false;

        public bool UseAssetBundles         = true;

        /// <summary>
        /// When offline, returns the literal "undefined"; an EnvironmentSelection value with no
        /// matching case leaves the result null.
        /// </summary>
        public string GetStartupUrl()
        {
            if (!Online)
            {
                return "undefined";
            }

            string startupUrl = null;

            string version = Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString;
            switch(EnvironmentSelection)
            {
            case EnvironmentSelectionMode.FOR_SUBMISSION:
                version = Zenmetor.UnityBuildSystem.BuildInfo.bundleShortVersionString;
                // Non-empty redirect file content takes precedence over the SKU submission
                // address.
                if (!string.IsNullOrEmpty(SwitchToOverrideUrl))
                {
                    Debug.Log("DDD: not null");
                    startupUrl = SwitchToOverrideUrl;
                }
                else
                {
                    // Overwrites SubmissionStartupBaseUrl on the SKU settings object in memory
                    // with a built address, then returns that value.
                    SKU.URLs.SubmissionStartupBaseUrl = "http://configs.example/contractkiller3-live/contractkiller3/" + AJavaTools.Properties.GetBuildType() + "/6.1.0";

                    startupUrl = SKU.URLs.SubmissionStartupBaseUrl;
                }
                break;
            case EnvironmentSelectionMode.FOR_SUBMISSION_GOOGLE:
                // Path.Combine joins with the platform directory separator and adds the version as
                // the last segment.
                startupUrl = Path.Combine(SKU.URLs.SubmissionGoogleStartupBaseUrl, version); // BuildInfo.bundleShortVersionString
                break;
            case EnvironmentSelectionMode.FOR_SUBMISSION_AMAZON:
                startupUrl = Path.Combine(SKU.URLs.SubmissionAmazonStartupBaseUrl, version);
                break;
            case EnvironmentSelectionMode.FOR_DEV_CLIENT:
                startupUrl = "http://configs.example/contractkiller3-stage/contractkiller3/google/environments/test3";
                break;
            case EnvironmentSelectionMode.FOR_EDITOR:
                // Picks an editor URL by index. For example, with three URLs and an index of 5,
                // the index is reset to 0 and the first URL is used. With no URLs, the result is
                // "undefined".
                if (SKU.URLs.EditorStartupUrlsPerEnv.Count > 0)
                {
                    if (ManuallySelectedEnvIndex < 0 || ManuallySelectedEnvIndex >= SKU.URLs.EditorStartupUrlsPerEnv.Count)
                    {
                        ManuallySelectedEnvIndex = 0;
                    }
                    startupUrl = SKU.URLs.EditorStartupUrlsPerEnv[ManuallySelectedEnvIndex];
                }
                else
                {
                    startupUrl = "undefined";
                }
                break;
            }

           return startupUrl;
        }
        /// <summary>
        /// Builds the file path from the external files path with one fixed segment removed, plus
        /// the property value. Returns null if the property is empty or no file exists there;
        /// otherwise it returns the file's whole text, untrimmed.
        /// </summary>
        private static string SwitchToOverrideUrl
        {
            get
            {
                var path = AJavaTools.Properties.GetProperty("TEST_REDIRECT_FILE", null);
                if (string.IsNullOrEmpty(path))
                {
                    Debug.Log("DDD: null 1");
                    return null;
                }

                var safePath = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + path;
                if (string.IsNullOrEmpty(safePath) || !File.Exists(safePath))
                {
                    Debug.Log("DDD: null 2");
                    return null;
                }

                var link = File.ReadAllText(safePath);
                Debug.Log("DDD: null 3" + link);
                return link;
            }
        }

        /// <summary>
        /// True when a file or directory with the marker name exists at the same storage root; logs
        /// the result on each read.
        /// </summary>
        private static bool SwitchToTest
        {
            get
            {
                var path = AJavaTools.GameInfo.GetExternalFilesPath().Replace("Android/data/com.zenmetor.contractkiller3/files", string.Empty) + ".TEST";
                var hasSwitchFlag = File.Exists(path) || Directory.Exists(path);
                ADebug.Log("DDD: switchFlag to DEV = " + hasSwitchFlag);
                return hasSwitchFlag;
            }
        }

        public string UDID                  = null;
        public string Overrided_CGS_ID      = null;

        /// <summary>
        /// Base path without an extension; callers append ".xml" or ".bin".
        /// </summary>
        public string DefaultOfflineConfigPath
        {
            get { return System.IO.Path.Combine(SKU.ConfigExport.OutputFolder, "reference"); }
        }

        public bool UseOfflineConfigsOnClient;

        public float ServerTimeHourOffset;

        [SerializeField]
        private TextAsset _defaultOfflineConfig;
        /// <summary>
        /// In the editor, ignores the serialized field and loads the XML from the export folder on
        /// each access. The setter only writes the field, so an assignment in the editor does not
        /// change what the getter returns.
        /// </summary>
        public TextAsset DefaultOfflineConfig
        {
            get 
            { 
                if (UnityEngine.Application.isEditor)
                {
                    string path = DefaultOfflineConfigPath + ".xml";
                    return UnityEngine.Resources.LoadAssetAtPath<TextAsset>(path);
                }
                else
                    return _defaultOfflineConfig; 
            }
            set { _defaultOfflineConfig = value; }
        }

        [SerializeField]
        private TextAsset _defaultOfflineOverride;

        /// <summary>
        /// Same editor/player split as DefaultOfflineConfig, using a fixed override file name in
        /// the export folder.
        /// </summary>
        public TextAsset DefaultOfflineOverride
        {
            get
            {
                if (UnityEngine.Application.isEditor)
                {
                    string path = System.IO.Path.Combine(SKU.ConfigExport.OutputFolder, "reference_override.xml");
                    return UnityEngine.Resources.LoadAssetAtPath<TextAsset>(path);
                }
                else
                    return _defaultOfflineOverride;
            }
            set { _defaultOfflineOverride = value; }
        }

        /// <summary>
        /// Returns the input unchanged when no record's From equals it exactly; otherwise the first
        /// matching record's To is returned.
        /// </summary>
        public string GetConvertedLocale(string locale)
        {
            string result = locale;

            var record = SKU.LocaleConversions.Records.Find(r => r.From == locale);
            if (record != null)
                result = record.To;

            return result;
        }

        /// <summary>
        /// Returns null if no asset is found at the path or the asset is not a GameProperties.
        /// </summary>
        public static GameProperties Load()
        {
            return Resources.Load(ASSET_PATH) as GameProperties;
        }

    }
}
