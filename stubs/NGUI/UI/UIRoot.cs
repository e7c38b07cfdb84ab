// Stands in for NGUI (UIRoot): see README.md.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The top of a UI hierarchy; every enabled root is in the list. Its height in virtual pixels is the
/// one set on it.
/// </summary>
public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    public int manualHeight = 720;

    public int activeHeight
    {
        get { return manualHeight; }
    }

    protected virtual void OnEnable()
    {
        list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }
}
