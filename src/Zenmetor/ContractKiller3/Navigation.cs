/*
 * Collects every NavigationPivot in the loaded scene under one Navigation object and serves room
 * lookups through a static instance. CreateObjectAndCollectPivots reparents the pivots first and
 * adds the component last, because Awake builds the pivot list from the object's children when
 * AddComponent runs. GetPivotForRoom needs that setup to have happened. Release drops the list and
 * destroys the object.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class Navigation : MonoBehaviour
	{
		private const string OBJECT_NAME = "Navigation";
		private const string SCENE_FILENAME_TEMPLATE = "Assets/Navigation/Scenes/{0}.unity";
		private const string SCENE_FILENAME_TEMPLATE_MI5 = "Assets/MI5_Navigation/Scenes/{0}.unity";

		private static Navigation _instance;
		private List< NavigationPivot > _pivots;

		public static void CreateObjectAndCollectPivots()
		{
			GameObject go = new GameObject( OBJECT_NAME );

			// FindObjectsOfType returns only active objects, so inactive pivots are not collected.
			Object[] pivots = GameObject.FindObjectsOfType( typeof( NavigationPivot ) );
			foreach ( Object o in pivots )
			{
				( o as NavigationPivot ).transform.parent = go.transform;
			}

			// Must come after the reparenting, since Awake reads the children at this point.
			go.AddComponent< Navigation >();
		}

		public static void Load( string navMesh )
		{
			Application.LoadLevel( navMesh );
		}

		public static NavigationPivot GetPivotForRoom( string roomName )
		{
			// Matches RoomName exactly and returns null when no pivot has that room.
			return _instance._pivots.Find( pivot => pivot.RoomName.Equals( roomName ) );
		}

		public static void Release()
		{
			// Unity's overloaded comparison treats a destroyed component as null, so only the
			// static reference is cleared in that case.
			if ( _instance != null )
			{
				_instance._pivots = null;

				if ( _instance.gameObject != null )
				{
					Destroy( _instance.gameObject );
				}
			}

			_instance = null;
		}

		private void Awake()
		{
			_instance = this;
			_pivots = new List< NavigationPivot >( GetComponentsInChildren< NavigationPivot >() );
		}

		private void OnDestroy()
		{
		}
	}
}
