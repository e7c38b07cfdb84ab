using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    // Обертка для работы с чит-меню
    public class CheatsHandler : MonoBehaviour
    {
        /// <summary>
        /// Entry points that currently do nothing.
        /// </summary>
        public void ShowMenuCheats()
        {
        }

        public void ShowHUDCheats()
        {
        }
    }
}
