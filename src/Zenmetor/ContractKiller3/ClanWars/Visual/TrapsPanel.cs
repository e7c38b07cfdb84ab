/*
 * Shows a grid of trap plates, one per trap reference, each with a level and status taken from a
 * show message. The plates are built once, on first Show, by a coroutine that spreads the work
 * over several frames. A Show that arrives before that build finishes, or while the panel is shown
 * or animating, is stored as a pending action. That action is replayed when the build completes or
 * when the panel's hide animation ends. Hide drops any pending show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	[RequireComponent(typeof(HideablePanel))]
	public class TrapsPanel : MonoBehaviour,
		MessagePlayerLeftClan.ISubscriber,
		ShowTrapsPanelMessage.ISubscriber
	{
		public UIScrollView scroll;
		public UIGrid grid;

		HideablePanel _panel;

		readonly Dictionary<string, TrapInfoPlate> _plates = new Dictionary<string, TrapInfoPlate>();
		/// <summary>
		/// Holds at most one queued Show; a later request overwrites an earlier one, so only the
		/// newest arguments are shown.
		/// </summary>
		Action _pendingShowAction;
		bool _initialized;
		Transform _gridTr;

		IEnumerator _initCoroutine;
		bool _initializing;
		
		void Awake()
		{
			_panel = GetComponent<HideablePanel>();

			_gridTr = grid.transform;

			_panel.Init(false);
			// Fires after every panel animation, so a Show deferred behind a Hide runs once the
			// hide animation has finished.
			_panel.animationEnded += CheckPendingShow;

			GameMessenger.Get<ShowTrapsPanelMessage>().Subscribe(this);
			GameMessenger.Get<MessagePlayerLeftClan>().Subscribe(this);
		}

	    void Start()
	    {
	    }

		void OnDestroy()
		{
			// The coroutine runs on Env.coroutineStarter rather than on this component, so it is
			// stopped explicitly here.
			if (Env.coroutineStarter != null && _initCoroutine != null)
			{
				Env.coroutineStarter.StopCoroutine(_initCoroutine);
			}

			GameMessenger.Get<ShowTrapsPanelMessage>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerLeftClan>().Unsubscribe(this);
		}

		#region ISubscribers

		public void OnPlayerLeftClan(DateTime clanLeaveTime)
		{
			Hide();
		}

		public void OnShowTrapsPanel(Dictionary<string, int> trapsLevels, HashSet<string> deactivatedTraps)
		{
			Show(trapsLevels, deactivatedTraps);
		}

		public void OnHideTrapsPanel()
		{
			Hide();
		}

		#endregion

		public void Show(Dictionary<string, int> trapLevels, HashSet<string> deactivatedTraps)
		{
			if(!_initialized)
			{
				// InitAllTraps returns at once while a build is already running, so repeated early
				// calls only replace the queued arguments.
				_pendingShowAction = () => { Show(trapLevels, deactivatedTraps); };
				InitAllTraps();
				return;
			}

			if(_panel.isShown || _panel.isAnimating)
			{
				// Hide clears the pending action, so the new one must be stored after it, not
				// before.
				Hide();
				_pendingShowAction = () => { Show(trapLevels, deactivatedTraps); };
				return;
			}

			if(trapLevels == null || deactivatedTraps == null)
				return;

			_panel.Show();

			foreach(var kvp in _plates)
			{
				var plate = kvp.Value;
				// Traps missing from trapLevels count as level 0 and are NotEquipped even if
				// listed as deactivated; level 2 plus membership in deactivatedTraps gives
				// Deactivated.
				int trapLevel = (trapLevels.ContainsKey(kvp.Key)) ? trapLevels[kvp.Key] : 0;
				TrapInfoPlate.Status status;

				if(trapLevel == 0)
				{
					status = TrapInfoPlate.Status.NotEquipped;
				}
				else
				{
					status = (deactivatedTraps.Contains(kvp.Key)) ? TrapInfoPlate.Status.Deactivated : TrapInfoPlate.Status.Active;
				}

				plate.Init(trapLevel, status);
			}
		}

		public void Hide()
		{
			_pendingShowAction = null;
			_panel.Hide();
		}

		public void CheckPendingShow()
		{
			LangUtils.InvokeEvent(_pendingShowAction);
			_pendingShowAction = null;
		}

		IEnumerator TrapsInitCoroutine()
		{
			_initializing = true;

			// Kept inactive while plates are parented to the grid, then re-enabled before
			// grid.Reposition lays them out.
			_panel.gameObject.SetActive(false);

			var trapOrder = new Dictionary<string, int>();
			var traps = new List<TrapRef>(Env.play.reference.GetAll<TrapRef>());

			for (int i = 0; i < traps.Count; ++i)
			{
				var trap = traps[i];
				var storeItem = Env.play.GetStoreItemFor(trap);
				// Traps without a store item get order 0 and sort among the lowest orders.
				var order = storeItem != null ? storeItem.order : 0;
				trapOrder.Add(trap.id, order);

				// Yields at i = 10, 20, 30 and so on, so about ten traps are handled per frame.
				if (i > 0 && i % 10 == 0)
				{
					yield return null;
				}
			}

			// Ascending by store order, which sets the plates' grid order.
			traps.Sort((a, b) => trapOrder[a.id].CompareTo(trapOrder[b.id]));
			yield return null;

			for (int i = 0; i < traps.Count; ++i)
			{
				var trap = traps[i];
				var plate = TrapInfoPlate.Create(trap);
				// Keyed by trap id; Dictionary.Add throws if two traps share an id.
				_plates.Add(trap.id, plate);
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, _gridTr);

				if (i > 0 && i % 10 == 0)
				{
					yield return null;
				}
			}

			_panel.gameObject.SetActive(true);
			grid.Reposition();

			// The flags are set before CheckPendingShow so the replayed Show passes the
			// _initialized check instead of queuing itself again.
			_initialized = true;
			_initializing = false;
			CheckPendingShow();

			_initCoroutine = null;
		}

		void InitAllTraps()
		{
			if (_initialized || _initializing)
				return;

			_initCoroutine = TrapsInitCoroutine();
			Env.coroutineStarter.StartCoroutine(_initCoroutine);
		}

		[ContextMenu("Show")]
		void DebugShow()
		{
			// Editor test: gives each trap a random level from 0 to 2, marks one shuffled trap as
			// deactivated and shows the panel on the next frame.
			var levels = new Dictionary<string, int>();
			foreach (var trap in Env.play.reference.GetAll<TrapRef>())
			{
				levels.Add(trap.id, Random.Range(0, 3));
			}

			List<TrapRef> traps = Env.play.reference.GetAll<TrapRef>();
			Utils.Shuffle(traps);

			var deactivated = new HashSet<string>();
			deactivated.Add(traps[0].id);

			DelayedCall.ExecuteOnNextFrame(delegate
			{
				Show(levels, deactivated);
			});
		}

		[ContextMenu("Hide")]
		void DebugHide()
		{
			DelayedCall.ExecuteOnNextFrame(Hide);
		}
	}
}
