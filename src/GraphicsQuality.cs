/*
 * Chooses a quality preset for the running device and writes it into engine settings. Awake
 * captures the screen size and the engine's active quality level, builds a device-id table and a
 * model-name table from serialized data, then autodetects a quality and hands it to SetQuality.
 * SetQuality resolves the preset, applies it and keeps it as currentQuality for other code to
 * read. Two IMGUI panels let a tester switch presets or tune shader LOD and LOD bias at runtime.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class GraphicsQuality : MonoBehaviour
{
    private class AndroidVideoInfo
    {
        public enum Vendor
        {
            Unknown,
            Tegra,
            Adreno,
            SGX,
            Mali
        }
        
        public Vendor vendor;
        public int number;
        public int mp;    
    }
    
    public class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("Quality");
        }
    }
    
    /// <summary>
    /// ApplyQualityPreset writes baseUnityGraphicQuality, uiAnimationsLod, shadersLod,
    /// fixedTimeStep, targetFrameRate and screen into the engine; other fields are only carried
    /// here and read through currentQuality, as ResourcesManager does with cleanOnLevelLoad.
    /// </summary>
    [Serializable]
    public class QualityParameters
    {
        // Graphics
        public ScreenQuality screen;
        public bool removeAlphaObjectsFromLevel;
        public bool removeMarkedObjectsFromLevel;
        public bool simplifiedAICollision;
        public bool disableRuntimeAnalytics;
        public bool simplifiedExplosions;
		public bool useLowQualityCutscenes;
		public bool useSimpleCars;
		public bool simplifiedGameplayEnvironment;

		/// <summary>
		/// Exact, case-sensitive model strings that get this preset's quality before any device-id
		/// detection runs; see BuildQualityMap for how duplicates resolve.
		/// </summary>
		public List<string> additionalDeviceModels = new List<string>();
	
		public int AIDifferentAppearances = 5;
		/// <summary>
		/// A name from QualitySettings.names; empty or unmatched makes SetUnityQuality fall back to
		/// the level that was active at Awake.
		/// </summary>
		public string baseUnityGraphicQuality = string.Empty;
        public int shadersLod = 400;
        public int campaignMapLod = 400;
        public ShadowQuality shadowType = ShadowQuality.Size1024;
        public LensFlareQuality lensFlareFX = LensFlareQuality.Simple;
        public PostProcessQuality postFX = PostProcessQuality.Simple;
        public int uiAnimationsLod = 3;
        public bool uiMenuCache = true;
        public bool complexWater = true;
        public bool bloodEffect = true;
        public float envHitEffectPlayProbability = 0.5f;
        public bool enableFog = true; // not implemented
        public int simultaneousExplosionsCount = 3;
        public bool dispatchLowMemoryMessage = true;
        public bool cleanOnLevelLoad = true;
        public bool showRateMe = true;
        /// <summary>
        /// Copied to Time.fixedDeltaTime; 0.02 gives 50 physics steps per second.
        /// </summary>
        public float fixedTimeStep = 0.02f;
        public int targetFrameRate = 30; // anti framespike protection
    }

    [Serializable]
    public class QualityPresets
    {
        /// <summary>
        /// GetPresetByQuality maps each Quality member to the field of the same name; a member
        /// without a case there gets good.
        /// </summary>
        public QualityParameters bad = new QualityParameters();
        public QualityParameters normal = new QualityParameters();
        public QualityParameters goodWideScreen = new QualityParameters();
        public QualityParameters good = new QualityParameters();
        public QualityParameters veryGood = new QualityParameters();
        public QualityParameters veryGoodSlowAlpha = new QualityParameters();
    }

    /// <summary>
    /// Values double as indexes into deviceQualities: entry i becomes the quality of (DeviceId)i,
    /// so Unknown takes entry 0, androidTier1 entry 29 and androidTier6 entry 34. Reordering
    /// members shifts every later mapping, and Invalid can never get an entry.
    /// </summary>
    [Serializable]
    public enum DeviceId
    {
        Invalid = -1,
		Unknown = 0,
		pc,
        iOSUnsupported,
        iPhoneUnknown, 
        iPadUnknown,
        iPodUnknown,
        iPhone4,
        iPhone4S,
        iPhone5,
        iPhone5C,
        iPhone5S,
        iPhone6,
        iPhone6S,
        iPhone6Plus,
        iPhone6SPlus,
        iPhoneSE,
        iPod5,
        iPod6,
        iPad2,
        iPad3,
        iPad4,
        iPadAir,
        iPadAir2,
        iPadPro,
        iPadMini,
        iPadMini2,
        iPadMini3,
        iPadMini4,
        androidUnknown,
        androidTier1,
        androidTier2,
        androidTier3,
        androidTier4,
        androidTier5,
        androidTier6
    }
    
    public bool debugGUI = false;

    public QualityPresets pesets = new QualityPresets();

	[SerializeField]
	public List<Quality> deviceQualities = new List<Quality>();
	
	[NonSerialized]
	public Dictionary<DeviceId, Quality> qualityMap = new Dictionary<DeviceId, Quality>();

	private Quality _selectedQuality = GraphicsQuality.Quality.Normal;

	/// <summary>
	/// Null until the first SetQuality, so currentQuality returns null before Awake has run.
	/// </summary>
	private QualityParameters _selectedQualityParams = null;
	
	private int _screenWidth;
	private int _screenHeight;

	private Dictionary<string, Quality> _additionalModelsQualityMap = new Dictionary<string, Quality>();
	/// <summary>
	/// -1 means not captured yet; Awake stores the engine level only once, so fallbacks return to
	/// the level active before any preset was applied.
	/// </summary>
	private int _defaultQualityIdx = -1;

    public QualityParameters currentQuality { get { return _selectedQualityParams; } }
    public Quality currentQualityLevel { get { return _selectedQuality; } }
    
    public Quality selectedQuality { get { return _selectedQuality; } }

    /// <summary>
    /// Ranks by declaration order, so GoodWideScreen counts below Good and VeryGoodSlowAlpha above
    /// VeryGood.
    /// </summary>
    public bool IsBetterThanCurrent(Quality qual)
    {
        return qual > _selectedQuality;
    }

    /// <summary>
    /// The preset is the same object held in pesets, so the shadersLod override below stays in that
    /// preset for any later switch to this quality.
    /// </summary>
    public void SetQuality(Quality quality)
    {
        _selectedQuality = quality;
        _selectedQualityParams = GetPresetByQuality(_selectedQuality);
		
        // Exact, case-sensitive comparison with one hard-coded model string.
        if(SystemInfo.deviceModel.Equals("samsung GT-I9500"))
		{
           ADebug.Log("KVD: samsung GT-I9500 detected changing shadersLod from " + _selectedQualityParams.shadersLod + " to 100");
		   _selectedQualityParams.shadersLod = 100;
		}
					   
        // Applying comes before logging, so the log shows the values in effect, including the
        // override.
        ApplyQualityPreset(_selectedQualityParams);
		
		ADebug.Log("KVD: GraphicsQuality.SetQuality() _selectedQualityParams");
		ADebug.Log("KVD: - ~.AIDifferentAppearances = "  			 + _selectedQualityParams.AIDifferentAppearances);
		ADebug.Log("KVD: - ~.baseUnityGraphicQuality = " 			 + _selectedQualityParams.baseUnityGraphicQuality);
		ADebug.Log("KVD: - ~.shadersLod = " 		     			 + _selectedQualityParams.shadersLod);
		ADebug.Log("KVD: - ~.campaignMapLod = "  					 + _selectedQualityParams.campaignMapLod);
		ADebug.Log("KVD: - ~.shadowType = " 		 				 + _selectedQualityParams.shadowType);
		ADebug.Log("KVD: - ~.lensFlareFX = " 		 				 + _selectedQualityParams.lensFlareFX);
		ADebug.Log("KVD: - ~.postFX = " 		     				 + _selectedQualityParams.postFX);
		ADebug.Log("KVD: - ~.screen = "  							 + _selectedQualityParams.screen);
		ADebug.Log("KVD: - ~.uiAnimationsLod = " 					 + _selectedQualityParams.uiAnimationsLod);
		ADebug.Log("KVD: - ~.uiMenuCache = " 		 				 + _selectedQualityParams.uiMenuCache);
		ADebug.Log("KVD: - ~.complexWater = " 		 				 + _selectedQualityParams.complexWater);
		ADebug.Log("KVD: - ~.bloodEffect = " 		     			 + _selectedQualityParams.bloodEffect);
		ADebug.Log("KVD: - ~.envHitEffectPlayProbability = "         + _selectedQualityParams.envHitEffectPlayProbability);
		ADebug.Log("KVD: - ~.removeAlphaObjectsFromLevel = " 		 + _selectedQualityParams.removeAlphaObjectsFromLevel);
		ADebug.Log("KVD: - ~.simplifiedAICollision = " 	     		 + _selectedQualityParams.simplifiedAICollision);
		ADebug.Log("KVD: - ~.disableRuntimeAnalytics = " 			 + _selectedQualityParams.disableRuntimeAnalytics);
		ADebug.Log("KVD: - ~.simplifiedExplosions = " 		 		 + _selectedQualityParams.simplifiedExplosions);
		ADebug.Log("KVD: - ~.simultaneousExplosionsCount = "		 + _selectedQualityParams.simultaneousExplosionsCount);
    }
	
    /// <summary>
    /// Screen size is taken before any preset runs, so Half halves the original size; both maps
    /// must exist before AutodetectQuality reads them.
    /// </summary>
    private void Awake()
    {
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

		if (_defaultQualityIdx < 0)
		{
			_defaultQualityIdx = QualitySettings.GetQualityLevel();
		}

		BuildQualityMap();
		SetQuality(AutodetectQuality());
    }

	/// <summary>
	/// Model names are gathered from Bad up to VeryGood, skipping VeryGoodSlowAlpha, and the
	/// indexer overwrites, so a model listed under both normal and good resolves to Good.
	/// </summary>
	private void BuildQualityMap()
	{
		qualityMap.Clear();
		
		for (int i = 0; i < deviceQualities.Count; ++i)
		{
			qualityMap.Add((DeviceId)i, deviceQualities[i]);
		}

		_additionalModelsQualityMap.Clear();
		
		for (Quality qual = Quality.Bad; qual <= Quality.VeryGood; ++qual)
		{
			QualityParameters qualPresets = GetPresetByQuality(qual);
			for (int i = 0; i < qualPresets.additionalDeviceModels.Count; ++i)
			{
				string modelName = qualPresets.additionalDeviceModels[i];
				_additionalModelsQualityMap[modelName] = qual;
			}
		}
	}

    /// <summary>
    /// Takes the first exact match in QualitySettings.names, else the level captured in Awake; the
    /// true argument also applies expensive changes such as anti-aliasing.
    /// </summary>
    private void SetUnityQuality(string qualityName)
    {
		int idx = _defaultQualityIdx;

		if (!string.IsNullOrEmpty(qualityName))
		{
	        string[] qualities = QualitySettings.names;
			for (int i = 0; i < qualities.Length; ++i)
			{
				if (qualityName == qualities[i])
				{
					idx = i;
					break;
				}
			}
		}
		
		QualitySettings.SetQualityLevel(idx, true);
    }

    /// <summary>
    /// Any value outside the six cases yields the good preset.
    /// </summary>
    private QualityParameters GetPresetByQuality(Quality quality)
    {
        QualityParameters preset = pesets.good;

        switch (quality)
        {
            case Quality.Bad:
                preset = pesets.bad;
                break;

            case Quality.Normal:
                preset = pesets.normal;
                break;
				
            case Quality.GoodWideScreen:
                preset = pesets.goodWideScreen;
                break;

            case Quality.Good:
                preset = pesets.good;
                break;

            case Quality.VeryGood:
                preset = pesets.veryGood;
                break;
				
            case Quality.VeryGoodSlowAlpha:
                preset = pesets.veryGoodSlowAlpha;
                break;
        }

        return preset;
    }
    
    /// <summary>
    /// Does not touch _selectedQuality; callers set it themselves, as SetQuality and
    /// QualitySwitchGUI do.
    /// </summary>
    private void ApplyQualityPreset(QualityParameters preset)
    {
        _selectedQualityParams = preset;
        SetUnityQuality(preset.baseUnityGraphicQuality);
        Zenmetor.UIAnimation.UIAnimation.maximumLod = preset.uiAnimationsLod;
        Shader.globalMaximumLOD = preset.shadersLod;
        Time.fixedDeltaTime = preset.fixedTimeStep;
        Application.targetFrameRate = preset.targetFrameRate;
        SetScreenQuality(preset.screen);
    }

    /// <summary>
    /// Half requests half the size captured in Awake, windowed: 1920x1080 becomes 960x540. Full
    /// leaves the current resolution unchanged.
    /// </summary>
    private void SetScreenQuality(ScreenQuality sq)
    {
        switch (sq)
        {
            case ScreenQuality.Half:
                Screen.SetResolution(_screenWidth / 2, _screenHeight / 2, false);
                break;
                        
            case ScreenQuality.Full:
                break;
        }
    }
	
	private DeviceId DetectDevice()
	{
		// Only the Android path is consulted, whatever the platform.
		return DetectAndroidDevice();
	}

    /// <summary>
    /// Order: exact model name, then the device id table, then Bad. A device id with no entry, such
    /// as androidTier6 when deviceQualities has fewer than 35 entries, also ends in Bad.
    /// </summary>
    private Quality AutodetectQuality()
    {
		Quality qual = Quality.Bad;
		string modelName = GetDeviceModelName();
		
		if (_additionalModelsQualityMap.TryGetValue(modelName, out qual))
		{
			return qual;
		}
		
		DeviceId device = DetectDevice();
		if (device != DeviceId.Invalid)
		{
			if (qualityMap.TryGetValue(device, out qual))
			{
				return qual;
			}
		}

		return Quality.Bad;
	}

	private string GetDeviceModelName()
	{
		return SystemInfo.deviceModel;
	}

	/// <summary>
	/// The uppercased model is checked against a hard-coded list, by substring except for one
	/// whole-string match; any hit returns androidTier1 whatever the reported tier.
	/// </summary>
	private DeviceId DetectAndroidDevice()
	{
		string modelName = SystemInfo.deviceModel.ToUpper();
		
		if (modelName.Contains("GT-I9300") || modelName.Contains("GT-I9305") || modelName.Contains("SHV-E210") || modelName.Contains("SGH-T999") || modelName.Contains("SGH-I747") || modelName.Contains("SGH-N064") || modelName.Contains("SGH-N035") ||
			modelName.Contains("SCH-J021") || modelName.Contains("SCH-R530") || modelName.Contains("SCH-I535") || modelName.Contains("SCH-S960") || modelName.Contains("SCH-S968") || modelName.Contains("GT-I9308") || modelName.Equals("AMAZON KFTT") || modelName.Contains("SCH-I939"))
		{
			ADebug.Log("DDD: Samsung Galaxy S3. AndroidQualitySetting at lowest.");
			return DeviceId.androidTier1;
		}

		int tier = AndroidQualitySettings.Quality.Tier;

		switch (tier)
		{
		case 1: return DeviceId.androidTier1; // Very Low
		case 2: return DeviceId.androidTier2; // Low
		case 3: return DeviceId.androidTier3; // Medium
		case 4: return DeviceId.androidTier4; // High
		case 5: return DeviceId.androidTier5; // Very High
		case 6: return DeviceId.androidTier6; // Super High
		}


		// Out-of-range tiers are clamped: 9 gives androidTier6, while 0 or a negative value gives
		// androidTier1.
		return tier >= 1 ? DeviceId.androidTier6 : DeviceId.androidTier1;
	}

    /// <summary>
    /// Lists Bad through VeryGood only. Any toggle change, even unchecking the active one, applies
    /// that preset directly, skipping the model-specific shader override and logging in SetQuality.
    /// </summary>
    private void QualitySwitchGUI()
    {
        float startPosX = 300f;
        float startPosY = 300f;
        GUI.BeginGroup(new Rect(10f, 100f, startPosX, startPosY));
        GUI.Box(new Rect(0f, 0f, startPosX, startPosY), "Quality");

        GUILayout.BeginVertical();
        GUILayout.Space(20f);
        debugGUI = GUILayout.Toggle(debugGUI, "Show GUI");
        GUILayout.Space(10f);

        for (int i = 0; i <= (int)GraphicsQuality.Quality.VeryGood; ++i)
        {
            bool currentlyActive = (_selectedQuality == (GraphicsQuality.Quality)i);
            GUILayout.Space(15f);
            bool isActive = GUILayout.Toggle(currentlyActive, ((GraphicsQuality.Quality)i).ToString());
            if (isActive != currentlyActive)
            { 
                _selectedQuality = (GraphicsQuality.Quality)i;
                ApplyQualityPreset(GetPresetByQuality(_selectedQuality));
            }
        }

        GUILayout.EndVertical();
        GUI.EndGroup();
    }
    
    /// <summary>
    /// A LOD toggle is checked when the global shader LOD lies above the previous value and at most
    /// its own: 350 checks 400, 100 checks 150, and above 600 checks none. The slider assigns
    /// lodBias on every draw, within 0.3 to 2.
    /// </summary>
    private void QualityTuneGUI()
    {
        float startPosX = 300f;
        float startPosY = 300f;
        GUI.BeginGroup(new Rect(Screen.width - startPosX - 10f, 60f, startPosX, startPosY));
        GUI.Box(new Rect(0f, 0f, startPosX, startPosY), "Quality");

        GUILayout.BeginVertical();
        GUILayout.Space(20f);
        debugGUI = GUILayout.Toggle(debugGUI, "Show GUI");
        GUILayout.Space(10f);
        GUILayout.Label("Shaders LOD");
        GUILayout.BeginHorizontal();

        int[] lodInts = new int[6] { 150, 200, 300, 400, 500, 600 };

        for (int i = 0; i < lodInts.Length; i++)
        {
            int prevLod = (i > 0) ? lodInts[i - 1] : 0;
            bool currentlyActive = Shader.globalMaximumLOD > prevLod && !(Shader.globalMaximumLOD > lodInts[i]);
            bool isActive = false;

            isActive = GUILayout.Toggle(currentlyActive, lodInts[i].ToString());
            GUILayout.Space(5f);

            // Unchecking the active toggle changes nothing; only checking another one sets its
            // exact value.
            if (isActive && currentlyActive != isActive)
            {
                Shader.globalMaximumLOD = lodInts[i];
            }
        }

        GUILayout.EndHorizontal();
        GUILayout.Space(10f);
        GUILayout.Label("LOD Offset");
        GUILayout.BeginHorizontal();

        QualitySettings.lodBias = GUILayout.HorizontalSlider(QualitySettings.lodBias, 0.3f, 2f);
        GUILayout.Label(QualitySettings.lodBias.ToString("0.#"), GUILayout.Width(20f));

        GUILayout.EndHorizontal();
        GUILayout.Space(10f);

        GUILayout.Label("Other");
        GUILayout.BeginHorizontal();
		
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();
        GUI.EndGroup();
    }
    
    /// <summary>
    /// Declaration order is the ranking used by IsBetterThanCurrent and QualityDependentObject, and
    /// the index used by QualitySwitchGUI.
    /// </summary>
    [Serializable]
    public enum Quality 
    {
        Bad,
        Normal,
		GoodWideScreen,
        Good,
        VeryGood,
		VeryGoodSlowAlpha,
    };
    
    [Serializable]
    public enum ShadowQuality
    {
        None,
        Blobs,
        Size512,
        Size1024,
        Size2048
    }
    
    [Serializable]
    public enum LensFlareQuality 
    {
        None,
        Simple
    }
    
    [Serializable]
    public enum PostProcessQuality 
    {
        None,
        Simple,
        Good,
        Fantastic
    }
    
    [Serializable]
    public enum ScreenQuality
    {
        Full,
        Half
    };
}
