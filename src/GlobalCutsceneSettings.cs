/*
 * Asset for a data-driven cutscene. It holds a total length, a sound and music flag, time-scale
 * and fade curves with their colours, flags for hiding units and cleaning up at the end, and
 * per-object settings that each pair a source kind, name and transform offsets with action strings
 * and animation clips. Its decoration record adds Euler angles and is a separate type from
 * DefaultCutsceneSettings.CutsceneDecorationObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalCutsceneSettings : ScriptableObject
{
    public enum ObjectType
    {
        Player,
        Enemy,
        SceneObject,
        SpawnedObject
    }
    
    [System.Serializable]
    public class CutSceneObjectSetting
    {
        public string id;
        public ObjectType objectType;
        public string objectName;
        public Vector3 objectOffset;
        public Vector3 objectEulerAngles;
        public List<string> actions;
        public List<AnimationClip> clips;
    }
    
    [System.Serializable]
    public class CutsceneDecorationObject
    {
        public GameObject objectPrefab;
        public Vector3 objectOffset;
        public Vector3 objectEulerAngles;
    }
    
    public float cutSceneLength;
    public string soundId;
    public bool pauseMusicOnCutscene;
    public AnimationCurve timeScaleCurve;
    public Color fadeEffectColor;
    public Color fadeEffectColorInverted;
    public AnimationCurve fadeCurve;
    public float finishUnfadeLength;
    public bool needHideSpawnedEnemiesDuringCutscene;
    public bool needHidePlayerDuringCutscene;
    public bool needRemoveDecorationsOnFinish;
    public bool needClearAfterFinish;
    public string sceneCenterParameters;
    public string cameraParameters;
    public List<CutSceneObjectSetting> cutsceneObjectsSettings = new List<CutSceneObjectSetting>();
    /// <summary>
    /// PlaceOnDummyCutSceneAction takes a list of this record type and picks an entry by the index
    /// in its parameters. An index at or past the end of the list places nothing.
    /// </summary>
    public List<CutsceneDecorationObject> additionalObjects = new List<CutsceneDecorationObject>();
    public List<CutsceneDecorationObject> decorationObjects = new List<CutsceneDecorationObject>();
}
