/*
 * Connects a Unity game object to the humanoid animation model. On Awake it adds an AnimatorTools
 * component and takes the required RootMotionBehaviour, then builds the model from both. Each
 * frame it copies the inspector tuning values into the model before ticking it, so the model
 * always uses the current frame's values.
 */
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
    [RequireComponent( typeof( RootMotionBehaviour ) )]
    public class HumanoidModelMB : MonoBehaviour
    {
        private HumanoidModel _model;
        public IHumanoidModel HumanoidModel { get { return _model; } }
        private IAnimatorTools _animatorTools;
        private IRootMotion _rootMotion;

        public float				HandsLevel							= 1.5f;
        public float				StandingYawAimingCorrection			= 8.4f;
        public float				StandingPitchAimingCorrection		= -3.2f;
        public float				CoverYawAimingCorrection			= 1.3f;
        public float				CoverPitchAimingCorrection			= -8f;

        private void Awake()
        {
            // The component is added here, so the object should not already carry one; the
            // RequireComponent attribute only covers RootMotionBehaviour.
            _animatorTools = gameObject.AddComponent<AnimatorTools>();
            _rootMotion = gameObject.GetComponent<RootMotionBehaviour>();
            _model = new HumanoidModel( _animatorTools, _rootMotion );				
        }
        
        private void Update()
        {
            _model.HandsLevel = HandsLevel;
            // The Cover inspector values feed the model's Crouch corrections, and the model uses
            // those whenever it is crouch aiming.
            _model.CrouchYawAimingCorrection = CoverYawAimingCorrection;
            _model.CrouchPitchAimingCorrection = CoverPitchAimingCorrection;
            _model.StandingYawAimingCorrection = StandingYawAimingCorrection;
            _model.StandingPitchAimingCorrection = StandingPitchAimingCorrection;

            _model.Update();
            
            // Draws a cyan ray 1.5 units long along the facing direction, visible for one frame
            // and hidden behind geometry.
            Debug.DrawRay( transform.position, transform.forward * 1.5f, Color.cyan, 0f, true );
        }
    }
}
