// Stands in for Photon PUN (NetworkingPeer, Region): see README.md.
using System.Collections.Generic;
using ExitGames.PUN;

/// <summary>The connection to Photon's servers; offline nothing travels on it.</summary>
public class NetworkingPeer
{
    /// <summary>The cloud regions pinged so far; offline no region is reached.</summary>
    public List<Region> AvailableRegions = new List<Region>();

    /// <summary>Sends what waits to go out; returns true while more remains. Nothing waits offline.</summary>
    public bool SendOutgoingCommands()
    {
        return false;
    }
}

public class Region
{
    public CloudRegionCode Code;
    public int Ping;
}
