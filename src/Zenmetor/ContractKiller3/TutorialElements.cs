/*
 * Indexes the TutorialElement components under ElementsParent by their item type, so tutorial
 * steps can show, lock, find and point at HUD and menu widgets. The index is rebuilt on Activate
 * and on OnTutorialElementsUpdate; steps call the latter after a screen changes so that new
 * widgets are included. The bulk setters skip types with no elements, while the getters need the
 * type to have been collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TutorialElements : MonoBehaviour, ITutorialEntity
	{
		public GameObject ElementsParent;

		private Dictionary<ItemType, List<TutorialElement>> _data = new Dictionary<ItemType, List<TutorialElement>>();

		public void SetAllVisible(bool visible)
		{
			ForAll(delegate(TutorialElement element) { SetVisible(element, visible); });
		}

		public void SetAllLocked(bool locked)
		{
			ForAll(delegate(TutorialElement element) { SetLocked(element, locked); });
		}

		public void SetVisible(ItemType itemType, bool visible)
		{
			ForEach(itemType, delegate(TutorialElement element) { SetVisible(element, visible); });
		}

		public void SetLocked(ItemType itemType, bool locked)
		{
			ForEach(itemType, delegate(TutorialElement element) { SetLocked(element, locked); });
		}

		public TutorialElement GetFirst(ItemType itemType)
		{
			// Returns null when no element of the type is both visible and active. A type that was
			// never collected throws KeyNotFoundException.
			return _data[itemType].Find(e => e.Visible && e.gameObject.activeInHierarchy);
		}

		public TutorialElement GetFirstVisible(ItemType itemType)
		{
			// Unlike GetFirst, this throws InvalidOperationException when no element matches.
			return _data[itemType].First(e => e.Visible && e.gameObject.activeInHierarchy);
		}

		public List<TutorialElement> GetAll(ItemType itemType)
		{
			// Returns the index's own list. A later collect builds new lists, so a list already
			// handed out is not updated.
			return _data[itemType];
		}

		public List<TutorialElement> GetAllVisible()
		{
			// Builds a new list on each call, in dictionary enumeration order. The zoom step keeps
			// one of these lists so it can restore visibility later.
			List<TutorialElement> result = new List<TutorialElement>();
			foreach (var kvp in _data)
			{
				foreach (var te in kvp.Value)
				{
					if (te.Visible && te.gameObject.activeInHierarchy)
					{
						result.Add(te);
					}
				}
			}
			return result;
		}

		private void OnDestroy()
		{
			_data.Clear();
			_data = null;
		}

		#region ITutorialEntity

		public void Activate()
		{
			CollectElements();
		}

		public void Deactivate()
		{
		}

		public void OnTutorialElementsUpdate()
		{
			CollectElements();
		}

		#endregion

		private void CollectElements()
		{
			// Recreates the index if OnDestroy has set it to null.
			if (_data == null)
			{
				_data = new Dictionary<ItemType, List<TutorialElement>>();
			}

			_data.Clear();

			// Inactive children are included, and several elements of one type are kept in the
			// order they were found.
			TutorialElement[] allElements = ElementsParent.GetComponentsInChildren<TutorialElement>(true);

			foreach (TutorialElement element in allElements)
			{
				if (!_data.ContainsKey(element.ItemType))
				{
					_data.Add(element.ItemType, new List<TutorialElement>());
				}

				_data[element.ItemType].Add(element);
			}
		}

		private void ForEach(ItemType itemType, Action<TutorialElement> action)
		{
			List<TutorialElement> list;
			if (!_data.TryGetValue(itemType, out list))
				return;

			foreach (var element in list)
			{
				action(element);
			}
		}

		private void ForAll(Action<TutorialElement> action)
		{
			foreach (var kvp in _data)
			{
				foreach (var element in kvp.Value)
				{
					action(element);
				}
			}
		}

		private void SetVisible(TutorialElement element, bool visible)
		{
			if (element == null)
				return;

			element.SetVisible(visible);
		}

		private void SetLocked(TutorialElement element, bool locked)
		{
			if (element == null)
				return;

			element.SetLocked(locked);
		}

		/// <summary>
		/// Only None (-1), ZoomButton (0) and ModelRotator (20) have explicit values; the rest
		/// count up from them. So EMPs is 11, Drones 37 and FCBuy 43, and 12 to 19 are unused.
		/// Inserting a member shifts every later value.
		/// </summary>
		public enum ItemType
		{
			None = -1,

			ZoomButton = 0,
			HealthBar,
			PauseButton,
			CoverButton,
			SwitchWeaponButton,
			MedkitButton,
			ThrowableButton,
			Weapon,
			Fire,
			Knives,
			Frags,
			EMPs,

			// menu stuff

			ModelRotator = 20,
			TCBuy, // buy soloque chest
			SCBuy, // buy milestonerace chest
			ManaBar,
			Fight,
			KnifeButon,
			LawRocketButton,
			StickyButon, // collection of all throwable items

			ChangeCoverForward,
			ChangeCoverLeft,
			ChangeCoverRight,
			HealthManaBarsBackground,

			FindMatch, // online game
			Attack, // online game
			Collect, // online game
			HCBuy, // Highlander
			Base, // tap base for login screen
			
			Drones, // tap Drones button
			Craft, // tap CRAFT button

			Equip, // tap EQUIP button

			SupportDrones, //additional collection/header ui elements
			Upgrade, //tap UPGRADE button
			Info, //tap INFO button
			FCBuy, //buy FireStarter chest (for immortals)
		}
	}
}
