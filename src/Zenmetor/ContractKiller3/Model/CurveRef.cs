/*
 * Builds a Unity AnimationCurve from the stored key list when references are cached, then
 * evaluates it on request. Evaluate relies on CacheReference having run first, since Curve is only
 * set there.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A curve given by its keys ("time-0,value-1,time-1,value-2").
    /// </summary>
    public class CurveRef : EntityRef
    {
        public class Key
        {
            public float time;
            public float value;
        }

        [ConvertedList(typeof(Key))] public string convertedList;

        public AnimationCurve Curve;

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            List<Key> keys = RefUtils.ReadAll<Key>(convertedList);
            // Each Key becomes a Keyframe with the same time and value, kept in list order.
            Curve = new AnimationCurve(keys.ConvertAll(k => new Keyframe(k.time, k.value)).ToArray());
        }

        public float Evaluate(float time)
        {
            return Curve.Evaluate(time);
        }
    }
}
