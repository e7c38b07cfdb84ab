/*
 * Cutscene actor contract: shooting, animation clips, placing, hiding or dropping objects at named
 * dummies, sounds on dummies and ending the scene. The transform property matches
 * Component.transform, so a MonoBehaviour implementer satisfies it.
 */
using UnityEngine;

public interface ICutSceneObject
{
    GlobalCutsceneSettings.CutSceneObjectSetting settings { get; set; }

    Transform transform { get; }

    void Shot(Vector3? target);

    void AddAnimation(AnimationClip clip);

    void PlayAnimation(string clipName);

    void PlaceObjectToDummy(GameObject obj, string dummyName, Vector3 offset);

    void HideAllUnderDummy(string dummyName, bool clearable);

    void DropFromDummy(string dummyName);

    void PlaySoundOnDummy(string dummyName, string soundId);

    void EndCutScene();

    void ClearSounds();
}
