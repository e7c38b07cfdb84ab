/*
 * Base MonoBehaviour for a thrown object. Create instantiates a prefab and returns its
 * ThrowableObject component; Throw stores speed and lifetime and starts a timer that ends the
 * flight. FlyComplete raises ReachedDestinationEvent, spawns the optional visual and physical
 * effects at the current position and destroys the object; subclasses call it from their own
 * flight logic too.
 */
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
    public class ThrowableObject : MonoBehaviour
    {
        public VisualEffect VisualEffect;

        public AutoDestroyObject PhysicalEffect;

        protected float ConstantVelocity
        {
            get;
            private set;
        }

        protected float LifeTime
        {
            get;
            private set;
        }

        public event System.Action<ThrowableObject> ReachedDestinationEvent;

        public static ThrowableObject Create(string prefabPath)
        {
            GameObject throwableObject = Utils.LoadAndInstantiate(prefabPath);
            // Returns null when the prefab has no ThrowableObject component.
            return throwableObject.GetComponent<ThrowableObject>();
        }

        public static ThrowableObject Create(UnityEngine.Object prefab)
        {
            GameObject throwableObject = Utils.Instantiate(prefab);
            return throwableObject.GetComponent<ThrowableObject>();
        }

        protected virtual void Awake()
        {

        }

        protected virtual void Start()
        {
            // Kinematic, so physics forces and gravity do not move the body.
            rigidbody.isKinematic = true;
        }

        protected virtual void OnDestroy()
        {
            StopAllCoroutines();
            // Drops all subscribers so none outlives the object.
            ReachedDestinationEvent = null;
        }

        protected virtual void FixedUpdate()
        {

        }

        public void AttachTo(Transform parent, Vector3 position, Quaternion rotation)
        {
            transform.parent = parent;
            // Position and rotation are local, relative to the new parent.
            transform.localPosition = position;
            transform.localRotation = rotation;
        }

        public void Detach()
        {
            transform.parent = null;
        }

        public virtual void Throw(Vector3 direction, Zenmetor.Actor.DestructibleActor target, float velocity, float lifeTime)
        {
            ConstantVelocity = velocity;
            LifeTime = lifeTime;
            // Without an earlier end, the flight completes after LifeTime seconds.
            StartTimer(LifeTime);
        }

        protected virtual void OnCollisionEnter(Collision col)
        {

        }

        protected void FlyComplete()
        {
            // Raised before Destroy, which Unity defers to the end of the frame, so handlers can
            // still read this transform.
            if (ReachedDestinationEvent != null)
            {
                ReachedDestinationEvent(this);
            }

            ShowVisualEffect();
            CreatePhysicalEffect();
            Destroy(this.gameObject);
        }

        protected virtual void ShowVisualEffect()
        {
            if (VisualEffect == null)
            {
                return;
            }

            GameObject createdEffect = Instantiate(VisualEffect.gameObject) as GameObject;
            createdEffect.transform.position = transform.position;
        }

        private void CreatePhysicalEffect()
        {
            if (PhysicalEffect == null)
            {
                return;
            }

            GameObject createdEffect = Instantiate(PhysicalEffect.gameObject) as GameObject;
            createdEffect.transform.position = transform.position;
        }

        protected void StartTimer(float time)
        {
            // The coroutine runs on this object, so StopAllCoroutines in OnDestroy cancels it.
            StartCoroutine(CoroutineUtils.WaitFor(time, delegate()
            {
                FlyComplete();
            }));
        }
    }
}
