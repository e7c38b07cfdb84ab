/*
 * Modal dialog content type that declares no members of its own.
 */
namespace Zenmetor.ContractKiller3
{
    public class CheatsMissionsDialog : ModalDialogContent
    {
    }
}
