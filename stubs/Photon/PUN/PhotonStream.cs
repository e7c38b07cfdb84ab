// Stands in for Photon PUN (PhotonStream): see README.md.
using System.Collections.Generic;

/// <summary>The values one observed component writes for the others, or reads from the owner, in order.</summary>
public class PhotonStream
{
    private readonly bool _write;
    private readonly List<object> _data;
    private int _readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        _write = write;
        _data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return _write; }
    }

    public void SendNext(object value)
    {
        _data.Add(value);
    }

    public object ReceiveNext()
    {
        return _data[_readIndex++];
    }
}
