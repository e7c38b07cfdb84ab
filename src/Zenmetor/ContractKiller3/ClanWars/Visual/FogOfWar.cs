/*
 * Fog overlay for one cell, driven by two flags. EnableFog turns fog on with a fade in, and
 * SetOpened(true) fades it out. Each animation's finish calls UpdateStatusInstant to settle the
 * final state. The element is hidden whenever the cell is opened, and hideComplete is raised each
 * time the settling leaves it hidden.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public class FogOfWar : UIElement
	{
		public Zenmetor.UIAnimation.UIAnimation fadeOut;

		public Zenmetor.UIAnimation.UIAnimation fadeIn;

		public GameObject fog;
		public GameObject placeholder;

		public LabelLocalization cellName;

		public Action<FogOfWar> hideComplete;

		private bool _opened;

		private bool _fogEnabled;

		private Coord _coord;
		public Coord coord { get { return _coord; } }

		public bool opened { get { return _opened; } }

		public override void Remove()
		{
			base.Remove();

			// The handler is cleared before Reset so removal reports nothing.
			this.hideComplete = null;

			this.Reset();
		}

		public void Init(Coord coord)
		{
			_coord = coord;

			this.cellName.nonLocalizedText = _coord.ToReadableName();
		}

		public void SetOpened(bool value, bool instant)
		{
			// Passing the current value does nothing, so no animation restarts.
			if (_opened == value) return;

			_opened = value;
			UpdateStatus(instant);
		}

		public void Reset()
		{
			_opened = false;
			_fogEnabled = false;
			UpdateStatusInstant();

			// UpdateStatusInstant leaves the element visible because _opened is false, so it is
			// hidden explicitly.
			this.hidden = true;
		}

		public void ShowPlaceHolder()
		{
			_opened = false;
			_fogEnabled = false;
			UpdateStatusInstant();
		}

		public void EnableFog(bool instant)
		{
			// Fog cannot come back once the cell is opened, and enabling twice does nothing.
			if (_opened || _fogEnabled)
				return;

			this.hidden = false;

			_fogEnabled = true;
			UpdateStatus(instant);
		}

		private void UpdateStatus(bool instant)
		{
			// Both animations are stopped and fadeOut rewound before anything plays, so a fade in
			// never overlaps a fade out.
			fadeIn.Stop();
			fadeOut.Stop();

			fadeOut.SetFirstFrame();

			if (instant)
			{
				UpdateStatusInstant();
			}
			else if (_fogEnabled && !_opened)
			{
				fog.SetActive(true);
				fadeIn.Play();
			}
			else if (_fogEnabled && _opened)
			{
				fadeOut.Play();
			}
			else
			{
				UpdateStatusInstant();
			}
		}

		private void OnEnable()
		{
		}

		private void UpdateStatusInstant()
		{
			fadeOut.Stop();
			fadeOut.SetFirstFrame();

			// Fog shows only while enabled and not opened.
			fog.SetActive(_fogEnabled && !_opened);
			this.hidden = _opened;

			if (!this.hidden)
			{
				fadeOut.Stop();
				fadeOut.SetFirstFrame();
			}
			if (this.hidden) this.hideComplete.InvokeEvent(this);
		}

		private void Start()
		{
			fadeOut.onFinish += UpdateStatusInstant;
			fadeIn.onFinish += UpdateStatusInstant;
		}
	}
}
