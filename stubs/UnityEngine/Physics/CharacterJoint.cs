// Stands in for the Unity engine (UnityEngine): see README.md.
namespace UnityEngine
{
    public class CharacterJoint : Joint
    {
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
    }
}
