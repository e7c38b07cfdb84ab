using System;
using UnityEngine;

public static class Settings
{
	/// <summary>
	/// Loads the asset named after the type from Resources; if it is missing, a fresh default
	/// instance is created, and that instance is not saved.
	/// </summary>
	public static T Get<T>() where T : Object
	{
		T val = (T) Resources.Load(typeof (T).Name);
		if (val == null)
		{
			val = ScriptableObject.CreateInstance<T>();
		}
		return val;
	}

	/// <summary>
	/// Base type for settings assets loaded through Get.
	/// </summary>
	public abstract class Object : ScriptableObject
	{
		
	}
}
