using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Property;

/// <summary>
/// Empty component with no behaviour of its own.
/// </summary>
public class ActiveInTutorial : UnityEngine.MonoBehaviour
{
    
}
