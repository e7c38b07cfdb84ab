/*
 * Shows a modal clan contribution level-up dialog from its prefab and closes it when the player
 * taps next.
 */
namespace Zenmetor.ContractKiller3
{
    using UnityEngine;

    public class ClanContributionLevelUp : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanContributionLevelUp";

        public LabelLocalization Title;
        public LabelLocalization Message;
        public GameObject TextContent;
        public GameObject ImageContent;
        public UITexture Image;
        public GameObject LoadingIndicator;
        public UIWidget line;

        public void OnNextTap()
        {
            Destroy();
        }

        public static ClanContributionLevelUp Create()
        {
            // Init runs on the instance taken from the prefab; the labels and image are left as
            // the prefab sets them.
            ClanContributionLevelUp _this = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanContributionLevelUp;
            _this.Init();

            return _this;
        }
    }
}
