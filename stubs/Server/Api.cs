// Stand-in for the game's back-end server: the /api/{path} handlers. Each one reads the posted form fields
// (named as NetworkEngine sends them) and answers the object its caller in the game deserialises.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public class Api
    {
        readonly Store _store;
        public readonly Dictionary<string, Func<ApiRequest, ApiReply>> Handlers;

        /// <summary>The six coin pack ids the game's store lists, with their bonus percent and ad removal.</summary>
        static readonly object[][] CoinPacks =
        {
            new object[] { "com.selrinia.darts2.pileofcoins", 0, 0 },
            new object[] { "com.selrinia.darts2.bundleofcoins", 10, 0 },
            new object[] { "com.selrinia.darts2.bagofcoins", 20, 1 },
            new object[] { "com.selrinia.darts2.caseofcoins", 30, 1 },
            new object[] { "com.selrinia.darts2.chestofcoins", 40, 1 },
            new object[] { "com.selrinia.darts2.mountainofcoins", 50, 1 },
        };

        /// <summary>Venue keys by the game's EnvironmentType number.</summary>
        static readonly string[] Venues = { "local", "speedys", "graceland", "rome", "beijing" };

        static readonly string[] BaseFields = { "t", "sToken", "__id_platform", "lang", "uuid" };

        static readonly Dictionary<string, string[]> StatKeys = new Dictionary<string, string[]>
        {
            { "general", new[] { "wins", "losses", "darts_thrown", "current_streak", "best_streak", "winnings", "xp", "pp", "balance" } },
            { "x01", new[] { "wins", "losses", "darts_thrown", "current_streak", "best_streak", "dart_score", "checkouts_hit", "checkouts_available", "num_100s", "num_140s", "num_180s", "highest_checkout", "checkouts_100_plus", "perfect_301", "perfect_501" } },
            { "clock", new[] { "wins", "losses", "darts_thrown", "current_streak", "best_streak", "darts_on_target", "perfect" } },
            { "cricket", new[] { "wins", "losses", "darts_thrown", "current_streak", "best_streak", "marks_hit", "five_marks_plus", "nine_marks", "perfect" } },
        };

        public Api(Store store)
        {
            _store = store;
            Handlers = new Dictionary<string, Func<ApiRequest, ApiReply>>
            {
                { "init", Init },
                { "homeStatus", HomeStatus },
                { "collectPayout", CollectPayout },
                { "loginWithEmail", LoginWithEmail },
                { "loginWithFacebook", LoginWithFacebook },
                { "logout", Logout },
                { "passwordReset", PasswordReset },
                { "registerAccount", RegisterAccount },
                { "updateUser", UpdateUser },
                { "uploadAvatar", UploadAvatar },
                { "registerDevice", RegisterDevice },
                { "getFriends", GetFriends },
                { "findFriends", FindFriends },
                { "addFriend", AddFriend },
                { "manageFriend", ManageFriend },
                { "getGames", GetGames },
                { "getTheirTurns", GetTheirTurns },
                { "getRecentPlayers", GetRecentPlayers },
                { "getSocialGameByToken", GetSocialGameByToken },
                { "getPlayerById", GetPlayerById },
                { "updateDartStatus", UpdateDartStatus },
                { "smartMatchPlayer", SmartMatchPlayer },
                { "findUserByUsername", FindUserByUsername },
                { "createLiveGame", CreateLiveGame },
                { "closeLiveGame", CloseLiveGame },
                { "createSocialGame", CreateSocialGame },
                { "acceptSocialGame", AcceptSocialGame },
                { "declineSocialGame", DeclineSocialGame },
                { "forfeitSocialGame", ForfeitSocialGame },
                { "quitSocialGame", QuitSocialGame },
                { "nudgeSocialGame", NudgeSocialGame },
                { "submitTurn", SubmitTurn },
                { "getLeaderboards", GetLeaderboards },
                { "increaseScore", IncreaseScore },
            };
        }

        long Now { get { return _store.Now; } }

        // =====================================================================
        // init, home
        // =====================================================================

        ApiReply Init(ApiRequest req)
        {
            Settings s = _store.Settings;
            JObject r = new JObject();
            r["download_url"] = req.BaseUrl + "/download";
            r["shop_version"] = s.ShopVersion;
            // The shop is sent only when the client's stored version differs and the server has one.
            r["shop_config"] = req.Get("shop_version") == s.ShopVersion ? "" : s.ShopConfig;
            r["nudge_time"] = s.NudgeTime;
            r["server_version"] = s.ServerVersion;
            r["hourly_coins_earned"] = s.HourlyCoins;
            r["ad_coins_earned"] = s.AdCoins;
            r["share_url"] = req.BaseUrl + "/share";
            r["missed_turns"] = s.MissedTurns;
            r["timeout_time"] = s.TimeoutTime;
            r["darts_tv_link"] = req.BaseUrl + "/dartstv";
            JObject ads = new JObject();
            foreach (string kind in new[] { "live", "social", "local" })
            {
                ads[kind] = new JObject { { "enabled", true }, { "upper", 2 }, { "lower", 1 } };
            }
            r["ads"] = ads;
            r["location"] = Locations();
            r["api_url"] = req.BaseUrl;
            r["coin_packs"] = new JArray(CoinPacks.Select(p => new JObject { { "product_id", (string)p[0] }, { "extra_free", (int)p[1] }, { "remove_ads", (int)p[2] } }));
            r["version"] = s.Version;
            return ApiReply.Ok(r);
        }

        JObject Locations()
        {
            JObject o = new JObject();
            foreach (string v in Venues)
            {
                o[v] = _store.Settings.Locations[v];
            }
            return o;
        }

        ApiReply HomeStatus(ApiRequest req)
        {
            Account me = req.User;
            JObject r = new JObject();
            r["pending_turns"] = _store.PendingTurns(me.Uuid);
            r["leaderboard_seconds_remaining"] = (int)Math.Max(0, _store.WeekEnd - Now);

            // Online: accounts seen in the last five minutes; per venue, players in open live games there.
            JObject online = new JObject();
            online["total_players"] = _store.Accounts.Count(a => Now - a.LastSeen <= 300);
            for (int i = 0; i < Venues.Length; i++)
            {
                online[Venues[i]] = _store.LiveGames.Values.Where(g => !g.Closed && g.Environment == i).Sum(g => string.IsNullOrEmpty(g.Opponent) ? 1 : 2);
            }
            r["online"] = online;
            r["location"] = Locations();

            // A finished week's result is shown once.
            bool weekResult = me.PendingLastBoard != null;
            r["last_board"] = me.PendingLastBoard;
            me.PendingLastBoard = null;

            if (me.Payouts.Count > 0)
            {
                int cash = me.Payouts.Sum(p => p.Cash);
                r["payout"] = new JObject
                {
                    { "count", me.Payouts.Count },
                    { "general_winnings", _store.Field(me, "general_winnings") + cash },
                    { "cash", cash },
                    { "xp", me.Payouts.Sum(p => p.Xp) }
                };
            }
            else
            {
                r["payout"] = null;
            }

            // Someone moved past this player on the weekly table: shown once, when the client has no
            // week result or payout to show first (it shows one popup per reply).
            if (!weekResult && me.Payouts.Count == 0)
            {
                r["leaderboard"] = me.PendingLeaderboardChange;
                me.PendingLeaderboardChange = null;
            }
            else
            {
                r["leaderboard"] = null;
            }
            return ApiReply.Ok(r);
        }

        /// <summary>Credits the pending payouts to the stored profile once; later calls find nothing left.</summary>
        ApiReply CollectPayout(ApiRequest req)
        {
            Account me = req.User;
            int cash = me.Payouts.Sum(p => p.Cash);
            int xp = me.Payouts.Sum(p => p.Xp);
            if (me.Payouts.Count > 0)
            {
                me.Fields["general_balance"] = (_store.Field(me, "general_balance") + cash).ToString();
                me.Fields["general_winnings"] = (_store.Field(me, "general_winnings") + cash).ToString();
                me.Fields["general_xp"] = (_store.Field(me, "general_xp") + xp).ToString();
                me.Payouts.Clear();
            }
            return ApiReply.Ok(new JObject { { "cash", cash }, { "xp", xp } });
        }

        // =====================================================================
        // accounts
        // =====================================================================

        ApiReply LoginWithEmail(ApiRequest req)
        {
            string email = req.Get("email");
            string password = req.Get("password");
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Please enter your e-mail and password.");
            }
            Account a = _store.ByEmail(email);
            if (a == null || a.Password != password)
            {
                return ApiReply.Fail(ServerApp.ErrorLogin, "Incorrect e-mail or password.");
            }
            return LoginReply(a, false);
        }

        ApiReply LoginWithFacebook(ApiRequest req)
        {
            string token = req.Get("access_token");
            if (string.IsNullOrEmpty(token))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing Facebook access token.");
            }
            Account a = _store.Accounts.FirstOrDefault(x => x.FacebookToken == token);
            bool created = false;
            if (a == null)
            {
                a = _store.NewAccount();
                a.FacebookToken = token;
                FacebookUser fb = FacebookUserFor(_store, token);
                if (!string.IsNullOrEmpty(fb.Name))
                {
                    a.FullName = fb.Name;
                    a.Placeholder = new string(fb.Name.Where(char.IsLetterOrDigit).ToArray()) + a.Id;
                }
                a.Avatar = fb.Avatar;
                a.AvatarSmall = fb.Avatar;
                created = true;
            }
            return LoginReply(a, created);
        }

        ApiReply RegisterAccount(ApiRequest req)
        {
            string email = (req.Get("email") ?? "").Trim();
            string password = req.Get("password");
            string username = (req.Get("username") ?? "").Trim();
            if (email.Length == 0 || string.IsNullOrEmpty(password))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Please enter an e-mail and a password.");
            }
            if (_store.ByEmail(email) != null)
            {
                return ApiReply.Fail(ServerApp.ErrorEmailTaken, "An account with that e-mail already exists.");
            }
            if (username.Length > 0 && _store.ByUsername(username) != null)
            {
                return ApiReply.Fail(ServerApp.ErrorUsernameTaken, "That username is taken.");
            }
            Account a = _store.NewAccount();
            a.Email = email;
            a.Password = password;
            a.Username = username;
            return LoginReply(a, true);
        }

        ApiReply LoginReply(Account a, bool created)
        {
            string token = _store.NewSession(a);
            JObject r = new JObject();
            r["User"] = UserJson(a, true);
            r["newUser"] = created;
            r["GeneralStats"] = StatsJson(a, "general");
            r["X01Stats"] = StatsJson(a, "x01");
            r["ClockStats"] = StatsJson(a, "clock");
            r["CricketStats"] = StatsJson(a, "cricket");
            ApiReply reply = ApiReply.Ok(r);
            reply.SToken = token;
            return reply;
        }

        ApiReply Logout(ApiRequest req)
        {
            if (req.SessionToken != null)
            {
                _store.Sessions.Remove(req.SessionToken);
            }
            return ApiReply.Ok(new JObject());
        }

        ApiReply PasswordReset(ApiRequest req)
        {
            Account a = _store.ByEmail(req.Get("email"));
            if (a == null)
            {
                return ApiReply.Fail(ServerApp.ErrorUnknownEmail, "No account uses that e-mail.", new JObject { { "coins", 0 } });
            }
            _store.PasswordResets.Add(new[] { a.Email, Now.ToString(CultureInfo.InvariantCulture) });
            return ApiReply.Ok(new JObject { { "coins", 0 } });
        }

        /// <summary>Stores every posted field under its own name; username, e-mail, password and the flags also update the account.</summary>
        ApiReply UpdateUser(ApiRequest req)
        {
            Account me = req.User;
            string username = req.Get("username");
            if (username != null && username.Trim().Length > 0)
            {
                Account other = _store.ByUsername(username);
                if (other != null && other != me)
                {
                    return ApiReply.Fail(ServerApp.ErrorUsernameTaken, "That username is taken.");
                }
                me.Username = username.Trim();
            }
            string email = req.Get("email");
            if (email != null && email.Trim().Length > 0)
            {
                Account other = _store.ByEmail(email);
                if (other != null && other != me)
                {
                    return ApiReply.Fail(ServerApp.ErrorEmailTaken, "An account with that e-mail already exists.");
                }
                me.Email = email.Trim();
            }
            string password = req.Get("password");
            if (!string.IsNullOrEmpty(password))
            {
                me.Password = password;
            }
            string avatar = req.Get("avatar");
            if (avatar != null && avatar.Length > 0 && avatar != me.Avatar)
            {
                me.Avatar = avatar;
                me.AvatarSmall = avatar;
            }
            foreach (KeyValuePair<string, string> kv in req.Form)
            {
                if (!BaseFields.Contains(kv.Key) && kv.Key != "password")
                {
                    me.Fields[kv.Key] = kv.Value;
                }
            }
            return ApiReply.Ok(new JObject());
        }

        ApiReply UploadAvatar(ApiRequest req)
        {
            Account me = req.User;
            if (req.FileBytes == null || req.FileBytes.Length == 0)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "No image was uploaded.");
            }
            me.AvatarBytes = req.FileBytes;
            me.AvatarVersion++;
            // One stored image; the small URL serves the same bytes.
            me.Avatar = string.Format("{0}/avatars/{1}.png?v={2}", req.BaseUrl, me.Uuid, me.AvatarVersion);
            me.AvatarSmall = string.Format("{0}/avatars/{1}_small.png?v={2}", req.BaseUrl, me.Uuid, me.AvatarVersion);
            me.Fields["avatar"] = me.Avatar;
            return ApiReply.Ok(new JObject { { "avatar", me.Avatar }, { "avatar_small", me.AvatarSmall } });
        }

        ApiReply RegisterDevice(ApiRequest req)
        {
            string provider = req.Get("provider") ?? "";
            string device = req.Get("device_id") ?? "";
            if (device.Length == 0)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing device id.");
            }
            req.User.Devices.RemoveAll(d => d[1] == device);
            req.User.Devices.Add(new[] { provider, device });
            return ApiReply.Ok(new JObject());
        }

        ApiReply UpdateDartStatus(ApiRequest req)
        {
            string id = req.Get("unique_id");
            if (string.IsNullOrEmpty(id))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing unique_id.", new JObject { { "pending_turns", _store.PendingTurns(req.User.Uuid) } });
            }
            req.User.Darts[id] = new[] { req.Int("owned"), req.Int("viewed") };
            return ApiReply.Ok(new JObject { { "pending_turns", _store.PendingTurns(req.User.Uuid) } });
        }

        /// <summary>The player's own details (full) or what others see of a player.</summary>
        JObject UserJson(Account a, bool own)
        {
            JObject u = new JObject();
            u["id"] = a.Id.ToString(CultureInfo.InvariantCulture);
            u["uuid"] = a.Uuid;
            u["username"] = a.Username;
            u["placeholder_username"] = a.Placeholder;
            u["avatar"] = a.Avatar;
            u["avatar_small"] = a.AvatarSmall;
            u["fullname"] = a.FullName;
            u["dart"] = _store.Text(a, "dart");
            if (own)
            {
                u["email"] = a.Email;
                u["removed_ads"] = _store.Text(a, "removed_ads") == "1";
                u["notifications"] = _store.Text(a, "notifications") != "0";
                u["last_collection"] = _store.Field(a, "last_collection");
                // Until a dart has been uploaded the client keeps its own.
                u["new_user"] = string.IsNullOrEmpty(_store.Text(a, "dart"));
                u["owned_darts"] = a.Darts.Count == 0 ? "" : new JObject
                {
                    { "ds", new JArray(a.Darts.Select(d => new JObject { { "u", d.Key }, { "o", d.Value[0] }, { "v", d.Value[1] } })) }
                }.ToString(Formatting.None);
                u["chat_items"] = _store.Text(a, "chat_items");
                u["ai_profiles"] = _store.Text(a, "ai_profiles");
            }
            return u;
        }

        /// <summary>
        /// Stats as uploaded under "{group}_name", returned without the prefix. A name that starts with a
        /// number gets it spelled out (cricket_5_marks_plus -> five_marks_plus) or, for larger numbers,
        /// "num_" in front (x01_180s -> num_180s). Known names default to 0; unknown uploaded names pass through.
        /// </summary>
        JObject StatsJson(Account a, string group)
        {
            JObject o = new JObject();
            foreach (string key in StatKeys[group])
            {
                o[key] = 0;
            }
            string prefix = group + "_";
            foreach (KeyValuePair<string, string> kv in a.Fields)
            {
                if (!kv.Key.StartsWith(prefix, StringComparison.Ordinal))
                {
                    continue;
                }
                string name = StatName(kv.Key.Substring(prefix.Length));
                long l;
                double d;
                if (long.TryParse(kv.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                {
                    o[name] = l;
                }
                else if (double.TryParse(kv.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    o[name] = d;
                }
                else
                {
                    o[name] = kv.Value;
                }
            }
            return o;
        }

        static readonly string[] Words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };

        static string StatName(string name)
        {
            if (name.Length == 0 || !char.IsDigit(name[0]))
            {
                return name;
            }
            int n = 0;
            while (n < name.Length && char.IsDigit(name[n]))
            {
                n++;
            }
            if (n == 1 && name.Length > 1 && name[1] == '_')
            {
                return Words[name[0] - '0'] + name.Substring(1);
            }
            return "num_" + name;
        }

        /// <summary>Another player as the viewer sees them (OpponentProfileDetails).</summary>
        JObject Profile(Account viewer, Account a)
        {
            JObject p = new JObject();
            p["User"] = UserJson(a, false);
            p["GeneralStats"] = StatsJson(a, "general");
            p["X01Stats"] = StatsJson(a, "x01");
            p["ClockStats"] = StatsJson(a, "clock");
            p["CricketStats"] = StatsJson(a, "cricket");
            p["Scores"] = new JObject
            {
                { "player", viewer == null ? 0 : _store.WinsOf(viewer.Uuid, a.Uuid) },
                { "opponent", viewer == null ? 0 : _store.WinsOf(a.Uuid, viewer.Uuid) }
            };
            return p;
        }

        ApiReply PlayerReply(Account viewer, Account a)
        {
            return ApiReply.Ok(new JObject { { "User", Profile(viewer, a) } });
        }

        ApiReply GetPlayerById(ApiRequest req)
        {
            Account a = _store.ByUuid(req.Get("player_token"));
            if (a == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "Player not found.");
            }
            return PlayerReply(req.User, a);
        }

        ApiReply FindUserByUsername(ApiRequest req)
        {
            Account a = _store.ByUsername(req.Get("username"));
            if (a == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "No player has that username.");
            }
            if (a == req.User)
            {
                return ApiReply.Fail(ServerApp.ErrorSelf, "You cannot challenge yourself.");
            }
            return PlayerReply(req.User, a);
        }

        /// <summary>
        /// Another real account with a username: one that can afford the buy-in first, then the most
        /// recently seen, then the one with the fewest games against the caller.
        /// </summary>
        ApiReply SmartMatchPlayer(ApiRequest req)
        {
            Account me = req.User;
            int buyin = req.Int("buyin");
            Account pick = _store.Accounts
                .Where(a => a != me && a.Username.Length > 0 && !a.Blocked.Contains(me.Uuid) && !me.Blocked.Contains(a.Uuid))
                .OrderByDescending(a => _store.Field(a, "general_balance") >= buyin)
                .ThenByDescending(a => a.LastSeen)
                .ThenBy(a => _store.Games.Values.Count(g => g.Has(me.Uuid) && g.Has(a.Uuid)))
                .FirstOrDefault();
            if (pick == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "No opponent is available right now.");
            }
            return PlayerReply(me, pick);
        }

        // =====================================================================
        // friends
        // =====================================================================

        public static FacebookUser FacebookUserFor(Store store, string token)
        {
            FacebookUser fb;
            if (!store.Facebook.TryGetValue(token, out fb))
            {
                fb = new FacebookUser { Token = token };
                store.Facebook[token] = fb;
            }
            return fb;
        }

        JObject FriendJson(Account me, Account other, int status, bool requester)
        {
            JObject g = StatsJson(other, "general");
            return new JObject
            {
                { "status", status },
                { "requester", requester },
                { "User", UserJson(other, false) },
                { "GeneralStats", g }
            };
        }

        ApiReply GetFriends(ApiRequest req)
        {
            Account me = req.User;
            string token = req.Get("access_token");
            if (!string.IsNullOrEmpty(token) && me.FacebookToken == null && !_store.Accounts.Any(a => a.FacebookToken == token))
            {
                me.FacebookToken = token;
            }
            JArray friends = new JArray();
            foreach (Account other in _store.Accounts)
            {
                if (other == me)
                {
                    continue;
                }
                int status = _store.FriendStatus(me, other);
                if (status == 0)
                {
                    continue;
                }
                Friendship f = _store.FriendshipOf(me.Uuid, other.Uuid);
                friends.Add(FriendJson(me, other, status, status == 3 && f != null && f.Requester == me.Uuid));
            }
            JArray invitable = new JArray();
            FacebookUser fb;
            if (me.FacebookToken != null && _store.Facebook.TryGetValue(me.FacebookToken, out fb))
            {
                foreach (string friendToken in fb.Friends)
                {
                    if (_store.Accounts.Any(a => a.FacebookToken == friendToken))
                    {
                        continue;
                    }
                    FacebookUser f = FacebookUserFor(_store, friendToken);
                    invitable.Add(new JObject { { "name", f.Name }, { "avatar", f.Avatar }, { "token", f.Token } });
                }
            }
            return ApiReply.Ok(new JObject { { "friends", friends }, { "invitable_friends", invitable } });
        }

        /// <summary>Players whose username or full name contains the text; status is this player's link to them (0 none).</summary>
        ApiReply FindFriends(ApiRequest req)
        {
            Account me = req.User;
            string name = (req.Get("name") ?? "").Trim();
            JArray friends = new JArray();
            if (name.Length > 0)
            {
                foreach (Account other in _store.Accounts.Where(a => a != me && a.Username.Length > 0 &&
                    (a.Username.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0 || a.FullName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)).Take(50))
                {
                    int status = _store.FriendStatus(me, other);
                    Friendship f = _store.FriendshipOf(me.Uuid, other.Uuid);
                    friends.Add(FriendJson(me, other, status, status == 3 && f != null && f.Requester == me.Uuid));
                }
            }
            return ApiReply.Ok(new JObject { { "friends", friends }, { "invitable_friends", new JArray() } });
        }

        /// <summary>Sends a request; a request the other player already sent is accepted instead.</summary>
        ApiReply AddFriend(ApiRequest req)
        {
            Account me = req.User;
            Account other = _store.ByUuid(req.Get("uuid"));
            if (other == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "Player not found.");
            }
            if (other == me)
            {
                return ApiReply.Fail(ServerApp.ErrorSelf, "You cannot add yourself.");
            }
            Friendship f = _store.FriendshipOf(me.Uuid, other.Uuid);
            if (f == null)
            {
                if (!other.Blocked.Contains(me.Uuid))
                {
                    _store.Friendships.Add(new Friendship { A = me.Uuid, B = other.Uuid, Requester = me.Uuid });
                }
            }
            else if (!f.Accepted && f.Requester == other.Uuid)
            {
                f.Accepted = true;
            }
            me.Blocked.Remove(other.Uuid);
            return ApiReply.Ok(new JObject());
        }

        /// <summary>status: accept (a request sent to this player), deny, remove (also cancels an own request), block.</summary>
        ApiReply ManageFriend(ApiRequest req)
        {
            Account me = req.User;
            Account other = _store.ByUuid(req.Get("uuid"));
            if (other == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "Player not found.");
            }
            Friendship f = _store.FriendshipOf(me.Uuid, other.Uuid);
            switch ((req.Get("status") ?? "").ToLowerInvariant())
            {
                case "accept":
                    if (f == null)
                    {
                        return ApiReply.Fail(ServerApp.ErrorNoPlayer, "There is no friend request from that player.");
                    }
                    if (f.Requester == me.Uuid && !f.Accepted)
                    {
                        return ApiReply.Fail(ServerApp.ErrorSelf, "You cannot accept your own request.");
                    }
                    f.Accepted = true;
                    break;
                case "deny":
                case "remove":
                    if (f != null)
                    {
                        _store.Friendships.Remove(f);
                    }
                    break;
                case "block":
                    if (f != null)
                    {
                        _store.Friendships.Remove(f);
                    }
                    me.Blocked.Add(other.Uuid);
                    break;
                default:
                    return ApiReply.Fail(ServerApp.ErrorMissingField, "Unknown friend status.");
            }
            return ApiReply.Ok(new JObject());
        }

        // =====================================================================
        // turn-based games
        // =====================================================================

        Game FindGame(ApiRequest req, out ApiReply error, object errorResponse = null)
        {
            error = null;
            Game g;
            string token = req.Get("game_token");
            if (string.IsNullOrEmpty(token) || !_store.Games.TryGetValue(token, out g) || !g.Has(req.User.Uuid))
            {
                error = ApiReply.Fail(ServerApp.ErrorNoGame, "Game not found.", errorResponse);
                return null;
            }
            return g;
        }

        /// <summary>FindGame for a game still being played: a finished one is error 9000.</summary>
        Game FindOpenGame(ApiRequest req, out ApiReply error, object errorResponse = null)
        {
            Game g = FindGame(req, out error, errorResponse);
            if (g != null && g.Over)
            {
                error = ApiReply.Fail(ServerApp.ErrorGameOver, "This game is over.", errorResponse);
                return null;
            }
            return g;
        }

        static string Updated(long unix)
        {
            return DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.ToString("d MMM yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The game as the viewer sees it (TurnsDetails): player one is the viewer. turn_data, chat and
        /// prethrow_score are the opponent's last turn; match_stats and cricket_scoreboard hold the viewer's
        /// latest and the opponent's before that turn, so replaying it brings the opponent up to date.
        /// </summary>
        JObject TurnsJson(Game g, string viewer)
        {
            string opp = g.Other(viewer);
            Seat me = g.Seats[viewer];
            Seat them = g.Seats[opp];
            JObject t = new JObject();
            t["uuid"] = opp;
            t["game_token"] = g.Token;
            t["game_type"] = g.Type;
            t["environment"] = g.Environment;
            t["prize"] = g.Prize;
            t["won_xp"] = g.WonXp;
            t["loss_xp"] = g.LossXp;
            t["iap_name_for_rematch"] = g.IapName;
            t["ranked"] = g.Ranked;
            t["first_turn"] = me.Turns == 0;
            t["game_accepted"] = g.Accepted;
            t["sequence_number"] = g.Sequence;
            t["turn_data"] = them.Turns > 0 && them.LastDarts != null ? them.LastDarts.DeepClone() : null;
            t["player_one_score"] = me.Score;
            t["player_two_score"] = them.Score;
            t["prethrow_score"] = them.PrevScore;
            if (me.Stats != null || them.PrevStats != null)
            {
                t["match_stats"] = new JArray(me.Stats ?? JValue.CreateNull(), them.PrevStats ?? JValue.CreateNull()).ToString(Formatting.None);
            }
            else
            {
                t["match_stats"] = null;
            }
            if (me.Board != null || them.PrevBoard != null)
            {
                JObject boards = new JObject
                {
                    { "player_one_board", me.Board ?? new JArray() },
                    { "player_two_board", them.PrevBoard ?? new JArray() }
                };
                t["cricket_scoreboard"] = new JObject { { "cricket_scoreboard", boards } }.ToString(Formatting.None);
            }
            else
            {
                t["cricket_scoreboard"] = null;
            }
            t["chat"] = them.Turns > 0 && them.LastChat != null ? them.LastChat.DeepClone() : null;
            t["last_nudge"] = g.LastNudge;
            t["updated"] = Updated(g.Updated);
            return t;
        }

        JArray Profiles(Account viewer, IEnumerable<string> uuids)
        {
            JArray list = new JArray();
            foreach (string uuid in uuids.Distinct())
            {
                Account a = _store.ByUuid(uuid);
                if (a != null)
                {
                    list.Add(Profile(viewer, a));
                }
            }
            return list;
        }

        List<Game> YourTurns(string uuid)
        {
            return _store.Games.Values.Where(g => !g.Over && g.Turn == uuid).OrderByDescending(g => g.Updated).ToList();
        }

        List<Game> TheirTurns(string uuid)
        {
            return _store.Games.Values.Where(g => !g.Over && g.Has(uuid) && g.Turn != uuid).OrderByDescending(g => g.Updated).ToList();
        }

        /// <summary>The latest decided game (finished or forfeited) against each opponent.</summary>
        List<Game> RecentGames(string uuid)
        {
            return _store.Games.Values.Where(g => g.Has(uuid) && g.Winner != null)
                .OrderByDescending(g => g.Updated)
                .GroupBy(g => g.Other(uuid)).Select(grp => grp.First()).ToList();
        }

        JObject GamesDetail(Account me, List<Game> yourTurns)
        {
            return new JObject
            {
                { "your_turns", new JArray(yourTurns.Select(g => TurnsJson(g, me.Uuid))) },
                { "their_turn_count", TheirTurns(me.Uuid).Count },
                { "recent_players_count", RecentGames(me.Uuid).Count },
                { "user_profiles", Profiles(me, yourTurns.Select(g => g.Other(me.Uuid))) }
            };
        }

        ApiReply GetGames(ApiRequest req)
        {
            return ApiReply.Ok(GamesDetail(req.User, YourTurns(req.User.Uuid)));
        }

        ApiReply GetTheirTurns(ApiRequest req)
        {
            List<Game> games = TheirTurns(req.User.Uuid);
            return ApiReply.Ok(new JObject
            {
                { "their_turns", new JArray(games.Select(g => TurnsJson(g, req.User.Uuid))) },
                { "user_profiles", Profiles(req.User, games.Select(g => g.Other(req.User.Uuid))) }
            });
        }

        ApiReply GetRecentPlayers(ApiRequest req)
        {
            List<Game> games = RecentGames(req.User.Uuid);
            return ApiReply.Ok(new JObject
            {
                { "recent_players", new JArray(games.Select(g => TurnsJson(g, req.User.Uuid))) },
                { "user_profiles", Profiles(req.User, games.Select(g => g.Other(req.User.Uuid))) }
            });
        }

        /// <summary>The game a push notification names, when it is this player's turn in it.</summary>
        ApiReply GetSocialGameByToken(ApiRequest req)
        {
            ApiReply error;
            Game g = FindOpenGame(req, out error);
            if (g == null)
            {
                return error;
            }
            if (g.Turn != req.User.Uuid)
            {
                return ApiReply.Fail(ServerApp.ErrorNotYourTurn, "It is not your turn in this game.");
            }
            return ApiReply.Ok(GamesDetail(req.User, new List<Game> { g }));
        }

        ApiReply CreateSocialGame(ApiRequest req)
        {
            Account me = req.User;
            Account other = _store.ByUuid(req.Get("opponent_uuid"));
            if (other == null)
            {
                return ApiReply.Fail(ServerApp.ErrorNoPlayer, "Opponent not found.");
            }
            if (other == me)
            {
                return ApiReply.Fail(ServerApp.ErrorSelf, "You cannot challenge yourself.");
            }
            string type = (req.Get("type") ?? "").Trim().ToLowerInvariant();
            if (type.Length == 0)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing game type.");
            }
            Game g = new Game();
            g.Token = Guid.NewGuid().ToString("N");
            g.Creator = me.Uuid;
            g.Opponent = other.Uuid;
            g.Type = type;
            g.Environment = req.Int("environment");
            g.Prize = req.Int("prize");
            g.WonXp = req.Int("won_xp");
            g.LossXp = req.Int("loss_xp");
            g.IapName = req.Get("iap_name_for_rematch") ?? "";
            g.Ranked = req.Bool("ranked");
            g.Created = g.Updated = Now;
            // The creator throws first.
            g.Turn = me.Uuid;
            int start = Game.StartScore(type);
            foreach (string uuid in new[] { me.Uuid, other.Uuid })
            {
                g.Seats[uuid] = new Seat { Uuid = uuid, Score = start, PrevScore = start };
            }
            _store.Games[g.Token] = g;
            return ApiReply.Ok(new JObject { { "game_token", g.Token } });
        }

        ApiReply AcceptSocialGame(ApiRequest req)
        {
            ApiReply error;
            Game g = FindOpenGame(req, out error);
            if (g == null)
            {
                return error;
            }
            if (req.User.Uuid == g.Creator)
            {
                return ApiReply.Fail(ServerApp.ErrorSelf, "You started this game.");
            }
            g.Accepted = true;
            g.Updated = Now;
            return ApiReply.Ok(new JObject());
        }

        /// <summary>The challenged player turns the game down; the challenger's stake comes back as a payout.</summary>
        ApiReply DeclineSocialGame(ApiRequest req)
        {
            ApiReply error;
            Game g = FindOpenGame(req, out error);
            if (g == null)
            {
                return error;
            }
            if (req.User.Uuid == g.Creator || g.Accepted)
            {
                return ApiReply.Fail(ServerApp.ErrorCannotQuit, "This game can no longer be declined.");
            }
            End(g, "declined", null);
            _store.AddPayout(g.Creator, "declined", g, g.Stake, 0);
            return ApiReply.Ok(new JObject());
        }

        void End(Game g, string status, string winner)
        {
            g.Status = status;
            g.Winner = winner;
            g.Turn = null;
            g.Updated = Now;
            if (winner != null)
            {
                _store.AddWin(winner, g.Other(winner));
            }
        }

        /// <summary>
        /// The player gives the game up: the opponent wins it and, if they had paid in, gets the prize and
        /// the win XP as a payout. coins = the stake the player loses.
        /// </summary>
        ApiReply ForfeitSocialGame(ApiRequest req)
        {
            ApiReply error;
            JObject none = new JObject { { "coins", 0 } };
            Game g = FindOpenGame(req, out error, none);
            if (g == null)
            {
                return error;
            }
            string opp = g.Other(req.User.Uuid);
            bool oppPaid = opp == g.Creator || g.Accepted;
            End(g, "forfeited", opp);
            if (oppPaid)
            {
                _store.AddPayout(opp, "forfeit", g, g.Prize, g.WonXp);
            }
            return ApiReply.Ok(new JObject { { "coins", g.Stake } });
        }

        /// <summary>
        /// Quitting is allowed before the challenged player has accepted, or while the quitter has not
        /// finished a turn yet; the quitter's stake comes back (coins) and an opponent who had paid in gets
        /// theirs back as a payout. Otherwise the game must be forfeited.
        /// </summary>
        ApiReply QuitSocialGame(ApiRequest req)
        {
            ApiReply error;
            JObject none = new JObject { { "coins", 0 } };
            Game g = FindOpenGame(req, out error, none);
            if (g == null)
            {
                return error;
            }
            string me = req.User.Uuid;
            if (g.Accepted && g.Seats[me].Turns > 0)
            {
                return ApiReply.Fail(ServerApp.ErrorCannotQuit, "This game is under way; it can only be forfeited.", none);
            }
            string opp = g.Other(me);
            bool mePaid = me == g.Creator || g.Accepted;
            bool oppPaid = opp == g.Creator || g.Accepted;
            End(g, "quit", null);
            if (oppPaid)
            {
                _store.AddPayout(opp, "quit", g, g.Stake, 0);
            }
            return ApiReply.Ok(new JObject { { "coins", mePaid ? g.Stake : 0 } });
        }

        /// <summary>Reminds the opponent whose turn it is; once per nudge_time seconds (init) per game.</summary>
        ApiReply NudgeSocialGame(ApiRequest req)
        {
            ApiReply error;
            JObject none = new JObject { { "coins", 0 } };
            Game g = FindOpenGame(req, out error, none);
            if (g == null)
            {
                return error;
            }
            string opp = g.Other(req.User.Uuid);
            if (g.Turn != opp)
            {
                return ApiReply.Fail(ServerApp.ErrorNotYourTurn, "It is your turn in this game.", none);
            }
            long wait = g.LastNudge + _store.Settings.NudgeTime - Now;
            if (g.LastNudge > 0 && wait > 0)
            {
                Account o = _store.ByUuid(opp);
                return ApiReply.Fail(ServerApp.ErrorNudgeTooSoon, string.Format(CultureInfo.InvariantCulture,
                    "You have already nudged {0}. You can nudge again in {1:0.#} hours.", o == null ? "them" : o.Username, wait / 3600.0), none);
            }
            g.LastNudge = Now;
            Account target = _store.ByUuid(opp);
            if (target != null)
            {
                target.Nudged++;
            }
            return ApiReply.Ok(none);
        }

        /// <summary>
        /// Stores the turn (data = {"request":{game_token, score, darts, user_complete, darts_thrown,
        /// cricket_scoreboard:{cricket_scoreboard:{player_one_board, player_two_board}}, turn, sequence_number,
        /// chat, match_stats}}) and passes the turn on. The first user_complete decides the winner and the
        /// game goes to the loser to watch the last turn; the loser's own user_complete closes it. A turn for
        /// a closed game gets 9000. A turn already stored (same sequence) is answered 0 again.
        /// </summary>
        ApiReply SubmitTurn(ApiRequest req)
        {
            Account me = req.User;
            JObject pending = new JObject { { "pending_turns", _store.PendingTurns(me.Uuid) } };
            JObject data;
            try
            {
                data = JObject.Parse(req.Get("data") ?? "");
            }
            catch (JsonException)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "The turn data could not be read.", pending);
            }
            JObject turn = data["request"] as JObject;
            if (turn == null)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "The turn data has no request.", pending);
            }
            string token = (string)turn["game_token"];
            Game g;
            if (string.IsNullOrEmpty(token) || !_store.Games.TryGetValue(token, out g) || !g.Has(me.Uuid))
            {
                return ApiReply.Fail(ServerApp.ErrorNoGame, "Game not found.", pending);
            }
            int sequence = turn["sequence_number"] != null && turn["sequence_number"].Type == JTokenType.Integer ? (int)turn["sequence_number"] : g.Sequence + 1;
            if (g.Over)
            {
                return ApiReply.Fail(ServerApp.ErrorGameOver, "This game is over.", pending);
            }
            if (sequence <= g.Sequence)
            {
                // Sent again (the reply was lost, or the client's saved queue still holds it): already stored.
                return ApiReply.Ok(pending);
            }
            if (g.Turn != me.Uuid)
            {
                return ApiReply.Fail(ServerApp.ErrorNotYourTurn, "It is not your turn in this game.", pending);
            }
            if (me.Uuid == g.Opponent && !g.Accepted)
            {
                g.Accepted = true;
            }

            Seat seat = g.Seats[me.Uuid];
            seat.PrevScore = seat.Score;
            if (turn["score"] != null && turn["score"].Type == JTokenType.Integer)
            {
                seat.Score = (int)turn["score"];
            }
            seat.PrevStats = seat.Stats;
            string stats = (string)turn["match_stats"];
            if (!string.IsNullOrEmpty(stats))
            {
                try
                {
                    JArray list = JArray.Parse(stats);
                    if (list.Count > 0 && list[0].Type != JTokenType.Null)
                    {
                        seat.Stats = list[0];
                    }
                }
                catch (JsonException)
                {
                }
            }
            seat.PrevBoard = seat.Board;
            JToken board = turn.SelectToken("cricket_scoreboard.cricket_scoreboard.player_one_board");
            if (board != null && board.Type == JTokenType.Array)
            {
                seat.Board = board;
            }
            seat.LastDarts = turn["darts"] is JArray ? turn["darts"] : new JArray();
            seat.LastChat = turn["chat"] is JArray ? turn["chat"] : null;
            if (turn["darts_thrown"] != null && turn["darts_thrown"].Type == JTokenType.Integer)
            {
                seat.DartsThrown = (int)turn["darts_thrown"];
            }
            seat.Turns++;
            g.Sequence++;
            g.Updated = Now;

            string opp = g.Other(me.Uuid);
            bool complete = turn["user_complete"] != null && turn["user_complete"].Type == JTokenType.Boolean && (bool)turn["user_complete"];
            if (complete)
            {
                seat.Completed = true;
                if (g.Winner == null)
                {
                    // The winner's last turn: the loser sees it next.
                    g.Winner = me.Uuid;
                    _store.AddWin(me.Uuid, opp);
                    g.Turn = opp;
                }
                else
                {
                    g.Status = "finished";
                    g.Turn = null;
                }
            }
            else
            {
                g.Turn = opp;
            }
            return ApiReply.Ok(new JObject { { "pending_turns", _store.PendingTurns(me.Uuid) } });
        }

        // =====================================================================
        // live games
        // =====================================================================

        ApiReply CreateLiveGame(ApiRequest req)
        {
            string token = req.Get("game_token");
            if (string.IsNullOrEmpty(token))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing game token.");
            }
            LiveGame g = new LiveGame
            {
                Token = token,
                Master = req.User.Uuid,
                Opponent = req.Get("opponent_uuid"),
                Type = req.Get("type"),
                Environment = req.Int("environment"),
                Prize = req.Int("prize"),
                WonXp = req.Int("won_xp"),
                LossXp = req.Int("loss_xp"),
                Ranked = req.Bool("ranked"),
                Created = Now
            };
            _store.LiveGames[token] = g;
            return ApiReply.Ok(new JObject { { "game_token", token } });
        }

        /// <summary>Records the result; a game whose create never arrived is recorded here.</summary>
        ApiReply CloseLiveGame(ApiRequest req)
        {
            string token = req.Get("game_token");
            if (string.IsNullOrEmpty(token))
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Missing game token.");
            }
            LiveGame g;
            if (!_store.LiveGames.TryGetValue(token, out g))
            {
                g = new LiveGame { Token = token, Master = req.User.Uuid, Created = Now };
                _store.LiveGames[token] = g;
            }
            if (!g.Closed)
            {
                g.Closed = true;
                g.ClosedAt = Now;
                bool masterWon = req.Bool("master_won");
                g.Winner = masterWon ? g.Master : g.Opponent;
                if (!string.IsNullOrEmpty(g.Opponent))
                {
                    _store.AddWin(g.Winner, masterWon ? g.Opponent : g.Master);
                }
            }
            return ApiReply.Ok(new JObject());
        }

        // =====================================================================
        // leaderboards
        // =====================================================================

        JObject Entry(string uuid, List<string> order, int oldPosition)
        {
            Account a = _store.ByUuid(uuid);
            int pos = order.IndexOf(uuid) + 1;
            return new JObject
            {
                { "position", pos },
                { "old_position", oldPosition > 0 ? oldPosition : pos },
                { "username", a.Username.Length > 0 ? a.Username : a.Placeholder },
                { "fullname", a.FullName },
                { "xp", _store.Field(a, "general_xp") },
                { "score", _store.WeekScoreOf(uuid) },
                { "avatar_small", a.AvatarSmall },
                { "uuid", uuid }
            };
        }

        JObject Board(Account me, List<string> order, List<int> prizes)
        {
            return new JObject
            {
                { "prizes", new JArray(prizes) },
                { "player_board", order.Contains(me.Uuid) ? Entry(me.Uuid, order, 0) : null },
                { "board", new JArray(order.Take(100).Select(u => Entry(u, order, 0))) }
            };
        }

        ApiReply GetLeaderboards(ApiRequest req)
        {
            Account me = req.User;
            return ApiReply.Ok(new JObject
            {
                { "leaderboard_seconds_remaining", (int)Math.Max(0, _store.WeekEnd - Now) },
                { "friends", Board(me, _store.FriendOrder(me), _store.Settings.FriendPrizes) },
                { "world", Board(me, _store.WorldOrder(), _store.Settings.WorldPrizes) }
            });
        }

        /// <summary>
        /// Adds a ranked win's prize to the weekly score. When the player moves up the world table,
        /// rank_change is 1, opponent is the player passed (who sees the change once on homeStatus).
        /// </summary>
        ApiReply IncreaseScore(ApiRequest req)
        {
            Account me = req.User;
            int score = req.Int("score");
            if (score < 0)
            {
                return ApiReply.Fail(ServerApp.ErrorMissingField, "Bad score.");
            }
            List<string> before = _store.WorldOrder();
            int oldPos = before.Contains(me.Uuid) ? before.IndexOf(me.Uuid) + 1 : before.Count + 1;
            WeekScore ws;
            if (!_store.WeekScores.TryGetValue(me.Uuid, out ws))
            {
                ws = new WeekScore();
                _store.WeekScores[me.Uuid] = ws;
            }
            ws.Score += score;
            ws.Order = ++_store.ScoreOrder;
            List<string> after = _store.WorldOrder();
            int newPos = after.IndexOf(me.Uuid) + 1;
            JObject r = new JObject();
            if (newPos > 0 && newPos < oldPos && newPos <= before.Count)
            {
                string passed = before[newPos - 1];
                JObject user = Entry(me.Uuid, after, oldPos);
                JObject opponent = Entry(passed, after, newPos);
                r["rank_change"] = 1;
                r["user"] = user;
                r["opponent"] = opponent;
                Account other = _store.ByUuid(passed);
                other.PendingLeaderboardChange = new JObject { { "rank_change", 1 }, { "user", opponent.DeepClone() }, { "opponent", user.DeepClone() } };
            }
            else
            {
                r["rank_change"] = 0;
                r["user"] = newPos > 0 ? Entry(me.Uuid, after, oldPos) : null;
                r["opponent"] = null;
            }
            return ApiReply.Ok(r);
        }
    }
}
