// Stand-in for the Photon cloud (the realtime server PUN classic talks to): an in-memory relay at /photon.
// Protocol: one JSON object per WebSocket text message. The client sends {"op": ...}, the relay answers
// and notifies with {"ev": ...}. Property values are opaque tagged values {"t": type, "v": value} that
// only the clients decode; the relay reads "v" of lobby-listed properties to apply an SQL lobby filter.
//   connect {version, name}                                   -> connected {}
//   joinLobby {lobby}                                         -> joinedLobby {lobby}
//   createRoom {room, maxPlayers, props, lobbyProps[], lobby, player{name, props}}
//                                                             -> joinedRoom {created: true, ...} | failed {op, code, msg}
//   joinRandom {lobby, filter, expected, maxPlayers, player}  -> joinedRoom {created: false, ...} | failed {op, code, msg}
//       joinedRoom = {room{name, open, maxPlayers, props}, actor, master, players[{actor, name, props}], created}
//       the others in the room get playerJoined {player}
//   leaveRoom {}                                              -> leftRoom {}; the others get playerLeft {actor, master}
//   setRoom {open}                                            -> the others get roomChanged {open}
//   instantiate {prefab, pos, rot, view, group, data}         -> the others get instantiate {..., owner}
//   rpc {view, method, args}                                  -> the others get rpc {view, method, args, sender}
// A closed socket leaves its room. The master client is the first in the room; when it leaves, the
// remaining player with the lowest actor number.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StubServer
{
    public static class PhotonRelay
    {
        public static void MapPhotonRelay(this WebApplication app)
        {
            Relay relay = new Relay();
            app.Map("/photon", async context =>
            {
                if (!context.WebSockets.IsWebSocketRequest)
                {
                    context.Response.StatusCode = 400;
                    await context.Response.WriteAsync("Photon relay: WebSocket only");
                    return;
                }
                // Sockets end when the client goes or the server stops, so stopping does not wait for clients.
                using (WebSocket socket = await context.WebSockets.AcceptWebSocketAsync())
                using (CancellationTokenSource ended = CancellationTokenSource.CreateLinkedTokenSource(context.RequestAborted, app.Lifetime.ApplicationStopping))
                {
                    await relay.Serve(socket, ended.Token);
                }
            });
        }

        class Client
        {
            public readonly WebSocket Socket;
            public readonly Channel<string> Outgoing = Channel.CreateUnbounded<string>();
            public string Name = "";
            public string Lobby;
            public JsonObject Props = new JsonObject();
            public RelayRoom Room;
            public int Actor = -1;

            public Client(WebSocket socket)
            {
                Socket = socket;
            }

            public void Post(JsonObject message)
            {
                Outgoing.Writer.TryWrite(message.ToJsonString());
            }

            public JsonObject Describe()
            {
                return new JsonObject { ["actor"] = Actor, ["name"] = Name, ["props"] = Props.DeepClone() };
            }
        }

        class RelayRoom
        {
            public string Name;
            public string Lobby;
            public bool Open = true;
            public int MaxPlayers;
            public JsonObject Props;
            public string[] LobbyProps;
            public readonly List<Client> Players = new List<Client>();
            public int NextActor = 1;
            public int Master;
            public readonly long Created;

            public RelayRoom(long created)
            {
                Created = created;
            }

            public bool IsFull
            {
                get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; }
            }

            /// <summary>A lobby-listed property's plain value (the "v" of its tagged value), or null.</summary>
            public JsonNode LobbyValue(string key)
            {
                if (!LobbyProps.Contains(key)) return null;
                JsonObject tagged = Props[key] as JsonObject;
                return tagged == null ? null : tagged["v"];
            }
        }

        class Relay
        {
            readonly object _gate = new object();
            readonly Dictionary<string, RelayRoom> _rooms = new Dictionary<string, RelayRoom>();
            long _roomCounter;

            public async Task Serve(WebSocket socket, CancellationToken aborted)
            {
                Client client = new Client(socket);
                Task sender = SendLoop(client);
                try
                {
                    byte[] buffer = new byte[16384];
                    StringBuilder text = new StringBuilder();
                    while (socket.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), aborted);
                        if (result.MessageType == WebSocketMessageType.Close) break;
                        text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                        if (!result.EndOfMessage) continue;

                        JsonObject op = JsonNode.Parse(text.ToString()) as JsonObject;
                        text.Clear();
                        if (op != null)
                        {
                            lock (_gate)
                            {
                                Handle(client, op);
                            }
                        }
                    }
                }
                catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
                {
                }
                finally
                {
                    lock (_gate)
                    {
                        Leave(client, false);
                    }
                    client.Outgoing.Writer.TryComplete();
                }
                await sender;
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                {
                    try
                    {
                        await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "bye", CancellationToken.None);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            static async Task SendLoop(Client client)
            {
                await foreach (string message in client.Outgoing.Reader.ReadAllAsync())
                {
                    try
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(message);
                        await client.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }

            void Handle(Client client, JsonObject op)
            {
                string name = (string)op["op"];
                switch (name)
                {
                    case "connect":
                        // The connect op never reads its version field, so clients of any version
                        // meet in the same rooms. The Photon cloud keeps clients with different
                        // app versions apart.
                        client.Name = (string)op["name"] ?? "";
                        client.Post(new JsonObject { ["ev"] = "connected" });
                        break;

                    case "joinLobby":
                        client.Lobby = (string)op["lobby"] ?? "";
                        client.Post(new JsonObject { ["ev"] = "joinedLobby", ["lobby"] = client.Lobby });
                        break;

                    case "createRoom":
                    {
                        if (client.Room != null)
                        {
                            // Code 32765 here means the client is already in a room, while the
                            // Photon cloud uses 32765 for a game that is full.
                            Fail(client, name, 32765, "Already in a room");
                            break;
                        }
                        string roomName = (string)op["room"];
                        if (string.IsNullOrEmpty(roomName)) roomName = Guid.NewGuid().ToString();
                        if (_rooms.ContainsKey(roomName))
                        {
                            Fail(client, name, 32766, "A game with the specified id already exist.");
                            break;
                        }
                        RelayRoom room = new RelayRoom(++_roomCounter)
                        {
                            Name = roomName,
                            Lobby = (string)op["lobby"] ?? "",
                            MaxPlayers = (int?)op["maxPlayers"] ?? 0,
                            Props = (op["props"] as JsonObject)?.DeepClone() as JsonObject ?? new JsonObject(),
                            LobbyProps = (op["lobbyProps"] as JsonArray)?.Select(n => (string)n).ToArray() ?? new string[0]
                        };
                        _rooms[roomName] = room;
                        Join(client, room, op["player"] as JsonObject, true);
                        break;
                    }

                    case "joinRandom":
                    {
                        if (client.Room != null)
                        {
                            Fail(client, name, 32765, "Already in a room");
                            break;
                        }
                        string lobby = (string)op["lobby"] ?? "";
                        int maxPlayers = (int?)op["maxPlayers"] ?? 0;
                        JsonObject expected = op["expected"] as JsonObject ?? new JsonObject();
                        string filter = (string)op["filter"] ?? "";
                        RelayRoom room;
                        // Expected properties are matched against every room property, whether
                        // listed in the lobby or not. Photon matchmaking only sees the properties
                        // a room lists for the lobby.
                        try
                        {
                            // FillRoom: the oldest room that fits.
                            room = _rooms.Values
                                .Where(r => r.Lobby == lobby && r.Open && !r.IsFull)
                                .Where(r => maxPlayers == 0 || r.MaxPlayers == maxPlayers)
                                .Where(r => expected.All(p => JsonNode.DeepEquals(r.Props[p.Key], p.Value)))
                                .Where(r => SqlFilter.Matches(filter, r))
                                .OrderBy(r => r.Created)
                                .FirstOrDefault();
                        }
                        catch (FormatException e)
                        {
                            Fail(client, name, 32762, "Invalid SQL lobby filter: " + e.Message);
                            break;
                        }
                        if (room == null)
                        {
                            Fail(client, name, 32760, "No match found");
                            break;
                        }
                        Join(client, room, op["player"] as JsonObject, false);
                        break;
                    }

                    case "leaveRoom":
                        Leave(client, true);
                        break;

                    case "setRoom":
                        // Only the open flag can change after a room is created. Unlike the Photon
                        // cloud, this relay has no way to change a room's visibility or its custom
                        // properties later.
                        if (client.Room != null && op["open"] != null)
                        {
                            client.Room.Open = (bool)op["open"];
                            ToOthers(client, new JsonObject { ["ev"] = "roomChanged", ["open"] = client.Room.Open });
                        }
                        break;

                    case "instantiate":
                    // Instantiations and RPCs reach only the players in the room at that moment,
                    // and never the sender. Nothing is kept in a room cache, so a player who joins
                    // later gets no earlier instantiate. PUN on the Photon cloud caches
                    // instantiations for later joiners and can have the server echo an event back
                    // to its sender.
                    case "rpc":
                        if (client.Room != null)
                        {
                            JsonObject forward = (JsonObject)op.DeepClone();
                            forward.Remove("op");
                            forward["ev"] = name;
                            forward[name == "rpc" ? "sender" : "owner"] = client.Actor;
                            ToOthers(client, forward);
                        }
                        break;

                    default:
                        Fail(client, name, -2, "Unknown operation");
                        break;
                }
            }

            void Join(Client client, RelayRoom room, JsonObject player, bool created)
            {
                if (player != null)
                {
                    client.Name = (string)player["name"] ?? client.Name;
                    // A player's properties are taken once, here at join. No op changes them
                    // afterwards, whereas the Photon cloud relays later player property changes to
                    // the room.
                    client.Props = player["props"]?.DeepClone() as JsonObject ?? new JsonObject();
                }
                client.Room = room;
                client.Actor = room.NextActor++;
                room.Players.Add(client);
                if (room.Players.Count == 1) room.Master = client.Actor;

                JsonArray players = new JsonArray();
                foreach (Client member in room.Players) players.Add(member.Describe());
                client.Post(new JsonObject
                {
                    ["ev"] = "joinedRoom",
                    ["created"] = created,
                    ["actor"] = client.Actor,
                    ["master"] = room.Master,
                    ["players"] = players,
                    ["room"] = new JsonObject
                    {
                        ["name"] = room.Name, ["open"] = room.Open, ["maxPlayers"] = room.MaxPlayers, ["props"] = room.Props.DeepClone()
                    }
                });
                ToOthers(client, new JsonObject { ["ev"] = "playerJoined", ["player"] = client.Describe() });
            }

            void Leave(Client client, bool reply)
            {
                RelayRoom room = client.Room;
                if (room != null)
                {
                    room.Players.Remove(client);
                    if (room.Players.Count == 0)
                    {
                        _rooms.Remove(room.Name);
                    }
                    else
                    {
                        if (room.Master == client.Actor) room.Master = room.Players.Min(p => p.Actor);
                        foreach (Client other in room.Players)
                        {
                            other.Post(new JsonObject { ["ev"] = "playerLeft", ["actor"] = client.Actor, ["master"] = room.Master });
                        }
                    }
                    client.Room = null;
                    client.Actor = -1;
                }
                if (reply)
                {
                    client.Post(new JsonObject { ["ev"] = "leftRoom" });
                }
            }

            static void ToOthers(Client client, JsonObject message)
            {
                foreach (Client other in client.Room.Players)
                {
                    if (other != client) other.Post((JsonObject)message.DeepClone());
                }
            }

            static void Fail(Client client, string op, int code, string message)
            {
                client.Post(new JsonObject { ["ev"] = "failed", ["op"] = op, ["code"] = code, ["msg"] = message });
            }
        }

        /// <summary>
        /// The SQL lobby filter over a room's lobby-listed properties: comparisons (=, &lt;&gt;, !=, &lt;, &gt;,
        /// &lt;=, &gt;=) of a property with a number or a 'string', joined by AND / OR, with parentheses.
        /// An empty filter matches every room; a property the room does not list compares false.
        /// </summary>
        static class SqlFilter
        {
            public static bool Matches(string filter, RelayRoom room)
            {
                if (string.IsNullOrWhiteSpace(filter)) return true;
                Parser parser = new Parser(Tokenize(filter), room);
                bool result = parser.Or();
                if (parser.Position != parser.Tokens.Count) throw new FormatException("unexpected '" + parser.Tokens[parser.Position] + "'");
                return result;
            }

            static List<string> Tokenize(string text)
            {
                List<string> tokens = new List<string>();
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    if (char.IsWhiteSpace(c)) { i++; continue; }
                    if (c == '(' || c == ')' || c == '=') { tokens.Add(c.ToString()); i++; continue; }
                    if (c == '<' || c == '>' || c == '!')
                    {
                        bool two = i + 1 < text.Length && (text[i + 1] == '=' || (c == '<' && text[i + 1] == '>'));
                        tokens.Add(text.Substring(i, two ? 2 : 1));
                        i += two ? 2 : 1;
                        continue;
                    }
                    if (c == '\'')
                    {
                        int end = text.IndexOf('\'', i + 1);
                        if (end < 0) throw new FormatException("unterminated string");
                        tokens.Add(text.Substring(i, end - i + 1));
                        i = end + 1;
                        continue;
                    }
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.' || text[i] == '-')) i++;
                    if (i == start) throw new FormatException("unexpected '" + c + "'");
                    tokens.Add(text.Substring(start, i - start));
                }
                return tokens;
            }

            class Parser
            {
                public readonly List<string> Tokens;
                public int Position;
                readonly RelayRoom _room;

                public Parser(List<string> tokens, RelayRoom room)
                {
                    Tokens = tokens;
                    _room = room;
                }

                string Next()
                {
                    if (Position >= Tokens.Count) throw new FormatException("filter ends early");
                    return Tokens[Position++];
                }

                bool Peek(string keyword)
                {
                    return Position < Tokens.Count && string.Equals(Tokens[Position], keyword, StringComparison.OrdinalIgnoreCase);
                }

                public bool Or()
                {
                    bool result = And();
                    while (Peek("OR"))
                    {
                        Position++;
                        result = And() | result;
                    }
                    return result;
                }

                bool And()
                {
                    bool result = Comparison();
                    while (Peek("AND"))
                    {
                        Position++;
                        result = Comparison() & result;
                    }
                    return result;
                }

                bool Comparison()
                {
                    if (Peek("("))
                    {
                        Position++;
                        bool inner = Or();
                        if (Next() != ")") throw new FormatException("missing ')'");
                        return inner;
                    }
                    string key = Next();
                    string op = Next();
                    string literal = Next();
                    JsonNode value = _room.LobbyValue(key);
                    if (value == null) return false;

                    int order;
                    if (literal.StartsWith("'"))
                    {
                        string text = literal.Substring(1, literal.Length - 2);
                        order = string.CompareOrdinal(value.ToString(), text);
                    }
                    else
                    {
                        double number;
                        if (!double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) throw new FormatException("bad literal " + literal);
                        double own;
                        if (value.GetValueKind() != System.Text.Json.JsonValueKind.Number) return false;
                        own = value.GetValue<double>();
                        order = own.CompareTo(number);
                    }

                    switch (op)
                    {
                        case "=": return order == 0;
                        case "<>":
                        case "!=": return order != 0;
                        case "<": return order < 0;
                        case ">": return order > 0;
                        case "<=": return order <= 0;
                        case ">=": return order >= 0;
                    }
                    throw new FormatException("unknown operator " + op);
                }
            }
        }
    }
}
