/*
 * Leaves Init and Cleanup to the base behaviour and, when the unit activates, moves the GameObject
 * of each renderer under the actor onto the "Enemy" layer.
 */
namespace Zenmetor.ContractKiller3
{
    public class ShadowingBehaviour : Zenmetor.Actor.Actor.Behaviour
    {
        #region Init/Cleanup
        
        //----------------------------------------------------------------------
        public override void Init(Zenmetor.Actor.Actor actor)
        {
            base.Init(actor);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }
        #endregion
        
        #region Unit callbacks

        public override void OnUnitActivate()
        {
            base.OnUnitActivate();
            int enemyLayerId = UnityEngine.LayerMask.NameToLayer("Enemy");
            // Includes the actor's own object but, with no argument, skips inactive children,
            // whose renderers keep their layer.
            UnityEngine.Renderer[] renderers = actor.gameObject.GetComponentsInChildren<UnityEngine.Renderer>();
            foreach (UnityEngine.Renderer renderer in renderers)
            {
                renderer.gameObject.layer = enemyLayerId;
            }
        }

        #endregion
    }
}
