/*
 * Minimal IWeapon with no transform or owner, whose setters discard values. It has a fixed impact
 * factor of 1 and always reports corpse generation as on.
 */
using UnityEngine;
using Zenmetor.Destructible;
using System;
namespace Zenmetor.ContractKiller3
{
    public class CheatsWeapon : IWeapon
    {        
        public Transform transform
        {
            get { return null; }
            set { }
        }
        
        public object owner
        {
            get { return null; }
            set { }
        }

        [Obsolete("Will be replaced by the one in the DamageDescription.")]
        public float impactForceFactor
        {
            get { return 1f; }
        }
        
        public bool isCorpseGenerated
        {
            get { return true; }
        }
    }
}
