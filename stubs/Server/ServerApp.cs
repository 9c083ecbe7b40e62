// Stand-in for the game's back-end server. NetworkEngine posts form fields to {serverURL}/api/{path}; every
// reply is the envelope {"error":{"code":i,"message":s},"response":{...},"sToken":s}, computed from what
// earlier requests stored in memory (see Store.cs, Api.cs). The Photon relay (PhotonRelay.cs) shares the host.
//
// Host and test endpoints (not called by the game):
//   POST /admin/rollover                      ends the leaderboard week now (results shown by homeStatus)
//   GET  /admin/live                          live games recorded by createLiveGame/closeLiveGame
//   POST /admin/settings                      changes init settings (form: shop_version, shop_config, nudge_time,
//                                             server_version, hourly_coins_earned, ad_coins_earned, missed_turns,
//                                             timeout_time, version, location_<venue>=0|1, time_offset seconds)
//   POST /admin/facebook                      declares a Facebook user (form: token, name, avatar, friends=tok,tok)
//   GET  /admin/state                         accounts (with their weekly score), games and sessions counts, week, password resets
//   GET  /avatars/{file}                      uploaded avatars
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    /// <summary>One parsed API request.</summary>
    public class ApiRequest
    {
        public string Path;
        public string BaseUrl;
        public Dictionary<string, string> Form = new Dictionary<string, string>();
        public byte[] FileBytes;
        public string FileName;
        public Account User;
        public string SessionToken;

        public string Get(string key)
        {
            string v;
            return Form.TryGetValue(key, out v) ? v : null;
        }

        public int Int(string key, int fallback = 0)
        {
            int i;
            string v = Get(key);
            return v != null && int.TryParse(v.Trim(), out i) ? i : fallback;
        }

        public bool Bool(string key)
        {
            string v = (Get(key) ?? "").Trim().ToLowerInvariant();
            return v == "1" || v == "true" || v == "yes";
        }
    }

    /// <summary>What a handler answers: error code and message, the response object, a session token to hand out.</summary>
    public class ApiReply
    {
        public int Code;
        public string Message = "";
        public object Response;
        public string SToken;

        public static ApiReply Ok(object response)
        {
            return new ApiReply { Response = response };
        }

        public static ApiReply Fail(int code, string message, object response = null)
        {
            return new ApiReply { Code = code, Message = message, Response = response };
        }
    }

    public static class ServerApp
    {
        public const int ErrorMissingField = 1001;
        public const int ErrorLogin = 2001;
        public const int ErrorEmailTaken = 2002;
        public const int ErrorUsernameTaken = 2003;
        public const int ErrorNoPlayer = 2004;
        public const int ErrorNoGame = 2005;
        public const int ErrorNudgeTooSoon = 2006;
        public const int ErrorCannotQuit = 2007;
        public const int ErrorNotYourTurn = 2008;
        public const int ErrorUnknownEmail = 2009;
        public const int ErrorSelf = 2010;
        public const int ErrorGameOver = 9000;
        public const int ErrorSession = 12000;

        /// <summary>Paths that work without a session.</summary>
        static readonly HashSet<string> Open = new HashSet<string>
        {
            "init", "loginWithEmail", "loginWithFacebook", "registerAccount", "passwordReset", "logout"
        };

        public static WebApplication Build(string[] args)
        {
            args = args ?? new string[0];
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (!args.Any(a => a.StartsWith("--urls")) && string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ASPNETCORE_URLS")))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            WebApplication app = builder.Build();

            Store store = new Store();
            Api api = new Api(store);

            app.UseWebSockets();
            app.MapPhotonRelay();

            app.MapPost("/api/{path}", async (HttpContext ctx, string path) =>
            {
                ApiRequest req = await ParseRequest(ctx, path);
                ApiReply reply;
                lock (store.Lock)
                {
                    store.CheckWeek();
                    reply = Dispatch(store, api, req);
                }
                await WriteJson(ctx, Envelope(reply));
            });

            app.MapGet("/avatars/{file}", (string file) =>
            {
                lock (store.Lock)
                {
                    string uuid = file.Split('_', '.')[0];
                    Account a = store.ByUuid(uuid);
                    if (a == null || a.AvatarBytes == null)
                    {
                        return Results.NotFound();
                    }
                    return Results.Bytes(a.AvatarBytes, "image/png");
                }
            });

            app.MapGet("/", () => Results.Text("Stand-in for the game's back-end server. POST /api/{path}.\n"));

            MapAdmin(app, store);
            return app;
        }

        static ApiReply Dispatch(Store store, Api api, ApiRequest req)
        {
            Func<ApiRequest, ApiReply> handler;
            if (!api.Handlers.TryGetValue(req.Path, out handler))
            {
                return ApiReply.Fail(404, "Unknown API path: " + req.Path);
            }
            string token = req.Get("sToken");
            string uuid;
            if (!string.IsNullOrEmpty(token) && store.Sessions.TryGetValue(token, out uuid))
            {
                req.User = store.ByUuid(uuid);
                req.SessionToken = token;
            }
            if (req.User == null && !Open.Contains(req.Path))
            {
                return ApiReply.Fail(ErrorSession, "Your session has expired. Please log in again.");
            }
            if (req.User != null)
            {
                req.User.LastSeen = store.Now;
            }
            return handler(req);
        }

        static JObject Envelope(ApiReply reply)
        {
            JObject o = new JObject();
            o["error"] = new JObject { { "code", reply.Code }, { "message", reply.Message ?? "" } };
            o["response"] = reply.Response == null ? null : (reply.Response as JToken ?? JToken.FromObject(reply.Response));
            o["sToken"] = reply.SToken ?? "";
            return o;
        }

        public static async Task WriteJson(HttpContext ctx, JToken json)
        {
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(json.ToString(Formatting.None));
        }

        /// <summary>
        /// Reads the posted fields: url-encoded or multipart forms (the avatar upload), and, when no
        /// content type is given, a url-encoded body; query parameters count too.
        /// </summary>
        static async Task<ApiRequest> ParseRequest(HttpContext ctx, string path)
        {
            ApiRequest req = new ApiRequest();
            req.Path = path;
            req.BaseUrl = string.Format("{0}://{1}{2}", ctx.Request.Scheme, ctx.Request.Host, ctx.Request.PathBase);
            foreach (KeyValuePair<string, StringValues> kv in ctx.Request.Query)
            {
                req.Form[kv.Key] = kv.Value.ToString();
            }
            if (ctx.Request.HasFormContentType)
            {
                IFormCollection form = await ctx.Request.ReadFormAsync();
                foreach (KeyValuePair<string, StringValues> kv in form)
                {
                    req.Form[kv.Key] = kv.Value.Count > 0 ? kv.Value[0] : "";
                }
                IFormFile file = form.Files.GetFile("data") ?? form.Files.FirstOrDefault();
                if (file != null)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        await file.CopyToAsync(ms);
                        req.FileBytes = ms.ToArray();
                    }
                    req.FileName = file.FileName;
                }
            }
            else
            {
                string body;
                using (StreamReader reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
                {
                    body = await reader.ReadToEndAsync();
                }
                if (!string.IsNullOrEmpty(body))
                {
                    foreach (KeyValuePair<string, StringValues> kv in QueryHelpers.ParseQuery(body.StartsWith("?") ? body : "?" + body))
                    {
                        req.Form[kv.Key] = kv.Value.Count > 0 ? kv.Value[0] : "";
                    }
                }
            }
            return req;
        }

        static void MapAdmin(WebApplication app, Store store)
        {
            app.MapPost("/admin/rollover", async (HttpContext ctx) =>
            {
                JObject result;
                lock (store.Lock)
                {
                    int week = store.Week;
                    List<string> order = store.WorldOrder();
                    store.Rollover();
                    result = new JObject { { "closed_week", week }, { "players", order.Count }, { "week", store.Week } };
                }
                await WriteJson(ctx, result);
            });

            app.MapGet("/admin/live", async (HttpContext ctx) =>
            {
                JArray list = new JArray();
                lock (store.Lock)
                {
                    foreach (LiveGame g in store.LiveGames.Values.OrderBy(g => g.Created))
                    {
                        list.Add(JObject.FromObject(new
                        {
                            game_token = g.Token,
                            master_uuid = g.Master,
                            opponent_uuid = g.Opponent,
                            type = g.Type,
                            environment = g.Environment,
                            prize = g.Prize,
                            won_xp = g.WonXp,
                            loss_xp = g.LossXp,
                            ranked = g.Ranked,
                            created = g.Created,
                            closed = g.Closed,
                            winner_uuid = g.Winner
                        }));
                    }
                }
                await WriteJson(ctx, list);
            });

            app.MapGet("/admin/state", async (HttpContext ctx) =>
            {
                JObject o;
                lock (store.Lock)
                {
                    o = new JObject
                    {
                        { "accounts", new JArray(store.Accounts.Select(a => new JObject { { "uuid", a.Uuid }, { "username", a.Username }, { "email", a.Email }, { "devices", a.Devices.Count }, { "payouts", a.Payouts.Count }, { "week_score", store.WeekScoreOf(a.Uuid) } })) },
                        { "sessions", store.Sessions.Count },
                        { "games", new JArray(store.Games.Values.Select(g => new JObject { { "game_token", g.Token }, { "status", g.Status }, { "turn", g.Turn }, { "sequence", g.Sequence }, { "winner", g.Winner } })) },
                        { "week", store.Week },
                        { "week_end", store.WeekEnd },
                        { "password_resets", new JArray(store.PasswordResets.Select(r => r[0])) }
                    };
                }
                await WriteJson(ctx, o);
            });

            app.MapPost("/admin/settings", async (HttpContext ctx) =>
            {
                ApiRequest req = await ParseRequest(ctx, "admin");
                lock (store.Lock)
                {
                    Settings s = store.Settings;
                    if (req.Get("shop_version") != null) s.ShopVersion = req.Get("shop_version");
                    if (req.Get("shop_config") != null) s.ShopConfig = req.Get("shop_config");
                    if (req.Get("server_version") != null) s.ServerVersion = req.Get("server_version");
                    if (req.Get("version") != null) s.Version = req.Get("version");
                    s.NudgeTime = req.Int("nudge_time", s.NudgeTime);
                    s.HourlyCoins = req.Int("hourly_coins_earned", s.HourlyCoins);
                    s.AdCoins = req.Int("ad_coins_earned", s.AdCoins);
                    s.MissedTurns = req.Int("missed_turns", s.MissedTurns);
                    s.TimeoutTime = req.Int("timeout_time", s.TimeoutTime);
                    foreach (string venue in s.Locations.Keys.ToList())
                    {
                        if (req.Get("location_" + venue) != null)
                        {
                            s.Locations[venue] = req.Bool("location_" + venue);
                        }
                    }
                    if (req.Get("time_offset") != null)
                    {
                        store.TimeOffset = req.Int("time_offset");
                    }
                }
                await WriteJson(ctx, new JObject { { "ok", true } });
            });

            app.MapPost("/admin/facebook", async (HttpContext ctx) =>
            {
                ApiRequest req = await ParseRequest(ctx, "admin");
                lock (store.Lock)
                {
                    string token = req.Get("token");
                    if (!string.IsNullOrEmpty(token))
                    {
                        FacebookUser fb = Api.FacebookUserFor(store, token);
                        if (req.Get("name") != null) fb.Name = req.Get("name");
                        if (req.Get("avatar") != null) fb.Avatar = req.Get("avatar");
                        foreach (string friend in (req.Get("friends") ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0))
                        {
                            fb.Friends.Add(friend);
                            Api.FacebookUserFor(store, friend).Friends.Add(token);
                        }
                    }
                }
                await WriteJson(ctx, new JObject { { "ok", true } });
            });
        }
    }
}
