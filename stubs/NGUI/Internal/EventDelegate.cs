// Stands in for NGUI (EventDelegate): see README.md.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A handler that the UI calls on an event: a delegate, or a method named on a behaviour (found by
/// name when called, as the editor would hook it up). Two delegates to the same method are equal, so
/// a handler can be removed from a list by a new delegate to it. A prefab names its target and method.
/// </summary>
[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    Callback mCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>Calls the handler; false when there is none to call.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo method = mTarget.GetType().GetMethod(mMethodName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (method == null)
        {
            Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
            return false;
        }
        method.Invoke(mTarget, null);
        return true;
    }

    /// <summary>Calls each handler of the list in turn.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null) list[i].Execute();
        }
    }

    /// <summary>Adds a handler for the callback unless the list has one already; returns the one in the list.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Equals(callback)) return del;
        }
        EventDelegate added = new EventDelegate(callback);
        list.Add(added);
        return added;
    }

    public override bool Equals(object obj)
    {
        if (obj is Callback callback) return mCallback != null && mCallback.Equals(callback);
        EventDelegate other = obj as EventDelegate;
        if (other == null) return false;
        if (mCallback != null) return mCallback.Equals(other.mCallback);
        return other.mCallback == null && mTarget == other.mTarget && mMethodName == other.mMethodName;
    }

    public override int GetHashCode()
    {
        return mCallback != null ? mCallback.GetHashCode() : (mMethodName ?? "").GetHashCode();
    }
}
