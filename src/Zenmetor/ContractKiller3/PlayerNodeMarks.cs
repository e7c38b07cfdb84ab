using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks the nodes the player can go to from the node reached: one PlayerNodeMark for each
	/// link, shown when a node change finishes and hidden when the next one starts.
	/// </summary>
	public class PlayerNodeMarks : MonoBehaviour, Message.ISubscriber,
		MessagePlayerNodeChangeStarted.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
	{
		private const string MARK_PREFAB_PATH = "Units/Prefabs/PlayerNodeMark";

		private Object _prefab;
		private List<PlayerNodeMark> _marks = new List<PlayerNodeMark>();

		public static PlayerNodeMarks Create(GameObject parent)
		{
			return parent.AddComponent<PlayerNodeMarks>();
		}

		private void Awake()
		{
			_prefab = Resources.Load(MARK_PREFAB_PATH);
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			_marks.Clear();
		}

		public void OnPlayerNodeChangeStarted(PlayerNode node)
		{
			foreach (var mark in _marks)
				mark.Clear();
		}

		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			if (node == null || _prefab == null)
				return;
			int count = 0;
			foreach (var link in node.Links)
			{
				var linked = link.LinkedNode as PlayerNode;
				if (linked == null || !linked.IsVisible)
					continue;
				PlayerNodeMark mark = GetMark(count++);
				mark.Setup(linked);
				mark.SetState(PlayerNodeMark.CoverState.Safe);
			}
		}

		/// <summary>
		/// The marks are kept and reused; a new one is made only when more links are shown than
		/// before.
		/// </summary>
		private PlayerNodeMark GetMark(int index)
		{
			if (index < _marks.Count)
				return _marks[index];
			var instance = Instantiate(_prefab) as GameObject;
			var mark = instance.GetComponent<PlayerNodeMark>();
			if (mark == null)
				mark = instance.AddComponent<PlayerNodeMark>();
			_marks.Add(mark);
			return mark;
		}
	}
}
