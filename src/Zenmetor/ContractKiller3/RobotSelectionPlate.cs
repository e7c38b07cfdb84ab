/*
 * List plate for one robot, showing its power, tier stars, selected or default colouring and icon,
 * all read from an IModel. Taps on the plate or its equip button go to IModel.Equip. Init binds
 * the robot id and model and refreshes; Refresh can be called again to redraw after the model
 * changes.
 */
using UnityEngine;
using Zenmetor.AOps;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
    public class RobotSelectionPlate : UIElement
    {
        public interface IModel {
            string GetRobotName(InternedString robotId);
            long GetRobotPower(InternedString robotId);
            float GetRobotTier(InternedString robotId);
            IFunc<GameObject> GetRobotIcon(InternedString robotId);
            bool IsRobotSelected(InternedString robotId);
            void Equip(InternedString robotId);
        }

        public enum Status {
            Default,
            Selected
        }
        
        public Status status;
        public ColorizableElements colors;
        public UIEventTrigger events;
        public LabelLocalization power;
        public ItemStarsPlate stars;
        public UIEventTrigger equipButton;
        public GameObjectFromBundles icon;

        IModel _model;
        InternedString _robotId;
        /// <summary>
        /// Set once the icon has loaded, so later refreshes skip reloading it; Init clears it so a
        /// rebound plate loads its new robot's icon.
        /// </summary>
        bool _iconCached;

        public static RobotSelectionPlate Create(Transform parent) {
            return CreateNGUI<RobotSelectionPlate>("GUI/Menu/Prefabs/RobotSlotPlate", parent);
        }

        void Awake() {
            // Both triggers route to OnEquip, which ignores taps until a model is bound.
            events.onClick.Add(new EventDelegate(OnEquip));
            equipButton.onClick.Add(new EventDelegate(OnEquip));
        }

        public void Init(InternedString robotId, IModel model) {
            _model = model;
            _robotId = robotId;
            _iconCached = false;
            Refresh();
        }

        public void OnEquip() {
            if (_model == null)
                return;

            _model.Equip(_robotId);
        }

        [ContextMenu("Refresh")]
        public void Refresh() {
            status = _model.IsRobotSelected(_robotId) ? Status.Selected : Status.Default;
            // The status value picks the colour variant in group 0: Default 0, Selected 1.
            colors.ApplyColor(0, (int)status, 0, true);
            power.nonLocalizedText = _model.GetRobotPower(_robotId).ToShortString();
            stars.SetCount(_model.GetRobotTier(_robotId));

            if (!_iconCached)
            {
                icon.Init(_model.GetRobotIcon(_robotId));
                _iconCached = true;
            }
        }
    }
}
