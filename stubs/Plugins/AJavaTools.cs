// Stands in for the maker's native plugin wrapper AJavaTools (Android device and build queries): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game runs as no store's build on no Android device: the build queries answer no, paths are
/// the player's data folder, and the native dialogs show nothing.
/// </summary>
public static class AJavaTools
{
    public static void Init(GameObject callbackReceiver)
    {
    }

    public static class Properties
    {
        public static bool IsBuildAmazon()
        {
            return false;
        }

        public static bool IsBuildGoogle()
        {
            return false;
        }

        public static string GetBuildType()
        {
            return string.Empty;
        }

        public static Dictionary<string, string> GetProperties()
        {
            return new Dictionary<string, string>();
        }

        public static string GetProperty(string key, string defaultValue)
        {
            return defaultValue;
        }
    }

    public static class GameInfo
    {
        public static string GetFilesPath()
        {
            return Application.persistentDataPath;
        }

        public static string GetExternalFilesPath()
        {
            return Application.persistentDataPath;
        }

        /// <summary>The version name of the Android package; with no package here it is empty.</summary>
        public static string GetVersionName()
        {
            return string.Empty;
        }
    }

    public static class DeviceInfo
    {
        public static string GetAdvertisingId()
        {
            return string.Empty;
        }

        public static bool GetAdvertisingOptOutFlag()
        {
            return true;
        }

        public static bool IsDeviceRooted()
        {
            return false;
        }
    }

    public static class Internet
    {
        public static NetworkReachability GetNetworkReachability()
        {
            return Application.internetReachability;
        }
    }

    public static class UI
    {
        public static void ShowAlert(string title, string message, string button)
        {
            Debug.Log("AJavaTools alert: " + title + ": " + message);
        }

        public static void ShowAlert(string gameObjectName, string callbackName, string title, string message, string button1, string button2, string button3)
        {
            Debug.Log("AJavaTools alert: " + title + ": " + message);
        }

        public static void StartIndeterminateProgress(int style)
        {
        }

        public static void StopIndeterminateProgress()
        {
        }

        /// <summary>Reads an Android string resource; with none here the first default answers.</summary>
        public static string GetString(string name, string[] defaults)
        {
            return defaults != null && defaults.Length > 0 ? defaults[0] : string.Empty;
        }
    }

    public static class PlayerInfo
    {
        public static void SetTutorialCompleted(bool completed)
        {
        }
    }
}
