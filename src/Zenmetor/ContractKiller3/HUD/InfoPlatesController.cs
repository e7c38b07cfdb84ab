using Zenmetor.ContractKiller3.Model;

using System.Linq;
using System.Collections.Generic;

using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Keeps a fixed pool of ten info plates created once in Awake. Add messages take a free plate,
	/// remove messages return it, and a HUD reset or the start of the final sequence returns every
	/// active plate. Each plate is in exactly one of the free stack or the active set.
	/// </summary>
	public class InfoPlatesController : MonoBehaviour, MessageHUDReset.ISubscriber, MessageInfoPlateAdd.ISubscriber, MessageInfoPlateRemove.ISubscriber, MessageFinalSequence.ISubscriber
	{
		private const int MAX_PLATES = 10;
		private const string PLATE_PREFAB_PATH = "GUI/HUD/Prefabs/InfoPlate";

		Stack<InfoPlate> _freePlates = new Stack<InfoPlate>(MAX_PLATES);
		HashSet<InfoPlate> _activePlates = new HashSet<InfoPlate>();

		void Awake()
		{
			Transform hudRoot = NGUITools.FindInParents<UIRoot>(gameObject).transform;
			var prefab = Utils.Load(PLATE_PREFAB_PATH);

			for (int i = 0; i < MAX_PLATES; ++i)
			{
				// The prefab is loaded once and cloned MAX_PLATES times under the HUD's UIRoot.
				_freePlates.Push(InstantiatePlate(prefab, hudRoot));
			}

			SubscribeToEvents();
		}

		void OnDestroy()
		{
			UnsubscribeFromEvents();
		}

		InfoPlate InstantiatePlate(Object prefab, Transform hudRoot)
		{
			var go = Utils.Instantiate(prefab);
			Utils.PlaceUnderAndApplyLayer(go, hudRoot);
			var plate = go.GetComponent<InfoPlate>();
			plate.Reset();
			return plate;
		}

		InfoPlate AddPlate(Vector3 worldPosition, string info, Color color)
		{
			// When all ten plates are in use, the request is dropped and null is returned.
			if (_freePlates.Count == 0) 
				return null;

			var plate = _freePlates.Pop();
			plate.Init(worldPosition, info, color);
			_activePlates.Add(plate);
			return plate;
		}

		void ReleasePlate(InfoPlate plate)
		{
			plate.Reset();
			_freePlates.Push(plate);
			_activePlates.Remove(plate);
		}

		void ReleaseAllPlates()
		{
			// The set is copied first because ReleasePlate removes from _activePlates while the
			// loop runs.
			foreach (var plate in _activePlates.ToList())
			{
				ReleasePlate(plate);
			}
		}

		void SubscribeToEvents()
		{
			GameMessenger.Get<MessageInfoPlateAdd>().Subscribe(this);
			GameMessenger.Get<MessageInfoPlateRemove>().Subscribe(this);

			GameMessenger.Get<MessageHUDReset>().Subscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
		}


		void UnsubscribeFromEvents()
		{
			GameMessenger.Get<MessageInfoPlateAdd>().Unsubscribe(this);
			GameMessenger.Get<MessageInfoPlateRemove>().Unsubscribe(this);

			GameMessenger.Get<MessageHUDReset>().Unsubscribe(this);
			GameMessenger.Get<MessageFinalSequence>().Unsubscribe(this);
		}

		// *** Handle Messages ***

		public void OnInfoPlateAdd(Vector3 worldPos, string info, Color color)
		{
			AddPlate(worldPos, info, color);
		}

		public void OnInfoPlateRemove(InfoPlate plate)
		{
			// Only active plates are released, so a second remove message for the same plate
			// cannot push it onto the free stack twice.
			if (_activePlates.Contains(plate))
			{
				ReleasePlate(plate);
			}
		}


		public void OnHUDReset()
		{
			ReleaseAllPlates();
		}

		public void OnFinalSequence(MessageFinalSequence.Type messageType)
		{
			if (messageType == MessageFinalSequence.Type.Started)
			{
				ReleaseAllPlates();
			}
		}
	}
}
