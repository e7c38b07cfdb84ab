/*
 * Cutscene action that builds a hidden copy of a decoration prefab when constructed. When run, it
 * asks its cutscene object to attach that copy to a named dummy at the stored offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceOnDummyCutSceneAction : ICutSceneAction
{
    private ICutSceneObject _object;
    private string _dummyName;
    private GameObject _placingObject;
    private Vector3 _objectOffset;

    public float timeForAction { get; set; }

    public PlaceOnDummyCutSceneAction(ICutSceneObject obj, string[] parameters, 
        List<GlobalCutsceneSettings.CutsceneDecorationObject> objects)
    {
        _object = obj;
        timeForAction = float.Parse(parameters[1]);
        _dummyName = parameters[2];
        
        // For parameters {_, "2.5", "hand", "1"}, timeForAction becomes 2.5 and objects[1] is
        // used. An index at or past objects.Count leaves _placingObject null, and DoAction then
        // does nothing.
        int objectToPlaceIndex = int.Parse(parameters[3]);
        if (objectToPlaceIndex < objects.Count)
        {
            _objectOffset = objects[objectToPlaceIndex].objectOffset;
            // The copy is created once, here in the constructor, and left inactive.
            _placingObject = Object.Instantiate(objects[objectToPlaceIndex].objectPrefab) as GameObject;
            _placingObject.SetActive(false);
        }
    }
    
    public void DoAction()
    {
        if (_placingObject != null)
        {
            _object.PlaceObjectToDummy(_placingObject, _dummyName, _objectOffset);
        }
    }
}
