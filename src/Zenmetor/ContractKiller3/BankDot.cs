/*
 * Bank page indicator dot: a ProgressDot over Transform with no added behaviour.
 */
using UnityEngine;
using NGUIControlsLibrary;

namespace Zenmetor.ContractKiller3
{
    public class BankDot : ProgressDot<Transform> 
    {

    }
}
