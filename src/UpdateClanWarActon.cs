/*
 * Unity component with empty Start and Update; it does nothing.
 */
using Zenmetor.ContractKiller3.Game.Server;
using zenmetor.Telbeto;
using UnityEngine;

public class UpdateClanWarActon : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
