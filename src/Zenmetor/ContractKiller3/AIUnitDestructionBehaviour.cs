/*
 * Handles an AI unit's destruction. Preload builds one ragdoll corpse and keeps it inactive. Init
 * hides it again when the unit is reused. Destructed shows the corpse when the weapon generates
 * corpses and drops the unit's weapon, then deactivates the unit and returns it to the pool.
 * Destructed uses the corpse without a check, so Preload must run first.
 */
using Zenmetor.Actor;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AIUnitDestructionBehaviour : DestructionBehaviour
    {
        private CorpseActor _corpse;

        public override void Preload(Actor.Actor actor)
        {
            base.Preload(actor);

            // The null check keeps repeated Preload calls from creating a second corpse.
            if (_corpse == null)
            {
                _corpse = Utils.LoadAndInstantiate("Units/Prefabs/CommonCorpse").GetComponent<CorpseActor>();
                _corpse.PrepareRagdoll(actor);
                _corpse.gameObject.SetActive(false);
            }
        }

        public override void Init(Actor.Actor actor)
        {
            base.Init(actor);
            _corpse.gameObject.SetActive(false);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        protected override void Destructed(DestructibleActor actor, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            if (weapon.isCorpseGenerated)
            {
                _corpse.gameObject.SetActive(true);
                _corpse.Init(actor, hitable, damage, weapon);

                var corpseWeapon = actor.GetComponentInChildren<AIWeapon>();
                if (corpseWeapon != null)
                {
                    corpseWeapon.Drop();
                    // When the corpse disappears while the unit is still destroyed, the dropped
                    // weapon is shown only if the unit's object is active.
                    _corpse.Disappearing += () =>
                    {
                        if (actor.destructible == null || actor.destructible.isDestructed)
                        {
                            corpseWeapon.gameObject.SetActive((actor == null) || actor.gameObject.activeSelf);
                        }
                    };
                }
            }

            // This runs on every destruction, with or without a corpse, so the unit always goes
            // back to the pool.
            actor.Deactivate();
            Level.Instance.UnitsPool.ReturnUnit(actor as Unit);
        }
    }
}
