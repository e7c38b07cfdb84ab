// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
    }
}
