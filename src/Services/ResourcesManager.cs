/*
 * Loads the assets listed in _unloadedInGamePlayAssets to get references to them, unloads them
 * when gameplay starts, and loads them again for the menu. Before unloading, UnloadForGameplay
 * clears the UI cache and waits, but only when the current preset's cleanOnLevelLoad is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Services
{
	public class ResourcesManager : Service
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("ResourcesManager");
			}
		}

		public ResourcesManager()
		{
		}

		readonly Dictionary<Type, string> _unloadedInGamePlayAssets = new Dictionary<Type, string>
		{
			{typeof(Texture2D), "Atlases/AtlasMenu/AtlasMenu"}
		};

		public IEnumerator UnloadForGameplay()
		{
			var objects = Load();

			if (Env.qualitySettings.Quality.currentQuality.cleanOnLevelLoad)
			{
				Zenmetor.ContractKiller3.UIElement.manager.ClearCache(true);
				yield return new WaitForSeconds(0.3f);
			}
            // A frame passes before Unload, even when the cache step was skipped.
            yield return null;
			Unload(objects);
			
		}

		public IEnumerator PrepareForMenu()
		{
			Load();
			yield return YieldWaiters.WaitForEndOfFrame;
		}

		private void Unload(List<Object> objects)
		{
			foreach (var o in objects)
				Resources.UnloadAsset(o);
		}

		private List<Object> Load()
		{
			var list = new List<Object>();

			foreach (var kvp in _unloadedInGamePlayAssets)
			{
				Object o = Resources.Load(kvp.Value, kvp.Key);
				list.Add(o);
			}

			return list;
		}
	}
}
