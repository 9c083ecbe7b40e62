// Stand-in for Photon PUN classic: PhotonNetwork. Instead of the Photon cloud it talks to the relay that
// stubs/Server serves at /photon (PhotonRelay.cs) over a loopback WebSocket, one JSON object per message.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class PhotonNetwork
{
    /// <summary>
    /// Not PUN: where ConnectUsingSettings connects (the relay stands in for the Photon cloud). The host
    /// sets it from its --server setting.
    /// </summary>
    public static string ServerAddress = "ws://127.0.0.1:5080/photon";

    public static bool offlineMode;
    public static bool autoJoinLobby = true;
    /// <summary>Kept for the caller; the loopback connection has no background timeout.</summary>
    public static float BackgroundTimeout = 60f;
    /// <summary>While false, received messages wait in the queue; callbacks, RPCs and instantiations resume when it is set true.</summary>
    public static bool isMessageQueueRunning = true;

    static ConnectionState _state = ConnectionState.Disconnected;
    static readonly PhotonPlayer _player = new PhotonPlayer(true, -1, string.Empty);
    static Room _room;
    static bool _leavingRoom;
    static int _lastViewSubId;
    static readonly Dictionary<int, PhotonView> _views = new Dictionary<int, PhotonView>();

    // Connection and the receive queue (filled by the background receive task, drained on the main thread).
    static RelayConnection _connection;
    static readonly object _queueLock = new object();
    static readonly Queue<KeyValuePair<RelayConnection, JObject>> _queue = new Queue<KeyValuePair<RelayConnection, JObject>>();
    static int _awaitedReplies;
    static readonly TimeSpan ReplyWait = TimeSpan.FromSeconds(2);

    public static ConnectionState connectionState
    {
        get { return _state; }
    }

    public static bool connected
    {
        // PUN's connected and connectionState report Connected in offline mode. Here both follow
        // the relay state alone, so with offlineMode set, CanSend still fails and CreateRoom,
        // JoinRandomRoom and Instantiate refuse until the relay has answered "connected".
        get { return _state == ConnectionState.Connected; }
    }

    public static PhotonPlayer player
    {
        get { return _player; }
    }

    public static string playerName
    {
        get { return _player.name; }
        set { _player.name = value; }
    }

    public static Room room
    {
        get { return _room; }
    }

    /// <summary>Everyone in the room, this client included, by actor number; empty outside a room.</summary>
    public static PhotonPlayer[] playerList
    {
        get { return _room == null ? new PhotonPlayer[0] : _room.players.OrderBy(p => p.ID).ToArray(); }
    }

    public static bool isMasterClient
    {
        get { return offlineMode || (_room != null && _room.masterClientId == _player.ID); }
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (_state != ConnectionState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() is only allowed while disconnected; state is " + _state);
            return false;
        }

        _state = ConnectionState.Connecting;
        RelayConnection connection = new RelayConnection(new Uri(ServerAddress));
        _connection = connection;
        ExpectReply();
        UnityEngine.Engine.FrameStarted -= DispatchIncoming;
        UnityEngine.Engine.FrameStarted += DispatchIncoming;

        JObject hello = new JObject { { "op", "connect" }, { "version", gameVersion }, { "name", _player.name } };
        Task.Run(() => connection.Run(hello));
        return true;
    }

    public static void Disconnect()
    {
        if (_connection == null)
        {
            return;
        }

        RelayConnection connection = _connection;
        _connection = null;
        _state = ConnectionState.Disconnected;
        connection.Close();

        // The callbacks come through the queue, as PUN's do.
        Enqueue(null, new JObject { { "ev", "disconnected" }, { "local", true } }, false);
    }

    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (!CanSend("JoinLobby")) return false;
        JObject op = new JObject { { "op", "joinLobby" } };
        op["lobby"] = typedLobby == null ? "" : typedLobby.Name;
        Send(op, true);
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanSend("CreateRoom")) return false;
        if (_room != null)
        {
            Debug.LogError("CreateRoom failed: already in room " + _room.name);
            return false;
        }

        if (roomOptions == null) roomOptions = new RoomOptions();
        JObject op = new JObject { { "op", "createRoom" } };
        op["room"] = roomName ?? "";
        op["maxPlayers"] = (int)roomOptions.maxPlayers;
        op["props"] = PhotonCodec.EncodeTable(roomOptions.customRoomProperties);
        op["lobbyProps"] = new JArray(roomOptions.customRoomPropertiesForLobby ?? new string[0]);
        op["lobby"] = typedLobby == null ? "" : typedLobby.Name;
        op["player"] = LocalPlayerJson();
        Send(op, true);
        return true;
    }

    /// <summary>
    /// In an SQL lobby the rooms are matched by sqlLobbyFilter over their lobby-listed properties
    /// (e.g. "C0 = 1 AND C1 = 0"); OnPhotonRandomJoinFailed when none fits.
    /// </summary>
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
    {
        if (!CanSend("JoinRandomRoom")) return false;
        if (_room != null)
        {
            Debug.LogError("JoinRandomRoom failed: already in room " + _room.name);
            return false;
        }

        JObject op = new JObject { { "op", "joinRandom" } };
        op["expected"] = PhotonCodec.EncodeTable(expectedCustomRoomProperties);
        op["maxPlayers"] = (int)expectedMaxPlayers;
        op["lobby"] = typedLobby == null ? "" : typedLobby.Name;
        op["filter"] = sqlLobbyFilter ?? "";
        op["player"] = LocalPlayerJson();
        Send(op, true);
        return true;
    }

    public static bool LeaveRoom()
    {
        if (_room == null || _leavingRoom)
        {
            Debug.LogWarning("LeaveRoom() failed: not in a room");
            return false;
        }
        if (!CanSend("LeaveRoom")) return false;

        _leavingRoom = true;
        Send(new JObject { { "op", "leaveRoom" } }, true);
        return true;
    }

    /// <summary>
    /// Instantiates Resources.Load(prefabName) here at once and on the other clients of the room; the
    /// prefab needs a PhotonView, which gets a new view id owned by this player and the data.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!connected || _room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }

        // As in PUN, a view id is the actor number times 1000 plus a sub id. PUN fails once an
        // actor's sub ids run out, but this counter only grows and restarts at 0 on each join. So
        // actor 2's thousandth instantiation gets 3000, which lies in actor 3's range.
        int viewId = _player.ID * 1000 + (++_lastViewSubId);
        GameObject go = InstantiateLocal(prefabName, position, rotation, viewId, _player.ID, data);
        if (go == null)
        {
            return null;
        }

        JObject op = new JObject { { "op", "instantiate" } };
        op["prefab"] = prefabName;
        op["pos"] = PhotonCodec.Encode(position);
        op["rot"] = PhotonCodec.Encode(rotation);
        op["view"] = viewId;
        op["group"] = group;
        op["data"] = data == null ? JValue.CreateNull() : (JToken)PhotonCodec.EncodeArray(data);
        Send(op, false);
        return go;
    }

    // ----- Internal: used by Room and PhotonView -----

    internal static void SendRoomOpen(bool open)
    {
        if (_room != null && connected)
        {
            Send(new JObject { { "op", "setRoom" }, { "open", open } }, false);
        }
    }

    internal static void SendRpc(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (target == PhotonTargets.All)
        {
            ExecuteRpc(view, methodName, parameters);
        }
        if (_room == null || !connected)
        {
            Debug.LogWarning("RPC " + methodName + " was not sent: not in a room");
            return;
        }

        JObject op = new JObject { { "op", "rpc" } };
        op["view"] = view.viewID;
        op["method"] = methodName;
        op["args"] = PhotonCodec.EncodeArray(parameters);
        Send(op, false);
    }

    internal static void UnregisterView(PhotonView view)
    {
        PhotonView known;
        if (_views.TryGetValue(view.viewID, out known) && ReferenceEquals(known, view))
        {
            _views.Remove(view.viewID);
        }
    }

    // ----- Sending -----

    static bool CanSend(string operation)
    {
        if (_connection == null || _state != ConnectionState.Connected)
        {
            Debug.LogError(operation + " failed: not connected (" + _state + ")");
            return false;
        }
        return true;
    }

    static JObject LocalPlayerJson()
    {
        return new JObject { { "name", _player.name ?? "" }, { "props", PhotonCodec.EncodeTable(_player.customProperties) } };
    }

    static void Send(JObject op, bool expectsReply)
    {
        if (expectsReply)
        {
            ExpectReply();
        }
        if (!_connection.Send(op))
        {
            Debug.LogWarning("Photon relay send failed: " + op["op"]);
        }
    }

    static void ExpectReply()
    {
        lock (_queueLock)
        {
            _awaitedReplies++;
        }
    }

    // ----- Receiving: background task -> queue -> main thread -----

    static readonly HashSet<string> Replies = new HashSet<string> { "connected", "joinedLobby", "joinedRoom", "leftRoom", "failed", "disconnected" };

    internal static void Enqueue(RelayConnection connection, JObject message, bool fromNetwork)
    {
        lock (_queueLock)
        {
            if (fromNetwork && Replies.Contains((string)message["ev"]) && _awaitedReplies > 0)
            {
                _awaitedReplies--;
            }
            _queue.Enqueue(new KeyValuePair<RelayConnection, JObject>(connection, message));
            Monitor.PulseAll(_queueLock);
        }
    }

    /// <summary>
    /// Runs at the start of each engine frame. After a request that expects a reply it waits (real time,
    /// up to 2 s) for it, so replies arrive within a frame or two of game time however fast frames step.
    /// </summary>
    static void DispatchIncoming()
    {
        if (!isMessageQueueRunning)
        {
            return;
        }

        // PUN never blocks the frame for a reply. This stub holds the main thread here until every
        // awaited reply has been enqueued or ReplyWait has passed. On timeout it zeroes the count,
        // so a reply that never comes delays only this one frame.
        lock (_queueLock)
        {
            DateTime deadline = DateTime.UtcNow + ReplyWait;
            while (_awaitedReplies > 0)
            {
                TimeSpan left = deadline - DateTime.UtcNow;
                if (left <= TimeSpan.Zero)
                {
                    _awaitedReplies = 0;
                    break;
                }
                Monitor.Wait(_queueLock, left);
            }
        }

        while (isMessageQueueRunning)
        {
            KeyValuePair<RelayConnection, JObject> item;
            lock (_queueLock)
            {
                if (_queue.Count == 0) break;
                item = _queue.Dequeue();
            }

            // Messages of an earlier connection are dropped; local (null) ones always run.
            if (item.Key != null && item.Key != _connection) continue;

            try
            {
                Handle(item.Value);
            }
            catch (Exception e)
            {
                Debug.LogError("Photon message " + item.Value["ev"] + " failed: " + e);
            }
        }
    }

    static void Handle(JObject message)
    {
        switch ((string)message["ev"])
        {
            case "connected":
                _state = ConnectionState.Connected;
                SendMonoMessage("OnConnectedToPhoton");
                ConnectedToMaster();
                break;

            case "joinedLobby":
                SendMonoMessage("OnJoinedLobby");
                break;

            case "joinedRoom":
                JoinedRoom(message);
                break;

            case "playerJoined":
            {
                if (_room == null) break;
                PhotonPlayer newPlayer = ReadPlayer(message["player"]);
                _room.players.Add(newPlayer);
                SendMonoMessage("OnPhotonPlayerConnected", newPlayer);
                break;
            }

            case "playerLeft":
            {
                if (_room == null) break;
                int actor = (int)message["actor"];
                PhotonPlayer left = _room.players.FirstOrDefault(p => p.ID == actor);
                if (left != null) _room.players.Remove(left);
                int oldMaster = _room.masterClientId;
                _room.masterClientId = (int)message["master"];
                if (left != null) SendMonoMessage("OnPhotonPlayerDisconnected", left);
                if (_room != null && oldMaster != _room.masterClientId)
                {
                    SendMonoMessage("OnMasterClientSwitched", _room.players.FirstOrDefault(p => p.ID == _room.masterClientId));
                }
                break;
            }

            case "roomChanged":
                if (_room == null) break;
                if (message["open"] != null) _room.SetOpenFromServer((bool)message["open"]);
                break;

            case "leftRoom":
                LeftRoom();
                ConnectedToMaster();
                break;

            case "failed":
            {
                object[] codeAndMsg = new object[] { (short)(int)message["code"], (string)message["msg"] };
                Debug.LogWarning(string.Format("Photon operation {0} failed: {1} {2}", message["op"], codeAndMsg[0], codeAndMsg[1]));
                switch ((string)message["op"])
                {
                    case "createRoom": SendMonoMessage("OnPhotonCreateRoomFailed", codeAndMsg); break;
                    case "joinRandom": SendMonoMessage("OnPhotonRandomJoinFailed", codeAndMsg); break;
                }
                break;
            }

            case "instantiate":
            {
                Vector3 position = (Vector3)PhotonCodec.Decode(message["pos"]);
                Quaternion rotation = (Quaternion)PhotonCodec.Decode(message["rot"]);
                object[] data = PhotonCodec.DecodeArray(message["data"]);
                InstantiateLocal((string)message["prefab"], position, rotation, (int)message["view"], (int)message["owner"], data);
                break;
            }

            case "rpc":
            {
                int viewId = (int)message["view"];
                PhotonView view;
                if (!_views.TryGetValue(viewId, out view) || view == null)
                {
                    Debug.LogWarning("Received RPC " + message["method"] + " for unknown view " + viewId);
                    break;
                }
                ExecuteRpc(view, (string)message["method"], PhotonCodec.DecodeArray(message["args"]));
                break;
            }

            case "disconnected":
            {
                // Queued by Disconnect() (local), or the relay connection ended or could not open.
                bool failed = message["failed"] != null;
                if (message["local"] == null)
                {
                    Debug.LogWarning("Photon relay connection to " + ServerAddress + " ended: " + message["error"]);
                    _connection = null;
                    _state = ConnectionState.Disconnected;
                }
                lock (_queueLock) { _awaitedReplies = 0; }
                LeftRoom();
                SendMonoMessage(failed ? "OnFailedToConnectToPhoton" : "OnDisconnectedFromPhoton");
                break;
            }
        }
    }

    /// <summary>As PUN: with autoJoinLobby the default lobby is joined, otherwise OnConnectedToMaster.</summary>
    static void ConnectedToMaster()
    {
        if (_state != ConnectionState.Connected) return;
        if (autoJoinLobby)
        {
            JoinLobby(null);
        }
        else
        {
            SendMonoMessage("OnConnectedToMaster");
        }
    }

    static void JoinedRoom(JObject message)
    {
        JObject info = (JObject)message["room"];
        _room = new Room((string)info["name"], (byte)(int)info["maxPlayers"], (bool)info["open"], PhotonCodec.DecodeTable(info["props"]));
        _room.masterClientId = (int)message["master"];
        _player.ID = (int)message["actor"];
        _leavingRoom = false;
        _lastViewSubId = 0;

        foreach (JToken entry in (JArray)message["players"])
        {
            int actor = (int)entry["actor"];
            _room.players.Add(actor == _player.ID ? _player : ReadPlayer(entry));
        }

        if ((bool)message["created"])
        {
            SendMonoMessage("OnCreatedRoom");
        }
        SendMonoMessage("OnJoinedRoom");
    }

    static void LeftRoom()
    {
        bool wasInRoom = _room != null;
        _room = null;
        _leavingRoom = false;
        _player.ID = -1;
        if (wasInRoom)
        {
            SendMonoMessage("OnLeftRoom");
        }
    }

    static PhotonPlayer ReadPlayer(JToken entry)
    {
        PhotonPlayer result = new PhotonPlayer(false, (int)entry["actor"], (string)entry["name"]);
        result.customProperties = PhotonCodec.DecodeTable(entry["props"]);
        return result;
    }

    static GameObject InstantiateLocal(string prefabName, Vector3 position, Quaternion rotation, int viewId, int ownerId, object[] data)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null || prefab.GetComponent<PhotonView>() == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It must be in Resources and have a PhotonView.");
            return null;
        }

        // The prefab's view carries the ids while it is cloned (so the clone's Awake sees them), then is restored.
        PhotonView prefabView = prefab.GetComponent<PhotonView>();
        int savedViewId = prefabView.viewID, savedOwner = prefabView.ownerId;
        bool savedMine = prefabView.mine;
        object[] savedData = prefabView.instantiationData;
        prefabView.viewID = viewId;
        prefabView.ownerId = ownerId;
        prefabView.mine = ownerId == _player.ID;
        prefabView.instantiationData = data;

        GameObject go;
        try
        {
            go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        }
        finally
        {
            prefabView.viewID = savedViewId;
            prefabView.ownerId = savedOwner;
            prefabView.mine = savedMine;
            prefabView.instantiationData = savedData;
        }

        PhotonView view = go.GetComponent<PhotonView>();
        view.viewID = viewId;
        view.ownerId = ownerId;
        view.mine = ownerId == _player.ID;
        view.instantiationData = data;
        _views[viewId] = view;
        return go;
    }

    static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
    {
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !method.IsDefined(typeof(PunRPC), false)) continue;
                    ParameterInfo[] declared = method.GetParameters();
                    if (declared.Length != parameters.Length) continue;

                    object[] args = new object[parameters.Length];
                    for (int i = 0; i < args.Length; i++)
                    {
                        object value = parameters[i];
                        Type wanted = declared[i].ParameterType;
                        // PUN calls an RPC method only when the received values match its
                        // parameter types. This stub also calls it when Convert.ChangeType can
                        // convert them, for example an int 3 into a float parameter, and a failed
                        // conversion throws out of ExecuteRpc.
                        args[i] = value == null || wanted.IsInstanceOfType(value) ? value : Convert.ChangeType(value, wanted);
                    }
                    method.Invoke(behaviour, args);
                    found = true;
                }
            }
        }
        if (!found)
        {
            Debug.LogError("PhotonView with ID " + view.viewID + " has no [PunRPC] method " + methodName + " taking " + parameters.Length + " parameters");
        }
    }

    /// <summary>
    /// PUN's callbacks: the named method on every active MonoBehaviour, public or not, through the engine's
    /// SendMessageToAll (a method taking one parameter gets the argument, one taking none is called without it).
    /// </summary>
    static void SendMonoMessage(string methodName, object argument = null)
    {
        Debug.Log("Photon: " + methodName + (argument == null ? "" : " (" + argument + ")"));
        UnityEngine.Engine.SendMessageToAll(methodName, argument);
    }

    /// <summary>One WebSocket to the relay: sends from the main thread, receives on a background task.</summary>
    internal class RelayConnection
    {
        readonly Uri _uri;
        readonly ClientWebSocket _socket = new ClientWebSocket();
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        readonly object _sendLock = new object();

        public RelayConnection(Uri uri)
        {
            _uri = uri;
        }

        public async Task Run(JObject hello)
        {
            bool opened = false;
            try
            {
                await _socket.ConnectAsync(_uri, _cancel.Token);
                opened = true;
                Send(hello);

                byte[] buffer = new byte[16384];
                StringBuilder text = new StringBuilder();
                while (_socket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await _socket.ReceiveAsync(new ArraySegment<byte>(buffer), _cancel.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        break;
                    }
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage)
                    {
                        PhotonNetwork.Enqueue(this, JObject.Parse(text.ToString()), true);
                        text.Clear();
                    }
                }
                PhotonNetwork.Enqueue(this, new JObject { { "ev", "disconnected" } }, true);
            }
            catch (Exception e)
            {
                if (_cancel.IsCancellationRequested) return;
                JObject message = new JObject { { "ev", "disconnected" }, { "error", e.Message } };
                if (!opened) message["failed"] = true;
                PhotonNetwork.Enqueue(this, message, true);
            }
        }

        public bool Send(JObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Formatting.None));
            lock (_sendLock)
            {
                try
                {
                    _socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, _cancel.Token).GetAwaiter().GetResult();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            try
            {
                lock (_sendLock)
                {
                    if (_socket.State == WebSocketState.Open)
                    {
                        _socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "disconnect", CancellationToken.None).Wait(1000);
                    }
                }
            }
            catch (Exception)
            {
            }
            _cancel.Cancel();
        }
    }
}
