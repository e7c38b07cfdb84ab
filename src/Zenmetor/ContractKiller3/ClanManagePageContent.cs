/*
 * Lets a clan manager edit the clan description, join type and minimum level and VP requirements,
 * set the message of the day, list join requests, disband the clan and open the war scheduling
 * panel. On the first Update after each enable, Init loads a ClanState snapshot into the widgets
 * and subscribes Refresh to clan base state updates; OnDisable clears the active flag and
 * unsubscribes, so every re-enable reloads from current state. Refresh enables the submit button
 * only while IsDirty finds the normalized inputs differ from that snapshot. The level and VP
 * fields are checked against the clan rules when they lose focus, which Update detects by polling,
 * or when their input is submitted; rejected values revert to the snapshot.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using EventType = Zenmetor.ContractKiller3.Model.EventType;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class ClanManagePageContent : MonoBehaviour
    {
        public UIWidget DisbandButton;
        public UIWidget SubmitButton;
        public UIInput ClanDescriptionInput;
        public UIInput LevelInput;
        public UIInput VPInput;
        public UIToggle AnyoneCanJoin;
        public UIToggle InviteOnly;
        public UIToggle ApplicationOnly;
        public LabelLocalization ClanNameLabel;
        public LabelLocalization MembersCount;
        public LabelLocalization MembersCountMax;

        public ClanWarSchedulingPanel warSchedulingPanel;
        public GameObject warSchedulingButton;


        /// <summary>
        /// Snapshot taken in Init. It is the baseline for IsDirty, the source of the values
        /// CheckRestrictions restores and the placeholder for the message of the day. It is
        /// reloaded after a successful submit.
        /// </summary>
        ClanState _clanState;
        /// <summary>
        /// Stays false until the first Update after enable has run Init, so toggle callbacks raised
        /// while Init sets up the toggles are ignored.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Holds the previous frame's selection state for each numeric field, so Update can detect
        /// the frame on which the field loses focus.
        /// </summary>
        private bool _isLevelInputSelected;
        private bool _isVPInputSelected;

        // Use this for initialization
        void Start ()
        {
            // Any toggle change re-runs Refresh so the submit button tracks the join type. These
            // listeners are added once and are not removed in OnDisable.
            AnyoneCanJoin.onChange.Add(new EventDelegate(OnAnyInputChanged));
            InviteOnly.onChange.Add(new EventDelegate(OnAnyInputChanged));
            ApplicationOnly.onChange.Add(new EventDelegate(OnAnyInputChanged));
        }

        void OnDisable()
        {
            _isActive = false;
            Env.clan.clanBaseStateUpdated -= this.Refresh;
        }

        // Update is called once per frame
        void Update()
        {
            if (!_isActive)
            {
                // Init runs before _isActive is set, so OnAnyInputChanged returns early for the
                // toggle changes it causes; Init ends with its own Refresh.
                Init();
                _isActive = true;
                Env.clan.clanBaseStateUpdated += this.Refresh;
                return;
            }

            if (LevelInput != null)
            {
                // Falling edge: the field was selected last frame and is not now, so the check
                // runs once per loss of focus.
                if (_isLevelInputSelected && !LevelInput.isSelected)
                {
                    CheckRestrictions();
                }
                _isLevelInputSelected = LevelInput.isSelected;
            }

            if (VPInput != null)
            {
                if (_isVPInputSelected && !VPInput.isSelected)
                {
                    CheckRestrictions();
                }
                _isVPInputSelected = VPInput.isSelected;
            }
        }

        #region Events
        public void OnMessageOfTheDayTapped()
        {
            CommonInputDialog.Create(Strings.GetString("LID_ENTER_MESSAGE_OF_THE_DAY_TITLE"),
                Strings.GetString("LID_ENTER_MESSAGE_OF_THE_DAY_TEXT"),
                (input) =>
                    {
                        input.label.overflowMethod = UILabel.Overflow.ClampContent;
                        input.keyboardType = UIInput.KeyboardType.Default;
                        input.onValidate = UIUtil.InputValidationTextUpperCaseSafe;
                        input.characterLimit = Env.play.rules.consts.ClanMessageOfTheDayLengthMax;
                        // The placeholder shows the current announcement when there is one,
                        // otherwise a localized prompt.
                        input.defaultText = string.IsNullOrEmpty(_clanState.ann) ? Strings.GetString("LID_ENTER_MESSAGE_OF_THE_DAY") : _clanState.ann;
                    },
            (message) => 
                {
                    // The modal wait dialog stays up and the auto resolver stays off until the
                    // completion callback restores both.
                    DialogWait.ShowModal();
                    Env.netflow.DisableAutoResolver();
                    Env.clan.SetClanMessageOfTheDay(message, () => 
                        {
                            DialogWait.HideModal();
                            Env.netflow.EnableAutoResolver();
                        }
                    );
                }, true);
        }

        public void OnSumbitChangesTapped()
        {
            // The description is escaped for JSON before it is sent.
            var description = Utils.ToEscapedForJSON(ClanDescriptionInput.value);
            var type = UIUtil.GetJoinTypeFromToggles(AnyoneCanJoin, InviteOnly, ApplicationOnly);
            var level = 0;
            // A failed parse leaves 0, which Max raises to the default restriction. For example,
            // an empty field with a default of 1 submits 1.
            int.TryParse(LevelInput.value, out level);
            level = Mathf.Max(Env.play.rules.consts.ClanDefaultLevelRestriction, level);

            long vp = 0;
            long.TryParse(VPInput.value, out vp);
            // Mathf.Max has no long overload, so vp goes through int. A value outside the int
            // range is changed by the cast before the comparison.
            vp = Mathf.Max(Env.play.rules.consts.ClanDefaultVPRestriction, (int)vp);

            Env.netflow.DisableAutoResolver();
            DialogWait.ShowModal();

            Env.clan.SetClanAttributes(description, type, level, vp, () =>
                    {
                        DialogWait.HideModal();
                        Env.netflow.EnableAutoResolver();
                        // Reloading the state makes the submitted values the new baseline, which
                        // disables the submit button again.
                        Init();
                    }
            );
        }

        public void OnDisbandClanTapped()
        {
            Env.clan.DisbandClan(null);
        }

        public void OnClanRequestsTapped()
        {
            Env.netflow.DisableAutoResolver();
            DialogWait.ShowModal();

            Env.clan.GetJoinRequests((requests) =>
                {
                    DialogWait.HideModal();
                    // An empty request list shows a warning instead of the requests dialog.
                    if (requests.Count() > 0)
                    {
                        ClanRequestsDialog.CreateRequestsDialog(requests);
                    }
                    else
                    {
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_HAVENT_REQUESTS_TO_JOIN_THE_CLAN);
                    }

                    // The auto resolver is re-enabled in both the success and the failure
                    // callback.
                    Env.netflow.EnableAutoResolver();
                },
                () =>
                    {
                        DialogWait.HideModal();
                        ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_CANT_GET_REQUESTS_TO_JOIN_THE_CLAN);
                        Env.netflow.EnableAutoResolver();
                    });
        }

        public void OnAnyInputChanged()
        {
            if (!_isActive)
                return;

            Refresh();
        }

        public void OnSubmitInputRestriction()
        {
            CheckRestrictions();
        }

        public void OnClanWarScheduleTapped()
        {
            // Works as a toggle; Init(true) runs only when the panel is opened.
            if(warSchedulingPanel.gameObject.activeSelf)
            {
                warSchedulingPanel.gameObject.SetActive(false);
            }
            else
            {
                warSchedulingPanel.gameObject.SetActive(true);
                warSchedulingPanel.Init(true);
            }
        }



        #endregion

        private void Init()
        {
            _clanState = Env.clan.rules.GetClanState();

            ClanNameLabel.nonLocalizedText = Strings.GetStringFormat("LID_CLAN_WITH_NAME", _clanState.name);

            MembersCount.nonLocalizedText = _clanState.members_count.ToString();
            // Produces the maximum half of a "count/max" display, for example "/50" next to the
            // members count.
            MembersCountMax.nonLocalizedText = "/"+Env.play.rules.consts.ClanMembersCountMax;

            ClanDescriptionInput.keyboardType = UIInput.KeyboardType.Default;
            ClanDescriptionInput.onValidate = UIUtil.InputValidationTextUpperCaseLocalizedSafe;
            ClanDescriptionInput.characterLimit = Env.play.rules.consts.ClanDescriptionLengthMax;
            ClanDescriptionInput.defaultText = Strings.GetString("LID_ENTER_CLAN_DESCRIPTION");
            ClanDescriptionInput.value = _clanState.desc;

            LevelInput.keyboardType = UIInput.KeyboardType.NumberPad;
            LevelInput.validation = UIInput.Validation.Integer;
            LevelInput.value = _clanState.min_level.ToString();
            // The placeholder shows the default restriction, the same value that submit and
            // IsDirty use for an empty field.
            LevelInput.defaultText = Env.play.rules.consts.ClanDefaultLevelRestriction.ToString();
            LevelInput.UpdateLabel();

            VPInput.keyboardType = UIInput.KeyboardType.NumberPad;
            VPInput.validation = UIInput.Validation.Integer;
            VPInput.value = _clanState.min_vp.ToString();
            VPInput.defaultText = Env.play.rules.consts.ClanDefaultVPRestriction.ToString();
            VPInput.UpdateLabel();

            UIUtil.SetupJoinTypeToggles(AnyoneCanJoin, InviteOnly, ApplicationOnly, _clanState.join_type);

            // The scheduling panel is closed on every Init, including the one after a submit.
            warSchedulingPanel.gameObject.SetActive(false);

            Refresh();
        }

        private void Refresh()
        {
            var dirty = IsDirty();
            UIUtil.SetUIButtonState(SubmitButton.gameObject, dirty ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
            // The collider is switched together with the visual state, so a greyed button cannot
            // be tapped.
            SubmitButton.collider.enabled = dirty;

            var ev = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(EventType.ClanWarsSeasonEvent);
            // The scheduling button is shown only when a current clan wars season event reference
            // exists and the rules report an active season.
            var active = ev != null && Env.clan.rules.HasActiveClanSeason();
            warSchedulingButton.SetActive(active);
        }

        /// <summary>
        /// Normalizes level and VP exactly as OnSumbitChangesTapped does, so the comparison matches
        /// what would be sent. For example, with min_level 5, a default of 1 and the field set to
        /// "3", level is 3, which is not 5, so the state is dirty.
        /// </summary>
        private bool IsDirty()
        {
            var level = 0;
            int.TryParse(LevelInput.value, out level);
            level = Mathf.Max(Env.play.rules.consts.ClanDefaultLevelRestriction, level);

            long vp = 0;
            long.TryParse(VPInput.value, out vp);
            vp = Mathf.Max(Env.play.rules.consts.ClanDefaultVPRestriction, (int)vp);

            bool changed = false;
            // An empty description never counts as a change, so clearing the description alone
            // does not enable submit.
            changed |= (!string.IsNullOrEmpty(ClanDescriptionInput.value) && ClanDescriptionInput.value != _clanState.desc);
            changed |= (level != _clanState.min_level);
            changed |= (vp != _clanState.min_vp);
            changed |= (_clanState.join_type != UIUtil.GetJoinTypeFromToggles(AnyoneCanJoin, InviteOnly, ApplicationOnly));
            return changed;
        }

        /// <summary>
        /// Unlike IsDirty, this does not raise values to the defaults. A failed parse passes 0 to
        /// the rules, and any rejected value is replaced by the snapshot's value before Refresh.
        /// </summary>
        private void CheckRestrictions()
        {
            var level = 0;
            int.TryParse(LevelInput.value, out level);

            if(!Env.clan.rules.IsAvailableValueLevelRestriction(level))
            {
                LevelInput.value = _clanState.min_level.ToString();
            }

            long vp = 0;
            long.TryParse(VPInput.value, out vp);
            
            if(!Env.clan.rules.IsAvailableValueVPRestriction(vp))
            {
                VPInput.value = _clanState.min_vp.ToString();
            }

            Refresh();
        }
    }
}
