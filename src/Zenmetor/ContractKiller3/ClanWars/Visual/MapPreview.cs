/*
 * Builds a static minimap of a clan war field. Init removes the previous hexes and markers, then
 * walks the field's cells. Each non-empty cell gets a preview hex, and the field is centred. Each
 * entrance also gets an arrow marker, kept in its own container so SetShowMarkers can toggle all
 * markers together. The scroll view is reset after rebuilding.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	[RequireComponent(typeof(UIScrollView))]
	public class MapPreview : MonoBehaviour
	{
		#region Constants

		private const string CELL_PREFAB = "ClanWars/Prefabs/ClanMapPreviewHex";
		private const string ENTRANCE_MARKER_PREFAB = "ClanWars/Prefabs/ClanMapPreviewArrow";

		#endregion // Constants

		#region Public fields

		public Camera mapCamera;
		public Vector2 cellSize = new Vector2(1, 1);
		public int rightPanelWidth;

		public Transform cellsContainer;
		public Transform entranceMarkersContainer;

		#endregion // Public fields

		#region Private fields

		private UIScrollView _scroll;

		private List<MapPreviewHex> _cells = new List<MapPreviewHex>();

		private List<MapPreviewEntranceMarker> _entranceMarkers = new List<MapPreviewEntranceMarker>();

		#endregion // Private fields

		#region Public methods

		public void SetShowMarkers(bool value)
		{
			foreach (var m in _entranceMarkers)
			{
				m.gameObject.SetActive(value);
			}
		}

		public void Init(ClanWarFieldRef field)
		{
			Clear();

			NGUITools.SetLayer(this.gameObject, LayerMask.NameToLayer("Default"));

			var orientation = field.GetWalker().orientation;

			// The offset is the negated half of the far corner's position, which centres the
			// field: height 10, width 8 and cellSize (1,1) put the corner at (6, -10), giving
			// offset (-3, 5).
			var c = new Coord(field.height, field.width);

			var offset = c.ToVec3(orientation, cellSize, 0) * -0.5f;

			field.GetWalker().GoThroughAll(cell =>
			{
				// Empty cells get no hex; the callback returns false in every case.
				if (cell.type == CellType.Empty) return false;

				var coord = cell.ToCoord();

				var guiHex = UIElement.Create<MapPreviewHex>(CELL_PREFAB);
				guiHex.Init(cell);
				Utils.PlaceUnderAndApplyLayer(guiHex.gameObject, this.cellsContainer);
				NGUITools.MarkParentAsChanged(guiHex.gameObject);
				guiHex.transform.localPosition = coord.ToVec3(orientation, cellSize, 0) + offset;
				_cells.Add(guiHex);

				if (cell.type == CellType.Entrance)
				{
					var guiEntrance = UIElement.Create<MapPreviewEntranceMarker>(ENTRANCE_MARKER_PREFAB);
					// The marker is given the hex's transform and the map camera.
					guiEntrance.Init(guiHex.transform, mapCamera);
					_entranceMarkers.Add(guiEntrance);
					Utils.PlaceUnderAndApplyLayer(guiEntrance.gameObject, entranceMarkersContainer);
					NGUITools.MarkParentAsChanged(guiEntrance.gameObject);
				}

				return false;
			});

			// The scroll view is fetched on first use and reset so it fits the new content.
			if (_scroll == null) _scroll = GetComponent<UIScrollView>();

			_scroll.ResetPosition();
		}

		#endregion // Public methods

		#region Private methods

		private void Clear()
		{
			foreach (var cell in _cells) cell.Remove();
			_cells.Clear();
			foreach (var m in _entranceMarkers) m.Remove();
			_entranceMarkers.Clear();
		}

		#endregion // Private methods

		private void Start()
		{
		}
	}
}
