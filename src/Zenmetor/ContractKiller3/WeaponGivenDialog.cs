/*
 * Builds the weapon-given modal from its prefab resource and fills its title with the text found
 * for the weapon's name id. On the accept tap it raises OnAccept and then destroys the dialog.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Modal telling the player which weapon the tutorial gave; the accept button calls OnAccept.
    /// </summary>
    public class WeaponGivenDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/WeaponGivenDialog";

        public LabelLocalization weaponTitle;

        public System.Action OnAccept;

        public static WeaponGivenDialog Create(string weaponId)
        {
            WeaponGivenDialog _this = ModalDialog.CreateFrom(RESOURCE_PATH) as WeaponGivenDialog;

            _this.weaponTitle.nonLocalizedText = Strings.GetString(Env.play.reference.Get<PlayerWeaponRef>(weaponId).lid);

            _this.Init();
            return _this;
        }

        public void OnAcceptTapped()
        {
            // OnAccept runs before Destroy, so its handlers still see the dialog alive.
            LangUtils.InvokeEvent(OnAccept);

            Destroy();
        }
    }
}
