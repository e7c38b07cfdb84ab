/*
 * Cutscene action that registers a clip on its object at construction and plays that clip by name
 * when run.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayAnimationCutSceneAction : ICutSceneAction
{
    private ICutSceneObject _object;
    private string _animationName;

    public float timeForAction { get; set; }

    public PlayAnimationCutSceneAction(ICutSceneObject obj, string[] parameters, List<AnimationClip> clips)
    {
        _object = obj;
        timeForAction = float.Parse(parameters[1]);
        _animationName = parameters[2];
        // If clips is null or no clip has a matching name, nothing is added here. DoAction still
        // requests the animation by name either way.
        AnimationClip clip = clips?.Find(c => string.Equals(c.name, _animationName));
        if (clip != null)
        {
            _object.AddAnimation(clip);
        }
    }

    public void DoAction()
    {
        _object.PlayAnimation(_animationName);
    }
}
