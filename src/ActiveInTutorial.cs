/*
 * An empty Unity component that declares no fields, methods or behaviour of its own.
 */
using Zenmetor.ContractKiller3;

public class ActiveInTutorial : UnityEngine.MonoBehaviour
{
    
}
