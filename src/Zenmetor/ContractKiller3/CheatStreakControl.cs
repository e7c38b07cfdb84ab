/*
 * Empty behaviour component with no fields or methods of its own.
 */
namespace Zenmetor.ContractKiller3
{
    public class CheatStreakControl : UnityEngine.MonoBehaviour
    {
    }
}
