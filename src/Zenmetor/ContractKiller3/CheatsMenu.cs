namespace Zenmetor.ContractKiller3
{
    // Базовый класс чит-меню
    public class CheatsMenu : ModalDialogContent
    {
    }
}
