/*
 * Holds a scene name and its sync PvP group data as a string asset.
 */
using UnityEngine;

public class SyncPvpGroupsStorage : ScriptableObject
{
    public string sceneName;
    public string groups;
}
