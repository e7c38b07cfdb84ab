/*
 * Plays a named sound effect for each button type, either on press-down or on click, depending on
 * handler.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Zenmetor.SoundManager;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
public class UIButtonSound : MonoBehaviour
{
	public enum ButtonSound
	{
		Default,
		Buy,
		Ok,
		BottomCategory,
		Back,
		Upgrade,
		Claim,
		Store
	}
	/// <summary>
	/// Maps each of the eight enum values to a sound effect name. An enum value added without an
	/// entry here would throw KeyNotFoundException in PlaySound.
	/// </summary>
	private static Dictionary<ButtonSound, string> SoundParamNames = new Dictionary<ButtonSound, string>()
	{
		{ButtonSound.Default, "button_default_sound"},
		{ButtonSound.Buy, "button_buy"},
		{ButtonSound.Ok, "button_ok"},
		{ButtonSound.BottomCategory, "button_bottom_bar"},
		{ButtonSound.Back, "button_back"},
		{ButtonSound.Upgrade, "button_upgrade"},
		{ButtonSound.Claim, "mystery_box_acclaim"},
		{ButtonSound.Store, "button_store"}
	};
	
	public enum EventHandler
	{
		OnPress,
		OnClick
	}
	
	public ButtonSound type;
	public EventHandler handler;
	
	void OnPress(bool isPressed)
	{
		if (enabled)
		{
			if (isPressed && handler == EventHandler.OnPress)
			{
				PlaySound(type);
			}
		}
	}
	
	void OnClick()
	{
		if(enabled && handler == EventHandler.OnClick )
		{
			PlaySound(type);
		}
	}

	public static void PlaySound(ButtonSound sound){
		string soundParamName = SoundParamNames[sound];
		// && binds tighter than ||, so the sound plays when the environment is running without
		// asset bundles, or when the initial DLC pack is ready.
		if( Env.flags.Has(EnvFlags.EnvRunning) && !Env.props.UseAssetBundles 
			|| ( Env.dlc != null && Env.dlc.dlc != null && Env.dlc.dlc.InitialPackReady ) )
		{
			Zenmetor.SoundManager.SoundManager.Instance.GetEffect(soundParamName).Play();
		}
	}
}
}
