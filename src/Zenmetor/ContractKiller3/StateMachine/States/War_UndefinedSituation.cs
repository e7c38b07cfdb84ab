/*
 * Fallback loop for a unit that cannot find a reaction. Each round it stands in the open shooting
 * pose for 2 to 5 s, then idles standing for 2 to 5 s. After each round it checks for an
 * unoccupied EnemyFiringNode in the same zone and frontline as its current node. When such a node
 * exists it raises HateUndefinedSituation and ends; otherwise the rounds repeat until
 * deactivation.
 */
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// War state in anormal situation - unit are shot but CAN NOT FIND any way to react.
    /// In that case - do a dumb things:
    /// 1. BadIdea - show itself 
    /// 2. GoodIdea - relocate to ANY other valid node
    /// Than - return to normal behaviour
    /// </summary>
    public class War_UndefinedSituation : BaseSubstate, IStateImplementation
    {
        public War_UndefinedSituation(IAIControllable me) : base(me) { }

        public void Activate()
        {
            me.runner.StartCoroutine(ProcessingCoroutine());
        }

        public void Deactivate()
        {
            me.runner.StopAllCoroutines();
        }

        private IEnumerator ProcessingCoroutine()
        {
            do
            {
                {
                    IHumanoidShootingModel shootingModel = null;
                    IHumanoidIdleModel idleModel = null;
                    me.model.ToShooting(ShootingPoses.OpenSpaceStanding, me.protagonistTargeter, readyModel => shootingModel = readyModel);
                    while (shootingModel == null)
                    {
                        // Readiness is polled every 0.5 s, so it can be noticed up to half a
                        // second late.
                        yield return new WaitForSeconds(0.5f);
                    }
                    // Qualified with UnityEngine because the using System directive also brings a
                    // Random type into scope.
                    yield return new WaitForSeconds( UnityEngine.Random.Range(2f, 5f));

                    me.model.ToIdle(IdlePoses.Standing, m => idleModel = m);
                    while (idleModel == null)
                    {
                        yield return new WaitForSeconds(0.5f);
                    }
                    yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));
                    
                    if(TryGettingFiringNodeForRelocation())
                    {
                        me.placingBehaviour.PlaceOnNode(me.placingBehaviour.CurrentNode);
                        me.messaging.TriggerEvent(HateUndefinedSituation.Instance);
                        yield break;
                    }
                }
            } while (true);
        }

        private bool TryGettingFiringNodeForRelocation()
        {
            var myZone = me.placingBehaviour.CurrentNode.Zone;
            var myFrontline = me.placingBehaviour.CurrentNode.Frontline;
            // Nodes that do not implement IOccupiedNode count as free.
            Predicate<UnitNode> filter = n => (n is EnemyFiringNode) && (n.Zone == myZone) && (n.Frontline == myFrontline) && (!(n is IOccupiedNode && (n as IOccupiedNode).IsOccupied));
            // Find returns the first match or null, and only whether a match exists is used.
            var thirdPartyNode = me.nodes.GetAllNodes().Find(filter);
            return thirdPartyNode != null;
        }
    }
}
