// Stands in for the maker's native plugin wrapper AJavaTools (its CustomAndroidUtils helpers for the Android build): see README.md.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The Android build's own touches: native prompts, crash-report calls and button tweaks. Here
/// there is no Android build, so they leave the game as it is; the flags are the game's to set.
/// </summary>
public class CustomAndroidUtils
{
    public static bool isGameLoaded;
    public static bool inMainMenu;
    public static bool onClickFlag;
    public static bool networkSignInErrorPopupShowing;

    public static CustomAndroidUtils Instance { get; private set; }

    public static void Init()
    {
        if (Instance == null)
            Instance = new CustomAndroidUtils();
    }

    /// <summary>Runs once the intro is over: from then on the game counts as loaded.</summary>
    public void PostIntroInit()
    {
        isGameLoaded = true;
    }

    public IEnumerator QuitGame()
    {
        yield return null;
        Application.Quit();
    }

    public void ExitPrompt()
    {
    }

    public void drawPopUp()
    {
    }

    public void HandleUpdates()
    {
    }

    public void OnResume()
    {
    }

    public void OnDestroy()
    {
    }

    public void PanelBuyButtonFix()
    {
    }

    public void ButtonRemoval(GameObject button)
    {
    }

    public void AllignFreeItemsDialogText(GameObject textObject)
    {
    }

    public string AddAndroidBuildTag(string message)
    {
        return message;
    }

    public string AddAndroidCredits(string message)
    {
        return message;
    }

    public void ApteligentSetUserID(string userId)
    {
    }

    public void ApteligentSetValue(string value, string key)
    {
    }

    public void ApteligentLogHandledException(Exception exception)
    {
        Debug.LogException(exception);
    }
}
