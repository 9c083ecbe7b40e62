// Stand-in for Photon PUN classic: PhotonView (network identity of an instantiated object), PunRPC and PhotonTargets.
using System;
using UnityEngine;

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
    All,
    Others
}

/// <summary>
/// Set up by PhotonNetwork.Instantiate on every client: the same viewID everywhere, the owner's
/// actor number, and the instantiation data the owner passed.
/// </summary>
public class PhotonView : MonoBehaviour
{
    public int viewID;
    public int ownerId;
    object[] _instantiationData;

    public object[] instantiationData
    {
        get { return _instantiationData; }
        internal set { _instantiationData = value; }
    }

    // Fixed when instantiated, so it still holds after the client has left the room.
    [SerializeField]
    internal bool mine;

    public bool isMine
    {
        get { return PhotonNetwork.offlineMode || mine; }
    }

    /// <summary>
    /// Calls the [PunRPC] method on this object's components: with All here at once, and on the
    /// other clients when their message queue runs.
    /// </summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.SendRpc(this, methodName, target, parameters);
    }

    void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }
}
