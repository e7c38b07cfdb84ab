/*
 * Floats a HUD plate above one DestructibleActor and shows parts of it on request. Awake collects
 * the parts once into a dictionary keyed by PlateType: the four action-button parts are found by
 * component type, and each UnitTagState child is keyed by its own state field. Init binds a host,
 * then resets and initializes every part. Reset unbinds the host. DrawPart and HidePart forward to
 * the part registered for a type.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using System.Linq;

namespace Zenmetor.ContractKiller3.HUD
{
    [RequireComponent(typeof(HUDElementVisibility))]
    public class UnitPlate : WorldPlate
    {
        private const float TAG_UP_SHIFT = 0.6f;

        public HUDElementVisibility Visibility;
        public UnitActionButtonController ActionButtonController;
        public Zenmetor.Actor.DestructibleActor Host { get; private set; }

        private float _collisionRadius;
        private Dictionary<PlateType, UnitPlatePart> _parts = new Dictionary<PlateType, UnitPlatePart>();
        private bool _isPartsRegistered = false;

        protected override void Awake()
        {
            base.Awake();

            _collisionRadius = RefUtils.GetFloat(Env.play.reference, "unit_plate_collision_radius");

            // Both registrations use Dictionary.Add, so each PlateType may be registered once; a
            // UnitTagState whose state repeats another registered type throws ArgumentException.
            RegisterActionButtons();
            RegisterUnitStates();

            // Requests each cached label string from the dynamic font at that label's size, so the
            // glyphs are already in the font texture when the labels first show; inactive children
            // are included.
            gameObject
                .GetComponentsInChildren<LabelTextCacher>(true)
                .ToList()
                .ForEach(cache => 
                    NGUIText.dynamicFont.RequestCharactersInTexture(cache.GetCache(), cache.gameObject.GetComponent<UILabel>().fontSize)
                );
        }

        protected override void OnLateUpdate(bool visible)
        {
            // Zero scale hides the plate while Visibility is still told it is visible.
            if (visible && Utils.IsActorBehindNearObstacle(Host, _collisionRadius))
            {
                transform.localScale = Vector3.zero;
            }

            Visibility.SetVisibility(visible);
        }

        public void Init(Zenmetor.Actor.DestructibleActor host)
        {
            // Host is set before the parts run Init, because parts such as UnitTagState read
            // plate.Host there.
            Host = host;

            ResetAllParts();
            InitAllParts();

            base.Init();
        }

        public override void Reset()
        {
            Host = null;
            ResetAllParts();

            base.Reset();
        }

        public void DrawPart(UnitPlate.PlateType plateType)
        {
            // Throws KeyNotFoundException for a type that no part was registered under.
            _parts[plateType].Show();
        }

        public void HidePart(UnitPlate.PlateType plateType)
        {
            _parts[plateType].Hide();
        }

        private void RegisterActionButtons()
        {
            FindAndRegisterPart(typeof(FragGrenadePlatePart), UnitPlate.PlateType.FragGenade);
            FindAndRegisterPart(typeof(EMPGrenadePlatePart), UnitPlate.PlateType.EMPGrenade);
            FindAndRegisterPart(typeof(StickyGrenadePlatePart), UnitPlate.PlateType.StickyGrenade);
            FindAndRegisterPart(typeof(KnifePlatePart), UnitPlate.PlateType.Knife);
        }

        private void RegisterUnitStates()
        {
            UnitTagState[] states = gameObject.GetComponentsInChildren<UnitTagState>(true);
            for (int i = 0; i < states.Length; ++i)
            {
                states[i].InitialSetup();
                _parts.Add(states[i].state, states[i]);
            }
        }

        private void FindAndRegisterPart(System.Type componentType, PlateType plateType)
        {
            var components = gameObject.GetComponentsInChildren(componentType, true);
            // The first matching child is used; with no match, null is stored under the type.
            var part = components.Length <= 0 ? null : components[0] as UnitPlatePart;
            _parts.Add(plateType, part);
        }

        private void ResetAllParts()
        {
            foreach (UnitPlatePart part in _parts.Values)
            {
                part.Reset();
            }
        }

        private void InitAllParts()
        {
            foreach (UnitPlatePart part in _parts.Values)
            {
                part.Init();
            }
        }

        protected override Vector3? GetWorldPosition()
        {
            // An aim point of (1, 2, 3) gives (1, 2.6, 3); with no host the plate has no position.
            return Host != null ? Host.aimPoint + TAG_UP_SHIFT * Vector3.up : (Vector3?) null;
        }

        public enum PlateType
        {
            Alert,
            Target,
            FragGenade,
            EMPGrenade,
            Knife,
            LawRocket,
            Unit,
            StickyGrenade,
            Shield,
        }
    }
}
