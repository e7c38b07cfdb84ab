/*
 * Base cutscene asset that every cutscene settings type extends. It holds the clip to play, an
 * optional sound, a music-pause flag, and the names of child transforms in the animated rig that
 * set camera pose and field of view. It also defines serializable records that subclasses use in
 * their lists.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

public class DefaultCutsceneSettings : ScriptableObject
{
    /// <summary>
    /// The sequences look this name up under the Animation component's transform when they attach
    /// the cutscene camera, so the clip's rig needs a child with this name.
    /// </summary>
    public string cameraDummyName = "shotCamera";
    public string cameraFOVDummyName = "FOV_dummy";
    public AnimationClip cutsceneAnimation;
    public string soundId;
    public bool pauseMusicOnCutscene;
    public FinalSequenceType cutsceneType;
    
    [System.Serializable]
    public class CutsceneDecorationObject
    {
        public GameObject objectPrefab;
        public Vector3 objectOffset;
    }
    
    [System.Serializable]
    public class CutsceneObjectOnPlayerDummy
    {
        public string dummyName;
        public GameObject objectPrefab;
    }

    [System.Serializable]
    public class CutsceneAnimatedObject
    {
        public string objectName;
        public string animationName;
    }
}
