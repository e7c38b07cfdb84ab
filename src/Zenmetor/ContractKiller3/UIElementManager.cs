/*
 * A lazily created singleton that builds UI elements from prefabs and pools removed ones for
 * reuse. CreateElement first pops a pooled instance, keyed by resource path or by prefab object.
 * Otherwise it instantiates the prefab, or an empty GameObject named after the type when no prefab
 * is given, and makes sure the requested component is present. RemoveElement moves the element
 * under the manager and then either destroys it or pushes it onto the matching pool. ClearCache,
 * also triggered by memory warnings, throttles itself and then destroys pooled elements and
 * unloads unused assets over two frames.
 */
using Zenmetor.Platform;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class UIElementManager : MonoBehaviour
	{
		/// <summary>
		/// Name of the layer the manager's GameObject is placed on.
		/// </summary>
		public const string LAYER = "GUI";

		static UIElementManager _instance;

		#region NGUI Instance Management

		public static UIElementManager instance
		{
			get
			{
				// After the manager has been destroyed this returns null instead of recreating it,
				// so callers must handle null.
				if (_destroyed) return null;

				if (_instance == null)
				{
					Create();
				}

				return _instance;
			}
		}

		public static void Create()
		{
			Logging.LogToConsole("UIElementManager.Create");
			
			// AddComponent runs Awake on the new active object, so _tr is already set when
			// _instance is assigned.
			var GO = new GameObject(typeof(UIElementManager).Name, typeof(UIElementManager), typeof(UIPanel));
			// Kept across scene loads so the pools survive.
			GameObject.DontDestroyOnLoad(GO);
			GO.layer = LayerMask.NameToLayer(LAYER);
			
			_instance = GO.GetComponent<UIElementManager>();
			
			// Memory warnings request an unforced clear, which still passes through the interval
			// throttle and the quality check.
			Events.onReceivedMemoryWarning += () => {
				_instance.ClearCache(false);
			};
		}
		#endregion

		#region Elements create/remove

		/// <summary>
		/// Create or fetch instance of UIElement from a prefab with required UIElement component.
		/// </summary>
		/// <param name="elementPrefab">Resources path to prefab with UIElement component.</param>
		public T CreateElement<T>(string elementPrefab) where T:UIElement
		{
			var element = CreateElement(elementPrefab, typeof(T));
			return element as T;
		}
		
		public T CreateElement<T>(GameObject elementPrefab) where T:UIElement
		{
			var element = CreateElement(elementPrefab, typeof(T));
			return element as T;
		}

		/// <summary>
		/// Create or fetch instance of UIElement from a prefab with required UIElement component.
		/// </summary>
		/// <param name="elementPrefab">Resources path to a prefab with UIElement component.</param>
		public UIElement CreateElement(string elementPrefab, System.Type type)
		{
			UIElement element = null;
			if (!string.IsNullOrEmpty(elementPrefab))
			{
				Stack<UIElement> stack; 
				// The path-keyed pool only keeps non-empty stacks; a stack is removed as soon as
				// its last element is popped.
				_inactiveElements.TryGetValue(elementPrefab, out stack);
				if (stack != null && stack.Count > 0)
				{
					element = stack.Pop();
					if (stack.Count == 0)
					{
						_inactiveElements.Remove(elementPrefab);
					}
				}
			}
			
			if (element == null)
			{
				GameObject prefab = null;
				if (string.IsNullOrEmpty(elementPrefab))
				{
					// With no path, a bare object named after the type is built; such elements are
					// never taken from the path pool.
					prefab = new GameObject(type.Name);
				}
				else
				{
					// Returns null when the loaded asset cannot be instantiated as a GameObject.
					prefab = Instantiate(Utils.Load(elementPrefab)) as GameObject;
					if (prefab == null)
					{
						return null;
					}
				}
				
				prefab.transform.Reset();
				
				// An existing component of the requested type is reused; otherwise one is added,
				// so a prefab without it still yields an element.
				element = prefab.GetComponent(type) as UIElement;
				if (element == null)
				{
					element = prefab.AddComponent(type) as UIElement;
				}
			}
			
			return element;
		}

		/// <summary>
		/// Same flow as the path overload, but the pool key is the prefab object reference.
		/// </summary>
		public UIElement CreateElement(GameObject elementPrefab, System.Type type)
		{
			UIElement element = null;
			if (elementPrefab != null)
			{
				Stack<UIElement> stack; 
				_inactiveElementsByPrefab.TryGetValue(elementPrefab, out stack);
				if (stack != null && stack.Count > 0)
				{
					element = stack.Pop();
					if (stack.Count == 0)
					{
						_inactiveElementsByPrefab.Remove(elementPrefab);
					}
				}
			}
			
			if (element == null)
			{
				GameObject prefab = null;
				if (elementPrefab == null)
				{
					prefab = new GameObject(type.Name);
				}
				else
				{
					prefab = Instantiate(elementPrefab) as GameObject;
					if (prefab == null)
					{
						return null;
					}
				}
				
				prefab.transform.Reset();
				
				element = prefab.GetComponent(type) as UIElement;
				if (element == null)
				{
					element = prefab.AddComponent(type) as UIElement;
				}
			}
			
			return element;
		}
		
		public void RemoveElement(UIElement element)
		{
			RemoveElement(element, false);
		}

		/// <summary>
		/// Remove instance of UIElement into inactive UIElements for later reuse or destroy its GameObject.
		/// </summary>
		/// <param name="element">UIElement to remove.</param>
		/// <param name="forceDestroy">Flag for destroying UIElement unconditionally</param>
		public void RemoveElement(UIElement element, bool forceDestroy)
		{
			var elementPrefab = element.prefabPath;
			
			// Pooled elements are kept as children of the manager, which ClearCache later relies
			// on.
			if (element.transform.parent != _tr)
			{
				element.gameObject.PlaceUnderAndApplyLayer(_tr);
				element.transform.Reset();
			}
			
			// Destroyed when forced, when the element reports it is not cached, or when it has
			// neither a path nor a prefab to serve as a pool key (&& binds before ||).
			if (forceDestroy || !element.IsCached() || string.IsNullOrEmpty(elementPrefab) && element.prefab == null)
			{
				Destroy(element.gameObject);
			}
			else if (!string.IsNullOrEmpty(elementPrefab))
			{
				if (_inactiveElements.ContainsKey(elementPrefab))
				{
					_inactiveElements[elementPrefab].Push(element);
				}
				else
				{
					_inactiveElements[elementPrefab] = new Stack<UIElement>(new[]{element});
				}
			}
			else
			{
				if (_inactiveElementsByPrefab.ContainsKey(element.prefab))
				{
					_inactiveElementsByPrefab[element.prefab].Push(element);
				}
				else
				{
					_inactiveElementsByPrefab[element.prefab] = new Stack<UIElement>(new[]{element});
				}
			}
		}
		#endregion
		
		#region Cache management
		
		/// <summary>
		/// MinValue lets the first unforced clear pass the throttle.
		/// </summary>
		System.DateTime _lastClearCache = System.DateTime.MinValue;
		
		public void ClearCache(bool forced = false)
		{
			Logging.LogToConsole("UIElementManager.ClearCache");

			if (!forced) {
				// e.g. an interval of 30 s with the last clear 20 s ago returns here without
				// clearing or updating the timestamp.
				if ((Env.serverTime.UtcNow - _lastClearCache).TotalSeconds <= GetCacheCleaninterval()) {
					return;
				}
			}

			// Real clearing happens only when the current quality level asks for low-memory
			// handling or when forced, but the timestamp below is updated either way.
			if (Env.qualitySettings.Quality.currentQuality.dispatchLowMemoryMessage || forced) {
				StartCoroutine(ClearCache());
			}

			_lastClearCache = Env.serverTime.UtcNow;
		}
		
		float GetCacheCleaninterval()
		{
			if (Env.flags.Has(EnvFlags.PlayStateLoaded)) {
				return Env.play.rules.consts.cacheCleanInterval;
			} else {
				// Before the play state is loaded a fixed 30-second interval applies.
				return 30f;
			}
		}

		IEnumerator ClearCache()
		{
			foreach (var kvp in _inactiveElements)
			{
				foreach (var element in kvp.Value)
				{
					if (element != null && element.gameObject != null)
					{
						Destroy(element.gameObject);
					}
				}
			}
			
			// Destroys every child of the manager, which is where RemoveElement parents pooled
			// elements from both pools.
			_tr.DestroyChildren();

			_inactiveElements.Clear();

			System.GC.Collect();

			Resources.UnloadUnusedAssets();
			// Destroy takes effect at the end of the frame, so collection and unloading are
			// repeated one frame later to release what was just destroyed.
			yield return null;
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
		
		#endregion
		
		void OnDestroy()
		{
			// The static flag makes the instance getter return null from now on.
			_destroyed = true;
		}
		
		/// <summary>
		/// Initialize some instance fields.
		/// </summary>
		void Awake()
		{
			_tr = transform;
		}
		
		/// <summary>
		/// Transform linked to GameObject with UIElementManager.
		/// </summary>
		Transform _tr;
		
		/// <summary>
		/// List of instances of UIElements, which have been removed from scene
		/// Key is path to prefab with UIElement component.
		/// </summary>
		Dictionary<string, Stack<UIElement>> _inactiveElements = new Dictionary<string, Stack<UIElement>>();
		/// <summary>
		/// Pool for elements created from a GameObject prefab without a path, keyed by that prefab.
		/// </summary>
		Dictionary<GameObject, Stack<UIElement>> _inactiveElementsByPrefab = new Dictionary<GameObject, Stack<UIElement>>();

		static bool _destroyed;
	}
}
