using UnityEngine;
using System;
using System.Collections.Generic;

//This script should be placed on a game object by its own. And the content of such object will be a configuration
// for the post processing.
[AddComponentMenu("Helios/PostProcess/PostProcessConfiguration")]
[ExecuteInEditMode]
public class PostProcessConfiguration : MonoBehaviour
{
    public PostProcessConfiguration SharedConfiguration;

    /// <summary>
    /// Holds one settings component per effect type.
    /// </summary>
    Dictionary<Type, PostEffectSettings> _currentSettings = new Dictionary<Type, PostEffectSettings>();

    bool _settingsChanged = true;

    int _changeCount;

    int _sharedChangeCount;

    internal bool SettingsChanged
    {
        // A change on the shared configuration also counts, so every configuration that uses it
        // rebuilds.
        get { return _settingsChanged || (null != SharedConfiguration && SharedConfiguration._changeCount != _sharedChangeCount); }
    }

    internal void Init()
    {
        // Clearing first is needed because Add below throws on a type that is already present.
        _currentSettings.Clear();

        AddSettingsFromComponents(gameObject);

        if (null != SharedConfiguration)
        {
            // The local components are added first. A shared settings component for a type already
            // set locally is skipped, so the local one overrides it.
            AddSettingsFromComponents(SharedConfiguration.gameObject);

            _sharedChangeCount = SharedConfiguration._changeCount;
        }

        _settingsChanged = false;
    }

    private void AddSettingsFromComponents(GameObject go)
    {
        PostEffectSettings[] arrSetts = go.GetComponents<PostEffectSettings>();
        for (int i = 0; i < arrSetts.GetLength(0); i++)
        {
            // A shared settings component for a type already present is skipped; otherwise a
            // duplicate effect type throws an ArgumentException here.
            if (go == gameObject || !_currentSettings.ContainsKey(arrSetts[i].GetPostEffectType()))
                _currentSettings.Add(arrSetts[i].GetPostEffectType(), arrSetts[i]);
        }
    }

    internal void AddSettings(PostEffectSettings sett)
    {
        _settingsChanged = true;
        _changeCount++;
    }

    internal void RemoveSettings(PostEffectSettings sett)
    {
        _settingsChanged = true;
        _changeCount++;
    }

    internal PostEffectSettings GetSettings(Type type)
    {
        if (SettingsChanged)
        {
            Init();
        }

        PostEffectSettings val = null;
        // Returns null for a type that has no settings component.
        _currentSettings.TryGetValue(type, out val);

        return val;
    }

    internal List<Type> GetPostEffectTypes()
    {
        if (SettingsChanged)
        {
            Init();
        }

        return new List<Type>(_currentSettings.Keys);
    }

    /* -- Post effect configuration lerping utility function -*/

    // This function interpolate between two configurations.
    // It does not check if the settings in destConf is inheriting the configuration of srcConf.
    // The interpolation use lerpTime from 0.0f .. 1.0f
    internal void Blend2PostProcessConfigurations(PostProcessConfiguration confFrom, PostProcessConfiguration confTo, float lerpTime)
    {
        // Out-of-range times are clamped: -0.5 becomes 0 and 1.7 becomes 1.
        lerpTime = Mathf.Clamp01(lerpTime);

        foreach (var item in _currentSettings)
        {
            // Both configurations must have settings for every key here, or Blend receives null.
            item.Value.Blend(confFrom.GetSettings(item.Key),
                             confTo.GetSettings(item.Key),
                             lerpTime);
        }
    }

    internal PostProcessConfiguration Clone()
    {
        // The new object gets only the local settings. The shared configuration is referenced, not
        // copied.
        GameObject go = new GameObject(name, typeof(PostProcessConfiguration));

        PostProcessConfiguration target = go.GetComponent<PostProcessConfiguration>();

        target.SharedConfiguration = SharedConfiguration;

        if (SettingsChanged)
        {
            Init();
        }

        PostEffectSettings[] arrSetts = gameObject.GetComponents<PostEffectSettings>();

        for (int i = 0; i < arrSetts.Length; i++)
        {
            PostEffectSettings from = arrSetts[i];
            PostEffectSettings to = (PostEffectSettings) target.gameObject.AddComponent(from.GetType());

            from.Clone(to);
        }

        return target;
    }
}
