/*
 * Plays the sit-down sound on entry and waits for the protagonist's travel to finish. The arrival
 * callback then marks the state ready to switch and queues PlayerStateThirdPerson.
 */
using System;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
    public class PlayerStateArriveToCover : PlayerState, PlayerStateProperty.IMoving
    {   
        private bool _stateComplete;
        
        protected override void OnEnter(PlayerState prevState)
        {
            base.OnEnter(prevState);
            _stateComplete = false;
            
            GetPlayerController().PlaySound(PlayerSounds.Sound.SitDown);
            GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent += ProcessArrival;
        }

        protected override void OnExit()
        {
            // The null checks let this run from OnDestroy after the controller or protagonist is
            // gone. Exiting also re-enables the protagonist's TransparencyController if one is
            // attached.
            if (GetPlayerController() != null && GetPlayerController().Protagonist != null)
            {
                TransparencyController transparency = GetPlayerController().Protagonist.GetComponent<TransparencyController>();
                if (transparency != null)
                {
                    transparency.enabled = true;
                }

                GetPlayerController().Protagonist.travelingBehaviour.travelFinishedEvent -= ProcessArrival;
            }
            base.OnExit();
        }

        public override bool IsStateReadyToSwitch()
        {
            // Until travel finishes, this holds the machine in this state even when a switch is
            // queued.
            return _stateComplete;
        }

        protected override void OnDestroy()
        {
            // Calls OnExit so the travel handler is removed even when the state is destroyed
            // without exiting.
            OnExit();
            base.OnDestroy();
        }

        private void ProcessArrival(UnitNode node)
        {   
            _stateComplete = true;                       
            StateNeedToBeChangedTo(new Type[]{typeof(PlayerStateThirdPerson)});
        }
        
    }
}
