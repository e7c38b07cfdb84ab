/*
 * Cutscene action that reads parameters[1] as timeForAction and keeps a dummy name and sound id
 * from parameters[2] and [3]. DoAction plays that sound on that dummy.
 */
using UnityEngine;

public class PlaySoundOnDummyCutSceneAction : ICutSceneAction
{
    private ICutSceneObject _object;
    private string _dummyName;
    private string _soundId;

    public float timeForAction { get; set; }

    public PlaySoundOnDummyCutSceneAction(ICutSceneObject obj, string[] parameters)
    {
        _object = obj;
        timeForAction = float.Parse(parameters[1]);
        _dummyName = parameters[2];
        _soundId = parameters[3];
    }
    
    public void DoAction()
    {
        _object.PlaySoundOnDummy(_dummyName, _soundId);
    }
}
