/*
 * Base class for UI pieces created through UIElementManager. The GameObject is active only while
 * the element is activated and not hidden, and both property setters reapply this. The Create
 * variants let the manager build the element, record its source, activate it and send OnActivate,
 * and the NGUI variants also place it under a parent transform with its layer. Elements form a
 * tree: Remove tears down children first, then temporary components, then the parent link, and
 * finally deactivates the element and returns it to the manager.
 */
using System;
using Object = UnityEngine.Object;

using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class UIElement : MonoBehaviour
	{
		private bool _isActivated = false;
		/// <summary>
		/// The setter is private, so only Create, the CreateNGUI variants and Remove change
		/// activation.
		/// </summary>
		public bool isActivated
		{
			get { return _isActivated; }
			private set { _isActivated = value; RefreshActivity(); }
		}
		
		private bool _hidden = false;
		public bool hidden
		{
			get { return _hidden; }
			set { _hidden = value; RefreshActivity(); }
		}
		
		public static UIElementManager manager
		{
			get { return UIElementManager.instance; }
		}

		private UIElement parent { get; set; }
		public string prefabPath { get; private set; }
		public GameObject prefab { get; private set; }
				
		public virtual bool IsCached()
		{
			return true;
		}


		/// <summary>
		/// Clearing prefabPath is all this does. IsCached still returns true unless a subclass
		/// overrides it.
		/// </summary>
		public void DisableCaching()
		{
			prefabPath = null;
		}
		
		protected virtual void OnActivate()
		{
		}

		protected virtual void OnDeactivate()
		{
		}

		protected virtual bool IsActive()
		{
			return isActivated && !hidden;
		}
		
		protected void RefreshActivity()
		{
			gameObject.SetActive(IsActive());
		}
		
		#region creation - destruction
				
		public static T Create<T>() where T : UIElement
		{
			// Uses the type's short name as the prefab path, while AttachElement<T>() uses
			// typeof(T).ToString(), which includes the namespace.
			return Create<T>(typeof (T).Name);
		}
		
		public static T Create<T>(string elementPrefab) where T : UIElement
		{
			UIElementManager manager = UIElement.manager;

			T element = manager.CreateElement<T>(elementPrefab);
			element.prefabPath = elementPrefab;
			element.parent = null;
			// The element is activated before OnActivate is sent, so handlers see isActivated as
			// true.
			element.isActivated = true;

			// SendMessage calls OnActivate on each component of this GameObject that defines it,
			// and raises no error if none does.
			element.gameObject.SendMessage( "OnActivate", SendMessageOptions.DontRequireReceiver );

			return element;
		}

		public static T CreateNGUI<T>(string elementPrefab, Transform parentTr) where T : UIElement
		{
			UIElementManager manager = UIElement.manager;

			T element = manager.CreateElement<T>(elementPrefab);
			element.prefabPath = elementPrefab;
			element.parent = null;
			element.isActivated = true;

			element.gameObject.SendMessage( "OnActivate", SendMessageOptions.DontRequireReceiver );
			Utils.PlaceUnderAndApplyLayer(element.gameObject, parentTr);
			return element;
		}

		public static T CreateNGUI<T>(GameObject elementPrefab, Transform parentTr) where T : UIElement
		{
			UIElementManager manager = UIElement.manager;

			T element = manager.CreateElement<T>(elementPrefab);
			element.prefab = elementPrefab;
			element.parent = null;
			element.isActivated = true;

			element.gameObject.SendMessage( "OnActivate", SendMessageOptions.DontRequireReceiver );
			Utils.PlaceUnderAndApplyLayer(element.gameObject, parentTr);
			return element;
		}
		
		public virtual void Remove()
		{
			// Once the manager is gone, the whole teardown is skipped.
			if( UIElement.manager == null )
			{
				// Already destroyed. No need for removing.
				
				return;
			}
			
			foreach (var child in _childs)
			{
				// Clearing the child's parent first stops the child's Remove from calling
				// DetachElement on this element and changing _childs during the foreach.
				child.parent = null;
				child.Remove();
			}
			_childs.Clear();

			// Removes entries from the front one by one. Entries Unity already destroyed compare
			// equal to null and are just dropped.
			while (_tempComponents.Count > 0)
			{
				if (_tempComponents[0] != null)
				{
					Object.Destroy(_tempComponents[0]);
				}

				_tempComponents.RemoveAt(0);
			}

			if (parent != null)
			{
				parent.DetachElement(this);
			}
			
			// Writing the field avoids an extra RefreshActivity. OnDeactivate is sent while the
			// object is still active, and the isActivated setter then switches the GameObject off.
			_hidden = false;
			if (isActivated)
			{
				gameObject.SendMessage( "OnDeactivate", SendMessageOptions.DontRequireReceiver );
				isActivated = false;
			}

			UIElementManager manager = UIElement.manager;

			if (manager != null)
			{
				manager.RemoveElement(this);
			}
		}
		
		#endregion
		
		#region parent - child relation
		
		public void AttachElement(UIElement element)
		{
			// Detaches the element from any previous parent first, so it sits in one child list
			// only, even when reattached to the same parent.
			if (element.parent != null)
			{
				element.parent.DetachElement(element);
			}
			_childs.Add(element);
			element.parent = this;
		}
		
		public T AttachElement<T>(string prefabPath, Transform parent) where T: UIElement
        {
            T element = AttachElement<T>(prefabPath);
            element.cachedTransform.parent = parent;
            element.cachedTransform.Reset();
            return element;
        }

		public T AttachElement<T>(string prefabPath) where T : UIElement
		{
			T element = Create<T>(prefabPath);
			AttachElement(element);
			return element;
		}
		
		public T AttachElement<T>() where T : UIElement
		{
			return AttachElement<T>(typeof(T).ToString());
		}

		public T AttachElement<T>(Transform parent) where T : UIElement
		{
			return AttachElement<T>(typeof(T).ToString(), parent);
		}

		/// <summary>
		/// Creates and attaches a plain UIElement from the path, then returns its T component,
		/// which is null if the prefab has none.
		/// </summary>
		public T AttachPrefab<T>(string prefabPath, Transform parent) where T : Component
		{
			return AttachElement<UIElement>(prefabPath, parent).GetComponent<T>();
		}

		public void DetachElement(UIElement element)
		{
			_childs.Remove(element);
			element.parent = null;
		}

		private List<UIElement> _childs = new List<UIElement>(0);
		#endregion
		
		
		#region temporary components

		private List<Component> _tempComponents = new List<Component>();

		public T AddTempComponent<T>() where T : Component
		{
			var comp = gameObject.AddComponent<T>();
			RegisterTempComponent(comp);
			return comp;
		}

		public void RegisterTempComponent(Component c)
		{
			_tempComponents.Add(c);
		}

		#endregion
		
		#region caching
		
		private Transform _transform = null; 
		public Transform cachedTransform
		{
			get 
			{	
				// The transform is looked up on first access and reused after that.
				if (_transform == null)
				{
					_transform = transform;
				}
				return _transform;
			}
		}
		#endregion
	}
}
