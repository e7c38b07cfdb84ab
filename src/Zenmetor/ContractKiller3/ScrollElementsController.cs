/*
 * Keeps a grid of indicator elements at a requested count by removing from the front or adding
 * prefab copies at the end, then lays them out and selects the first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Zenmetor.ContractKiller3
{

public class ScrollElementsController : MonoBehaviour {
	
	public GameObject ScrollElementPrefab;
	
	UIGrid _grid;
	
	List<ScrollElement> _elements = new List<ScrollElement>();
	
	public void Init(int amount) {
		
		while(_elements.Count > amount) {
			
			// Detaching first keeps the grid from laying out an element whose Destroy only takes
			// effect at the end of the frame.
			_elements.First().transform.parent = null;
			Destroy( _elements.First().gameObject );
			_elements.RemoveAt(0);
		}
		
		for (int i = _elements.Count; i < amount; ++i) {
			
			var go = Utils.Instantiate(ScrollElementPrefab);
			
			Utils.PlaceUnder(go, transform);
			
			var element = go.GetComponent<ScrollElement>();
			
			_elements.Add( element );
		}

		_grid.Reposition();

		Select(0);
	}
	
	/// <summary>
	/// An out-of-range index clears every selection.
	/// </summary>
	public void Select(int index) {
		
		for (int i = 0; i < _elements.Count; ++i) {
			
			_elements[i].SetSelection(i == index);
		}
	}
	
	void Awake () {
		_grid = GetComponent<UIGrid>();
	}
}

}
