// Stands in for Photon PUN (PhotonView): see README.md.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.PUN;
using UnityEngine;

/// <summary>
/// Names a networked object by its view id and calls its RPCs. Offline the room holds only the
/// local player, so an RPC meant for everyone (or for the master, or for the local player) runs
/// here at once, and one meant for the others reaches nobody.
/// </summary>
public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;

    public ViewSynchronization synchronization;

    public List<Component> ObservedComponents;

    public PhotonPlayer owner
    {
        get { return PhotonNetwork.player; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered)
            return;
        RPC(methodName, PhotonNetwork.player, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.room == null || targetPlayer != PhotonNetwork.player)
            return;

        var info = new PhotonMessageInfo(PhotonNetwork.time);
        foreach (var behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (var method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), true))
                    continue;

                ParameterInfo[] declared = method.GetParameters();
                object[] args = parameters ?? new object[0];
                if (declared.Length == args.Length + 1 && declared[declared.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                {
                    Array.Resize(ref args, args.Length + 1);
                    args[args.Length - 1] = info;
                }
                if (declared.Length == args.Length)
                    method.Invoke(behaviour, args);
            }
        }
    }
}
