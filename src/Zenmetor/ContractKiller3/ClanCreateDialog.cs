/*
 * Modal dialog for creating a clan, where the player enters a name, a description, level and VP
 * restrictions, and picks a join type. Start configures the inputs from the game rule constants
 * and then calls Refresh. Refresh shows the create or buy button, enables it by name length, and
 * resets restriction fields that the clan rules reject. Update runs Refresh again whenever a
 * restriction field loses focus. OnSubmit checks the price against the player's currency, may ask
 * for confirmation, and then Buy sends the create request behind a wait overlay. The server status
 * either closes the dialog or goes through FailClanCreation to a warning.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
    using Model;

    public class ClanCreateDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Clan/ClanCreateDialog";

        public UIInput ClanNameInput;
        public UIInput ClanDescriptionInput;
        public UIInput LevelInput;
        public UIInput VPInput;
        public UIToggle AnyoneCanJoin;
        public UIToggle InviteOnly;
        public UIToggle ApplicationOnly;

        public UIWidget CreateButton;
        public UIWidget BuyButton;
        public LabelLocalization buyClanCost;
        /// <summary>
        /// Selection state of LevelInput from the previous frame; Update compares it with the
        /// current one to spot the frame when focus leaves the field.
        /// </summary>
        private bool _isLevelInputSelected;
        /// <summary>
        /// Same previous-frame selection state for VPInput.
        /// </summary>
        private bool _isVPInputSelected;

        public ClanCreateDialog() { }

        /// <summary>
        /// Loads the prefab at RESOURCE_PATH through ModalDialog and calls Init before returning
        /// it; the prefab must carry a ClanCreateDialog, because the cast result is used directly.
        /// </summary>
        public static ClanCreateDialog Create()
        {
            ClanCreateDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanCreateDialog;

            dialog.Init();

            return dialog;
        }

        private void Start()
        {
            ClanNameInput.keyboardType = UIInput.KeyboardType.Default;
            ClanNameInput.onValidate = UIUtil.InputValidationClanName;
            ClanNameInput.characterLimit = Env.play.rules.consts.ClanNameLengthMax;
            ClanNameInput.defaultText = Strings.GetString("LID_ENTER_CLAN_NAME");

            ClanDescriptionInput.keyboardType = UIInput.KeyboardType.Default;
            ClanDescriptionInput.onValidate = UIUtil.InputValidationTextUpperCaseLocalizedSafe;
            ClanDescriptionInput.characterLimit = Env.play.rules.consts.ClanDescriptionLengthMax;
            ClanDescriptionInput.defaultText = Strings.GetString("LID_ENTER_CLAN_DESCRIPTION");

            LevelInput.keyboardType = UIInput.KeyboardType.NumberPad;
            LevelInput.validation = UIInput.Validation.Integer;
            // The rule default appears only as placeholder text. An empty field parses to 0 in Buy
            // and is then raised to this same default.
            LevelInput.defaultText = Env.play.rules.consts.ClanDefaultLevelRestriction.ToString();

            VPInput.keyboardType = UIInput.KeyboardType.NumberPad;
            VPInput.validation = UIInput.Validation.Integer;
            VPInput.defaultText = Env.play.rules.consts.ClanDefaultVPRestriction.ToString();

            // Anyone-can-join is the join type selected when the dialog opens.
            UIUtil.SetupJoinTypeToggles(AnyoneCanJoin, InviteOnly, ApplicationOnly, ClanState.JoinType.AnyoneCanJoin);

            // Refresh runs only after every input is configured, so the first button state uses
            // the real limits.
            Refresh();
        }

        /// <summary>
        /// Refresh runs on the one frame in which a restriction field goes from selected to
        /// unselected. A rejected value is therefore corrected when editing ends, not on each
        /// keystroke.
        /// </summary>
        private void Update()
        {
            if (LevelInput != null)
            {
                if (_isLevelInputSelected && !LevelInput.isSelected)
                {
                    Refresh();
                }
                _isLevelInputSelected = LevelInput.isSelected;
            }
            if (VPInput != null)
            {
                if (_isVPInputSelected && !VPInput.isSelected)
                {
                    Refresh();
                }
                _isVPInputSelected = VPInput.isSelected;
            }
        }

        /// <summary>
        /// A price of zero or less skips both the currency check and the confirmation. A positive
        /// price needs enough of the create-clan currency, and NeedHcConfirmDialog decides whether
        /// Buy runs at once or only after OK in a dialog.
        /// </summary>
        public void OnSubmit()
        {
            int price = Env.clan.rules.GetCreateClanPrice();
            string createClanCurrency = Env.play.rules.GetCurrencyRules().GetCreateClanCurrency();

            bool hasEnoughCurrency = (price <= 0 || Env.play.rules.HasEnoughCurrency(createClanCurrency, price));

            if (hasEnoughCurrency)
            {
                if (price > 0
                    && Env.play.NeedHcConfirmDialog(createClanCurrency))
                {
                    StandardDialog.CreateOKCancel(
                        Strings.GetString("LID_HC_CONFIRM_TITLE"),
                        Strings.GetString("LID_HC_CONFIRM_TEXT"),
                        Buy);
                }
                else
                {
                    Buy();
                }
            }
            else
            {
                // Buy is not called here; the player is shown the shortage of that currency
                // instead.
                Env.play.ShowInsufficiencyOf(createClanCurrency, false);
            }
        }

        public void OnNameChanged()
        {
            Refresh();
        }

        public void OnSubmitRestriction()
        {
            Refresh();
        }

        /// <summary>
        /// Reads every input, sends the create request, and handles the status it gets back. The
        /// description is escaped for JSON; the name is sent as typed.
        /// </summary>
        private void Buy()
        {
            string name = ClanNameInput.value;
            string description = Utils.ToEscapedForJSON(ClanDescriptionInput.value);
            ClanState.JoinType joinType = UIUtil.GetJoinTypeFromToggles(AnyoneCanJoin, InviteOnly, ApplicationOnly);

            // TryParse leaves 0 for an empty or non-numeric field, and Mathf.Max raises it to the
            // rule default. For example, an empty field with a default of 5 sends 5, and a typed
            // 12 sends 12.
            int levelRestriction = 0;
            int.TryParse(LevelInput.value, out levelRestriction);
            levelRestriction = Mathf.Max(Env.play.rules.consts.ClanDefaultLevelRestriction, levelRestriction);

            // The VP restriction gets the same floor at the rule's default VP restriction.
            long vpRestriction = 0;
            long.TryParse(VPInput.value, out vpRestriction);
            vpRestriction = Mathf.Max(Env.play.rules.consts.ClanDefaultVPRestriction, (int)vpRestriction);

            // This dialog offers no logo choice, so an empty logo string is sent.
            string logo = string.Empty;

            // The auto resolver and the wait overlay stay off until the callback runs, and they
            // are restored first for every status.
            Env.netflow.DisableAutoResolver();

            DialogWait.ShowModal();
            Env.clan.CreateClan(name, description, logo, joinType, levelRestriction, vpRestriction,
                (Cmd_createClan.Status status) =>
                {
                    DialogWait.HideModal();
                    Env.netflow.EnableAutoResolver();

                    if (status != Cmd_createClan.Status.Success)
                    {
                        FailClanCreation(status);
                    }
                    else
                    {
                        // On success the saved clan event rank is reset to 0, the success dialog
                        // and the analytics event fire, listeners hear that the clan changed, and
                        // the dialog closes.
                        Analytics.Calculator.SaveClanEventRank(0);
                        ClanUIWarningsFlow.ShowSuccessDialog(ClanUIWarningsFlow.WARNING_TYPES.CLAN_WAS_SUCCESSFULLY_CREATED);
                        Env.gameAnalytics.clanAnalytics.ClanCreated();
                        GameMessenger.Get<MessageClanChanged>().Send();
                        Destroy();
                    }
                    // Leaderboards are synced after both success and failure.
                    Env.play.SyncLeaderboards(delegate(List<LeaderboardInfo> l) { Env.leaderboards.UpdateLeaderboards(l); });
                });
        }

        /// <summary>
        /// Recomputes which button is visible and whether it is enabled, and corrects the
        /// restriction fields. It is called from Start, Update, OnNameChanged and
        /// OnSubmitRestriction.
        /// </summary>
        private void Refresh()
        {
            // Name
            bool isNameValid = true;
            // Only the minimum length is checked here; the maximum comes from the characterLimit
            // set in Start.
            if (ClanNameInput.value.Length < Env.play.rules.consts.ClanNameLengthMin)
            {
                isNameValid = false;
            }

            // Buy
            int createClanPrice = Env.clan.rules.GetCreateClanPrice();
            // Exactly one button is shown: Create when creating is free, Buy with the price label
            // when it costs something.
            CreateButton.gameObject.SetActive(createClanPrice <= 0);
            BuyButton.gameObject.SetActive(createClanPrice > 0);
            buyClanCost.nonLocalizedText = createClanPrice.ToString();
            UIUtil.SetUIButtonState(CreateButton.gameObject,
                isNameValid ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
            // Turning off the collider blocks clicks; the Disabled state above only changes how
            // the button looks.
            CreateButton.collider.enabled = isNameValid;

            UIUtil.SetUIButtonState(BuyButton.gameObject,
                isNameValid ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled);
            BuyButton.collider.enabled = isNameValid;

            // Restrictions
            // Level
            int levelRestriction = 0;
            int.TryParse(LevelInput.value, out levelRestriction);
            // A value the rules reject is cleared when it parsed to zero or less, which includes
            // non-numeric text. Any other rejected value is replaced by the rule default.
            if (!Env.clan.rules.IsAvailableValueLevelRestriction(levelRestriction))
            {
                LevelInput.value = levelRestriction <= 0
                                       ? string.Empty
                                       : Env.play.rules.consts.ClanDefaultLevelRestriction.ToString();
            }

            // VP
            long vpRestriction = 0;
            long.TryParse(VPInput.value, out vpRestriction);
            // The VP field is corrected the same way, against the VP rule and default.
            if (!Env.clan.rules.IsAvailableValueVPRestriction(vpRestriction))
            {
                VPInput.value = vpRestriction <= 0
                                    ? string.Empty
                                    : Env.play.rules.consts.ClanDefaultVPRestriction.ToString();
            }
        }

        /// <summary>
        /// Maps each failure status to its warning dialog; any status not listed here shows nothing
        /// and leaves the dialog open.
        /// </summary>
        private void FailClanCreation(Cmd_createClan.Status status)
        {
            switch (status)
            {
                // Already being in a clan updates local state much like a success: the rank is
                // reset, the clan-changed message is sent and the dialog closes, but a warning is
                // shown instead of the success dialog.
                case Cmd_createClan.Status.haveAClanAlready:
                    {
                        Analytics.Calculator.SaveClanEventRank(0);
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.YOU_ALREADY_HAVE_CLAN);
                    GameMessenger.Get<MessageClanChanged>().Send();
                    Destroy();
                    }
                    break;

                case Cmd_createClan.Status.ClanNameExist:
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CREATE_CLAN_ERROR_NAME_EXIST);
                    break;

                case Cmd_createClan.Status.InvalidName:
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_NAME);
                    break;

                case Cmd_createClan.Status.InvalidDescription:
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_DESCRIPTION);
                    break;

                // Both restriction statuses share one warning.
                case Cmd_createClan.Status.InvalidLevelRestriction:
                case Cmd_createClan.Status.InvalidVPRestriction:
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CREATE_CLAN_ERROR_INVALID_RESTRICTIONS);
                    break;

                case Cmd_createClan.Status.notEnoughCurrency:
                    ClanUIWarningsFlow.ShowWarningDialog(ClanUIWarningsFlow.WARNING_TYPES.CREATE_CLAN_ERROR_NOT_ENOUGH_CURRENCY);
                    break;
            }
        }
    }
}
