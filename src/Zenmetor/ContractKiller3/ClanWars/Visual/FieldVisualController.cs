/*
 * Base MonoBehaviour for a scrollable NGUI hex field. It creates one CellGui per coordinate on
 * demand, caches it, and places it through HexagonUtils using the subclass's orientation. It can
 * also draw a grid of lines. Cell clicks raise cellClicked and then go through UpdateSelection,
 * which keeps one selected cell and reports (old, new) through selectedCellChanged. touchLocked
 * disables the scroll view: ScrollTo sets it until the scroll finishes, and cell clicks and back
 * clicks are ignored while it is set. Components are looked up lazily, so public members work
 * before Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Model.ClanWars;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public abstract class FieldVisualController : MonoBehaviour
	{
		#region Constants

		protected const string HEXAGON_PREFAB = "ClanWars/Prefabs/Hexagon";
		protected const string GRIDLINE_PREFAB = "ClanWars/Prefabs/GridLine";
		protected const string FOG_PREFAB = "ClanWars/Prefabs/FogOfWar";

		#endregion // Constants

		#region Private fields

		/// <summary>
		/// Cell views are kept for reuse: Clear only resets them, and CreateCellGui returns the
		/// existing view for a known coordinate.
		/// </summary>
		protected readonly Dictionary<Coord, CellGui> _cellsGuiByCoord = new Dictionary<Coord, CellGui>();

		protected readonly Dictionary<int, UISprite> _colLines = new Dictionary<int, UISprite>();
		protected readonly Dictionary<int, UISprite> _rowLines = new Dictionary<int, UISprite>();
		protected Transform _transform;
		protected UIScrollView _scrollView;
		protected UIRect _rect;
		protected UIScrollPinchZoom _pinch;

		private Action _scrollComplete;
		private CellGui _selectedCell;
		private UIScrollChildTo _scrollTo;
		private bool _gridCreated;

		#endregion // Private fields

		#region Public fields, properties and special methods

		/// <summary>
		/// (oldCell, newCell) -> void
		/// </summary>
		public Action<CellGui, CellGui> selectedCellChanged;

		public UICamera fieldCamera;

		public CellGui selectedCell { get { return _selectedCell; } }

		/// <summary>
		/// (cellData) -> void
		/// </summary>
		public Action<ClanWarsCellData> cellClicked;

		public Vector2 cellSize;
		public float padding;
		public Transform gridContainer;

		public UIDragScrollView fieldScroll;

		public abstract HexFieldOrientation GetFieldOrientation();

		/// <summary>
		/// Locking is simply the scroll view's enabled flag, so disabling the scroll view elsewhere
		/// also reads as locked.
		/// </summary>
		public bool touchLocked
		{
			get
			{
				CacheComponents();
				return !_scrollView.enabled;
			}
			set
			{
				CacheComponents();
				_scrollView.enabled = !value;
			}
		}

		public void UpdateCellAtCoord(Coord coord)
		{
			CellGui cellGui = null;
			_cellsGuiByCoord.TryGetValue(coord, out cellGui);
			if (cellGui != null)
			{
				cellGui.UpdateView(true);
			}
		}

		/// <summary>
		/// Cells stay in the dictionary, and the pending ScrollTo callback is dropped before the
		/// scroll is stopped.
		/// </summary>
		public virtual void Clear()
		{
			CacheComponents();
			foreach (var pair in _cellsGuiByCoord)
				pair.Value.ResetInitialization();
			UpdateSelection(null);
			_scrollComplete = null;
			if (_scrollTo != null) _scrollTo.Stop();
		}

		public virtual void Center()
		{
			CacheComponents();
			_scrollView.ResetPosition();
			// A drag amount of 0.5 on both axes puts the view at the middle of its content.
			_scrollView.SetDragAmount(0.5f, 0.5f, false);
		}

		public virtual void UpdateView()
		{
		}

		public void UpdateScroll()
		{
			_scrollView.UpdatePosition();
		}

		public virtual void OnFieldBackClicked()
		{
			if (touchLocked) return;
			ResetSelection();
		}

		/// <summary>
		/// Relies on _scrollTo already being cached by Awake, Init or another member;
		/// OnScrollFinished unlocks touch and runs the callback.
		/// </summary>
		public void ScrollTo(Transform tr, Action onComplete)
		{
			_scrollComplete = onComplete;
			this.touchLocked = true;

			_scrollTo.ScrollToChild(tr);
		}

		public virtual void Init()
		{
			CacheComponents();
		}

		public void ResetSelection()
		{
			UpdateSelection(null);
		}

		public void CreateGrid()
		{
			// The grid is built at most once. When the quality setting removes marked objects,
			// nothing is built and _gridCreated stays false, so a later call tries again.
			if (_gridCreated) return;

			if (Env.qualitySettings.Quality.currentQuality.removeMarkedObjectsFromLevel) return;

			_gridCreated = true;

			// The position of coordinate (1,1) serves as the cell step for offsetting lines by
			// half a cell.
			var cellSize0 = new Coord(1, 1).ToVec3(this);

			// Full horizontal span of columns -25 to 25: with cellSize (100,100) and no padding,
			// column -25 sits at x = -1875, so hCenter = 3750.
			var hCenter = new Coord(0, -25).ToVec3(this).x * -2;

			#region Build row lines

			// Rows -25 to 24 each get two horizontal lines, 100 in all, each hCenter wide and
			// starting at -hCenter/2.
			for (int row = -25; row < 25; row++)
			{
				var p = new Coord(row, 0).ToVec3(this);

				CreateGridLine(new Vector3(hCenter * -0.5f, p.y - cellSize0.y * 0.5f), (int)hCenter, rotate: false);
				CreateGridLine(new Vector3(hCenter * -0.5f, p.y + cellSize0.y * 0.5f), (int)hCenter, rotate: false);
			}

			#endregion // Row lines

			#region Build column lines

			// Vertical span: row 25 lies 25 cell heights down, so vCenter is 50 cell heights.
			var vCenter = new Coord(25, 0).ToVec3(this).y * -2;

			// Every second column from -25 to 23 gets a pair of lines rotated to vertical, 50 in
			// all.
			for (int col = -25; col < 25; col += 2)
			{
				var p = new Coord(0, col).ToVec3(this);

				CreateGridLine(new Vector3(p.x - cellSize0.x * 0.5f, vCenter * 0.5f - cellSize0.y * 0.5f), (int)vCenter, rotate: true);
				CreateGridLine(new Vector3(p.x + cellSize0.x * 0.5f, vCenter * 0.5f - cellSize0.y * 0.5f), (int)vCenter, rotate: true);
			}

			#endregion // Column lines
		}

		public CellGui GetCellGuiByCoord(Coord coord)
		{
			CellGui cell = null;
			if (coord != null)
				_cellsGuiByCoord.TryGetValue(coord, out cell);
			return cell;
		}

		/// <summary>
		/// Cells this controller did not create are ignored, and null clears the selection.
		/// </summary>
		public void Select(CellGui cell)
		{
			if (cell != null && !_cellsGuiByCoord.ContainsValue(cell)) return;
			UpdateSelection(cell);
		}

		#endregion // Public fields, properties and special methods

		#region MonoBheaviour

		protected virtual void Awake()
		{
			CacheComponents();

			if (_pinch) _pinch.zoomChanged += OnZoomChanged;
		}

		protected virtual void Start()
		{
			_scrollTo.onFinished += OnScrollFinished;
		}

		protected virtual void OnEnable()
		{
			CacheComponents();
			this.touchLocked = false;
			// The Enemy layer is checked on this frame and the next ten, and reapplied whenever
			// the scroll view is found on another layer.
			StartCoroutine(FixLayerCoroutine());
		}

		private IEnumerator FixLayerCoroutine()
		{
			int layer = LayerMask.NameToLayer("Enemy");
			FixLayer(layer);
			yield return null;
			for (int i = 0; i < 10; i++)
			{
				FixLayer(layer);
				yield return null;
			}
		}

		private void FixLayer(int layer)
		{
			if (_scrollView.gameObject.layer != layer)
			{
				NGUITools.SetLayer(_scrollView.gameObject, layer);
				// The camera takes the scroll view's layer after it is set, so both end up on the
				// same layer.
				NGUITools.SetLayer(fieldCamera.gameObject, _scrollView.gameObject.layer);
			}
		}

		protected virtual void OnDisable()
		{
			UpdateSelection(null);
		}

		protected virtual void OnDestroy()
		{
		}

		#endregion // MonoBheaviour

		protected void OnZoomChanged(Vector3 zoom)
		{
			// Grid lines show only while the x zoom is above 0.8.
			gridContainer.gameObject.SetActive(zoom.x > 0.8f);
		}

		private void OnCellClicked(CellGui cell)
		{
			if (touchLocked) return;

			// Listeners see the click before the selection changes.
			if (cellClicked != null) cellClicked(cell.cell);

			UpdateSelection(cell);
		}

		protected virtual void OnScrollFinished()
		{
			this.touchLocked = false;
			// The callback is cleared after it runs, so one finished scroll invokes it at most
			// once.
			_scrollComplete.InvokeEvent();
			_scrollComplete = null;
		}

		protected CellGui CreateCellGui(Coord coord)
		{
			CellGui gui;
			_cellsGuiByCoord.TryGetValue(coord, out gui);
			// Only a newly created view gets the click trigger; existing views are just
			// repositioned and rescaled below.
			if (gui == null)
			{
				gui = UIElement.CreateNGUI<CellGui>(HEXAGON_PREFAB, _transform);
				_cellsGuiByCoord.Add(coord, gui);

				var trigger = gui.gameObject.GetComponent<UIEventTrigger>();
				trigger.onClick.Clear();
				// The prefab's click delegates are cleared so only this handler, reporting this
				// cell, is left.
				trigger.onClick.Add(new EventDelegate(() => { OnCellClicked(gui); }));
			}

			var t = gui.transform;
			t.localPosition = coord.ToVec3(this);
			t.localScale = Vector3.one;

			return gui;
		}

		private void CacheComponents()
		{
			if (_scrollTo == null)
				_scrollTo = this.GetComponentsInChildren<UIScrollChildTo>(true).FirstOrDefault();

			if (_transform == null)
				_transform = transform;

			// The scroll view is searched among parents, including inactive ones; _pinch is then
			// read from it, so this lookup must succeed.
			if (_scrollView == null)
				_scrollView = this.GetComponentsInParent<UIScrollView>(true).FirstOrDefault();

			if (_rect == null)
				_rect = this.GetComponentsInChildren<UIRect>(true).FirstOrDefault();

			if (_pinch == null) _pinch = _scrollView.GetComponent<UIScrollPinchZoom>();
		}

		protected UISpriteZeroBounds CreateGridLine(Vector3 pos, int width, bool rotate)
		{
			var line = Utils.LoadAndInstantiate(GRIDLINE_PREFAB).GetComponent<UISpriteZeroBounds>();
			line.customBounds = _rect;
			var t = line.transform;
			// The position is set in world space, truncated to whole units, before the line is
			// parented under gridContainer.
			t.position = new Vector3((int)pos.x, (int)pos.y);
			Utils.PlaceUnderAndApplyLayer(line.gameObject, gridContainer);
			line.width = width;
			if (rotate) t.Rotate(Vector3.forward, -90);

			return line;
		}

		protected virtual void UpdateSelection(CellGui cell)
		{
			// A new cell deselects the old one, selects the new one and raises
			// selectedCellChanged(old, new). Choosing the selected cell again deselects it through
			// a recursive call with null. Null with nothing selected does nothing.
			if (_selectedCell != cell)
			{
				var oldCell = _selectedCell;
				if (_selectedCell != null) _selectedCell.Select(false);
				_selectedCell = cell;
				if (cell != null) cell.Select(true);

				selectedCellChanged.InvokeEvent(oldCell, cell);
			}
			else if (_selectedCell != null)
			{
				UpdateSelection(null);
			}
		}
	}
}
