/*
 * Detection contract: Init receives a list of types; DetectObject reports a detector and detected
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IObjectDetectionController
{
    void Init(List<Type> objectsTypes);

    void DetectObject(UnityEngine.Object detector, GameObject detectedObject);
}
