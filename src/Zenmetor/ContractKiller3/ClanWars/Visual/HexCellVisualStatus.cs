/*
 * Abstract base for an overlay drawn on a hex cell. InitGui supplies the owning CellGui and
 * bridges provider, and InitCoord stores the coordinate and refreshes. UpdateCell fills the cell
 * number label and creates, updates or removes a bridges controller. Enable activates the object
 * and creates a particle effect once, which then plays and stops with the object. Disable and
 * Remove take down bridges and rank layers.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	public abstract class HexCellVisualStatus : UIElement
	{
		public LabelLocalization cellNumberLabel;
		public RankLayers rankLayers = new RankLayers();

		public string effectPrefab;

		public BridgesVisualController bridgesController;

		protected Coord _coord;
		protected CellGui _gui;
		protected ParticleEmitter _effect;
		protected IBridgesProvider _bridgesProvider;

		public virtual void InitGui(CellGui gui, IBridgesProvider bridgesProvider)
		{
			_gui = gui;
			_bridgesProvider = bridgesProvider;
		}

		public virtual void InitCoord(Coord coords)
		{
			_coord = coords;
			UpdateCell();
		}

		public virtual void Select(bool select)
		{
		}

		public virtual void Enable()
		{
			gameObject.SetActive(true);
			UpdateCell();
			// The effect is created only once, and only when effectPrefab is set.
			if (_effect == null && !string.IsNullOrEmpty(this.effectPrefab))
			{
				_effect = Utils.LoadAndInstantiate(effectPrefab).GetComponent<ParticleEmitter>();
				Utils.PlaceUnderAndApplyLayer(_effect.gameObject, this.transform);
			}

			if (_effect != null) _effect.Play();
		}

		public virtual void Disable()
		{
			if (bridgesController != null)
			{
				bridgesController.SetBridge(-1);
				RemoveBridges();
			}

			HideRankLayers();
		}

		protected virtual void OnEnable()
		{
			if (_effect != null) _effect.Play();
		}

		protected virtual void OnDisable()
		{
			if (_effect != null) _effect.Stop();
		}

		public override void Remove()
		{
			Disable();
			base.Remove();
		}

		protected virtual void UpdateCell()
		{
			UpdateCellNumber();
			UpdateBridges();
		}

		private void UpdateCellNumber()
		{
			if (cellNumberLabel != null && _coord != null)
			{
				cellNumberLabel.nonLocalizedText = _coord.ToReadableName();
			}
		}

		private void RemoveBridges()
		{
			if (bridgesController == null) return;
			bridgesController.Remove();
			bridgesController = null;
		}

		private void UpdateBridges()
		{
			if (_bridgesProvider == null && bridgesController != null)
			{
				RemoveBridges();
			}

			var hasBridge = _bridgesProvider != null && _bridgesProvider.DoesCellHasBridge(_coord);
			// With no provider, or no bridge at this coordinate, any existing controller is
			// removed.
			if (!hasBridge)
			{
				RemoveBridges();
				return;
			}

			if (bridgesController == null)
			{
				// Needs _gui from InitGui and a subclass that returns a prefab path, since the
				// base method throws NotSupportedException.
				bridgesController = CreateNGUI<BridgesVisualController>(GetBridgesControllerPrefab(), _gui.transform);
				UIUtil.ExecuteAll<UIRect>(bridgesController.gameObject, "ParentHasChanged", null);
				AttachElement(bridgesController);
			}

			bridgesController.SetBridge(hasBridge ? _bridgesProvider.GetActiveBridgeIndex(_coord) : -1);
		}

		protected virtual string GetBridgesControllerPrefab()
		{
			throw new NotSupportedException();
		}

		protected void HideRankLayers()
		{
			rankLayers.Hide();
		}

		protected virtual UIElement UpdateRankLayer(ClanMemberState.Rank rank)
		{
			// The old layer is detached before Show switches layers and the new one attached
			// after; the result can be null.
			if (rankLayers.currentLayer != null)
				DetachElement(rankLayers.currentLayer);

			rankLayers.Show(rank, gameObject.transform);

			if (rankLayers.currentLayer != null)
				AttachElement(rankLayers.currentLayer);

			return rankLayers.currentLayer;
		}
	}
}
