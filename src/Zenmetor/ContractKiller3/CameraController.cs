/*
 * Declares an empty abstract MonoBehaviour base with no members.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public abstract class CameraController : MonoBehaviour
    {
    }
}
