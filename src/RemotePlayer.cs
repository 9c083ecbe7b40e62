using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A player in a live (Photon) match, "Player/RemotePlayer" instantiated over the network: slot 0
/// is this device's user, slot 1 the other device's copy. The user's copy (photonView.isMine)
/// throws from this device's input and sends each throw by RPC; on the other device the same dart
/// is thrown at the same point, and each device's game mode scores it.
/// </summary>
public class RemotePlayer : PlayerBase {
    // Private.
    private PhotonView _photonView;

    // Throws and time-ups received from the other device, played in order during this player's
    // turn, each once the dart before it has landed.
    private Queue<object[]> _remoteActions = new Queue<object[]>();
    private bool _rematchRequested;

    void Awake() {
        _photonView = GetComponent<PhotonView>();
    }

    void Start() {
        // The other device's player joins the match here; the mode was set up before the message
        // queue ran again.
        if (!_photonView.isMine) {
            GameModeManager.CurrentGameMode.AddLivePlayer(this);
        }
    }

    void Update() {
        // A rematch request that came before the results overlay opened waits for it.
        if (_rematchRequested) {
            GameResultsOverlayManager results = MenuManager.Instance.GetCurrentOverlay() as GameResultsOverlayManager;
            if (results != null) {
                _rematchRequested = false;
                results.RematchRequested();
            }
        }
    }

    public override void TurnUpdate() {
        if (!_photonView.isMine) {
            PlayRemoteAction();
            return;
        }

        Vector3 start, aim;
        float speed;
        if (!ThrowFromGesture(out start, out aim, out speed)) { return; }

        _photonView.RPC("RemoteThrow", PhotonTargets.Others, start, aim, speed);
    }

    private void PlayRemoteAction() {
        if (_remoteActions.Count == 0) { return; }
        if (_darts.Count > 0 && _darts[_darts.Count - 1] != null && _darts[_darts.Count - 1].InFlight) { return; }

        object[] action = _remoteActions.Peek();
        if (action == null) {
            _remoteActions.Dequeue();
            GameModeManager.CurrentGameMode.TimeUp();
        } else if (CanThrow()) {
            _remoteActions.Dequeue();
            ThrowDart((Vector3)action[0], (Vector3)action[1], (float)action[2]);
        }
    }

    /// <summary>
    /// The user missed too many turns in a row; the match is lost (GameModeBase.UpdatePlayer).
    /// </summary>
    public void PlayerMissed() {
        _photonView.RPC("RemoteMissed", PhotonTargets.Others);
    }

    /// <summary>
    /// The user's turn timed out and passes to the opponent (GameModeBase.UpdatePlayer).
    /// </summary>
    public void PlayerTimeUp() {
        _photonView.RPC("RemoteTimeUp", PhotonTargets.Others);
    }

    /// <summary>
    /// The user left the match (GameManager.PlayerQuit).
    /// </summary>
    public void PlayerQuit() {
        _photonView.RPC("RemoteQuit", PhotonTargets.Others);
    }

    /// <summary>
    /// The user asks the opponent for a rematch (GameResultsOverlayManager).
    /// </summary>
    public void RematchRequest() {
        _photonView.RPC("RemoteRematch", PhotonTargets.Others);
    }

    /// <summary>
    /// A chat item picked by the user, by its key (GameUIManagerBase.SpeechPick).
    /// </summary>
    public void SendChatMessage(string key) {
        _photonView.RPC("RemoteChat", PhotonTargets.Others, key);
    }

    // RPCs, run on the other device's copy of this player.
    [PunRPC]
    void RemoteThrow(Vector3 start, Vector3 end, float speed) {
        _remoteActions.Enqueue(new object[] { start, end, speed });
    }

    [PunRPC]
    void RemoteTimeUp() {
        _remoteActions.Enqueue(null);
    }

    [PunRPC]
    void RemoteMissed() {
        // The opponent lost on missed turns: the user wins as when the opponent leaves, but the
        // opponent is still in the room, so the results keep the rematch open.
        GameManager.Instance.PlayerLeft();
        GameManager.Instance.HasPlayerLeft = false;
    }

    [PunRPC]
    void RemoteQuit() {
        if (!GameManager.Instance.HasPlayerLeft) {
            GameManager.Instance.PlayerLeft();
        }
    }

    [PunRPC]
    void RemoteRematch() {
        _rematchRequested = true;
    }

    [PunRPC]
    void RemoteChat(string key) {
        ChatManager.Instance.QueueMessage(key);
    }
}
