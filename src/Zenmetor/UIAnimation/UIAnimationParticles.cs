/*
 * Spawns a particle prefab and advances its particle systems by hand on each update rather than
 * letting them run on their own clock. On the first update with a non-zero factor it instantiates
 * the prefab, or the resource at prefabPath when no prefab is set. It then places the copy on a
 * camera's layer, parents and positions it, and collects its systems. Later updates step each
 * system that is still active. When none are active the animation stops itself, and the stop hook
 * destroys the spawned object and forgets the systems.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Zenmetor.UIAnimation
{
    public class UIAnimationParticles : UIAnimation
    {
        public string               prefabPath;
        public GameObject           prefab;
        public string               layerName = string.Empty;
        public bool                 thisIsParent;
        public int			        renderQueue = 4000;
        
        private GameObject          _spawnedObject;
        [CompactAttribute]
        public Vector3              localShift;
        [CompactAttribute]
        public Vector3              localRotation;
        
        private bool                _isRunning;

        private List<ParticleSystem> _particleSystems = new List<ParticleSystem>();

        #region Setup animation

        public UIAnimationParticles Setup(string path)
        {
            prefabPath = path;
            return this;
        }
        
        #endregion
        
        protected override void OnPlay()
        {
            // The end is decided by the particle check in the update, which calls Stop once
            // nothing is left running.
            looped = true;
            _isRunning = true;
        }
        
        protected override void OnUpdate(float factor)
        {
            // Does nothing before play has set _isRunning, and nothing at a zero factor, so no
            // object is spawned while the factor is still 0.
            if (!_isRunning || Mathf.Abs(factor) <= float.Epsilon)
            {
                return;
            }
            
            if (_spawnedObject == null)
            {
                _spawnedObject = Instantiate(prefab != null ? prefab : Resources.Load(prefabPath)) as GameObject;
                // If no camera renders the prefab's layer, the first UI camera is used and the
                // whole spawned hierarchy moves to that camera's layer. A non-empty layerName then
                // overrides either layer.
                Camera camera = NGUITools.FindCameraForLayer(_spawnedObject.layer);
                if (camera == null)
                {
                    camera = UICamera.list[0].gameObject.GetComponent<Camera>();
                    NGUITools.SetLayer(_spawnedObject, camera.gameObject.layer);
                }
                if (!string.IsNullOrEmpty(layerName))
                {
                    NGUITools.SetLayer(_spawnedObject, LayerMask.NameToLayer(layerName));
                }
                // When parented to this object, the copy starts at this object's world position,
                // takes localRotation and unit scale, and then has localShift added in local
                // space. Otherwise it is parented to the camera and keeps its own scale.
                if (thisIsParent)
                {
	            	_spawnedObject.transform.parent = transform;
                    _spawnedObject.transform.position = transform.position;
                    _spawnedObject.transform.localRotation = Quaternion.Euler(localRotation);
		            _spawnedObject.transform.localScale = Vector3.one;
                    _spawnedObject.transform.localPosition += localShift;
                }
                else if (camera != null)
                {
		            _spawnedObject.transform.parent = camera.transform;
                    _spawnedObject.transform.position = transform.position;
                    _spawnedObject.transform.localRotation = Quaternion.Euler(localRotation);
                    _spawnedObject.transform.localPosition += localShift;
                }

                _particleSystems.Clear();
                foreach (var particleSystem in _spawnedObject.GetComponentsInChildren<ParticleSystem>(true))
                {
                    // Each system's material gets renderQueue, which is 4000 by default, to set
                    // its draw order.
                    particleSystem.renderer.material.renderQueue = renderQueue;
                    // it's a dirty hack!
                    particleSystem.Play();
                    // Pausing right after Play leaves the system started but frozen, so it
                    // advances only through the Simulate calls below.
                    particleSystem.Pause();
                    _particleSystems.Add(particleSystem);                               
                }
            }

            bool atLeastOneParticleSystemIsRunning = false;
            foreach (var particleSystem in _particleSystems)
            {
                if (particleSystem != null)
                {
                    // A system counts as running while its time is below its duration or while any
                    // particle is still alive; destroyed systems are skipped. Simulate steps it by
                    // one frame without its children and without restarting, using unscaled time
                    // when ignoreTimeScale is set.
                    if (particleSystem.time < particleSystem.duration || particleSystem.particleCount > 0)
                    {
                        particleSystem.Simulate(ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime, false, false);
                        atLeastOneParticleSystemIsRunning = true;
                    }
                }
            }

            // Clearing _isRunning before Stop makes any later update return early.
            if (!atLeastOneParticleSystemIsRunning)
            {
                _isRunning = false;
                Stop();
            }
        }
        
        protected override void OnStop()
        {
            if (_spawnedObject != null)
            {
                // Nulling the reference after Destroy lets the next play spawn a fresh instance.
                Destroy(_spawnedObject);
                _spawnedObject = null;
            }

            _particleSystems.Clear();
        }
    }
}
