/*
 * Button bound to one cheat. Its label shows the cheat's current text, and a tap applies the
 * cheat, then refreshes the label to show the new state.
 */
namespace Zenmetor.ContractKiller3
{
    public class UniversalCheatButton : ModalDialogContent
    {
        public const string RESOURCE_PATH = "GUI/Cheats/Prefabs/UniversalCheatButton";

        public LabelLocalization Label;

        private UniversalCheatsDialog.Cheat _cheat;

        public void Init(UniversalCheatsDialog.Cheat cheat)
        {
            _cheat = cheat;
            Refresh();
        }

        private void Refresh()
        {
            // Without a cheat, the label reads EMPTY and a tap only refreshes it.
            Label.nonLocalizedText = _cheat == null
                ? "EMPTY"
                : _cheat.GetText.Invoke();
        }

        public void OnTapped()
        {
            if (_cheat != null)
            {
                _cheat.Apply.Invoke();
            }
            Refresh();
        }
    }
}
