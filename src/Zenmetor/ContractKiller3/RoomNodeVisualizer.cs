/*
 * Loads a marker prefab from Resources and attaches a copy, scaled to 0.3, under each visible
 * node, named after that node. LoadPrefab must run before AttachVisualObjectToNode, because the
 * copy is instantiated from the loaded prefab.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

	public class RoomNodeVisualizer : MonoBehaviour {
		
		private const string VISUAL_OBJECT_PREFAB_PATH = "Units/Prefabs/UnitNodeMark";
		private const string VISUAL_OBJECT_NAME_TEMPLATE = "{0}_visual";

		private UnityEngine.Object _prefab;

		void Start(){
		}

		void LoadPrefab(){
			_prefab = Resources.Load(VISUAL_OBJECT_PREFAB_PATH);
		}

		void AttachVisualObjectToNode(UnitNode node){
			if (!node.IsVisible) {
				return;
			}

			GameObject instance = GameObject.Instantiate(_prefab) as GameObject;
			instance.transform.parent   = node.transform;
			instance.transform.position = node.transform.position;
			instance.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			// Example: a node named Door1 gets a child named Door1_visual.
			instance.name = String.Format(VISUAL_OBJECT_NAME_TEMPLATE, node.name);
		}

	}
	
}
