/*
 * Keeps a fixed pool of UnitPlate instances and lends one to each actor that has a part to show.
 * Awake instantiates and resets all plates under the UI root, and only then subscribes to
 * messages. A visible part update pops a free plate for an actor that has none. Removal and HUD
 * reset return plates to the stack, while hiding a part never releases a plate. The final-sequence
 * message switches off all lent plates and blocks part updates until the clear-after-cutscene
 * message turns them back on.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;


namespace Zenmetor.ContractKiller3.HUD
{
    public class UnitPlatesController : MonoBehaviour,
                                         MessageUnitPlateRemove.ISubscriber      /// request to release UnitPlate for destroyed unit
                                        , MessageUnitPlatePart.ISubscriber       /// request to update active part on plate
                                        , MessageHUDReset.ISubscriber
                                        , MessageFinalSequence.ISubscriber
                                        , MessageClearAfterCutscene.ISubscriber
    {
        /// <summary>
        /// Pool size: Stack.Pop in AssignPlate throws InvalidOperationException when a 31st actor
        /// needs a plate while 30 are lent.
        /// </summary>
        private const int MAX_PLATES = 30;
        private const string PLATE_PREFAB_PATH = "GUI/HUD/Prefabs/UnitPlate";

        private bool _isActive = true;

        private Stack<UnitPlate> _freePlates = new Stack<UnitPlate>(MAX_PLATES);
        private Dictionary<DestructibleActor, UnitPlate> _activePlates = new Dictionary<DestructibleActor, UnitPlate>();

        void Awake()
        {
            Transform hudRoot = NGUITools.FindInParents<UIRoot>(gameObject).transform;
            Object prefab = Utils.Load(PLATE_PREFAB_PATH);

            for (int i = 0; i < MAX_PLATES; ++i)
            {
                UnitPlate freePlate = InstantiatePlate(prefab, hudRoot);
                _freePlates.Push(freePlate);
            }

            SubscribeToEvents();
        }

        void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        private UnitPlate InstantiatePlate(Object prefab, Transform hudRoot)
        {
            GameObject plateObject = Utils.Instantiate(prefab);
            Utils.PlaceUnderAndApplyLayer(plateObject, hudRoot);

            UnitPlate plate = plateObject.GetComponent<UnitPlate>();
            // A reset plate has no host, so it reports no world position until Init.
            plate.Reset();

            return plate;
        }

        private UnitPlate AssignPlate(DestructibleActor actor)
        {
            UnitPlate plateToAssign = _freePlates.Pop();
            plateToAssign.Init(actor);
            // Add throws if the actor already has a plate; OnUnitPlatePartUpdated calls this only
            // after TryGetValue found none.
            _activePlates.Add(actor, plateToAssign);
            return plateToAssign;
        }

        private void ReleasePlate(DestructibleActor actor)
        {
            UnitPlate plateToRelease = _activePlates[actor];
            // The plate is reset before it returns to the stack, so the next AssignPlate starts
            // with no host and reset parts.
            plateToRelease.Reset();
            _freePlates.Push(plateToRelease);
            _activePlates.Remove(actor);
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageUnitPlateRemove>().Subscribe(this);
            GameMessenger.Get<MessageUnitPlatePart>().Subscribe(this);
            GameMessenger.Get<MessageHUDReset>().Subscribe(this);
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
            GameMessenger.Get<MessageClearAfterCutscene>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnUnitPlatePartUpdated(UnitPlate.PlateType plateType, bool visible, DestructibleActor actor)
        {
            // Part updates are dropped between the final sequence and the clear-after-cutscene
            // message; removals and HUD resets are still processed.
            if (!_isActive)
            {
                return;
            }

            UnitPlate plate = null;
            // On a miss, TryGetValue leaves plate null.
            _activePlates.TryGetValue(actor, out plate);

            if (visible)
            {
                if (plate == null)
                {
                    plate = AssignPlate(actor);
                }
                plate.DrawPart(plateType);
            }
            else if (plate != null)
            {
                // A hide for an actor with no plate is ignored; no plate is assigned just to hide
                // a part.
                plate.HidePart(plateType);
            }
        }

        public void OnFinalSequence(MessageFinalSequence.Type state)
        {
            if (state == MessageFinalSequence.Type.Started)
            {
                _isActive = false;
                // The plates stay lent to their actors; only their GameObjects are switched off.
                foreach (var plate in _activePlates)
                {
                    plate.Value.gameObject.SetActive(false);
                }
            }
        }

        public void OnClearAfterCutscene()
        {
            _isActive = true;
            foreach (var plate in _activePlates)
            {
                plate.Value.gameObject.SetActive(true);
            }
        }

        public void OnUnitPlateRemove(DestructibleActor actor)
        {
            // A removal for an actor without a plate does nothing, so a repeated removal is
            // ignored.
            if (_activePlates.ContainsKey(actor))
            {
                ReleasePlate(actor);
            }
        }

        public void OnHUDReset()
        {
            // Keys are copied first because ReleasePlate removes entries, and changing a
            // dictionary while enumerating it throws.
            foreach (DestructibleActor actor in new List<DestructibleActor>(_activePlates.Keys))
            {
                ReleasePlate(actor);
            }
        }

    }
}
