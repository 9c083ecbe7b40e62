// Stand-in for the game's back-end server: the in-memory records (accounts, sessions, friends, turn-based
// games, live games, weekly leaderboard). One process, nothing on disk; every reply is computed from these.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StubServer
{
    public class Account
    {
        public int Id;
        public string Uuid;
        public string Email = "";
        public string Password = "";
        public string Username = "";
        public string Placeholder = "";
        public string FullName = "";
        public string FacebookToken;
        public string Avatar = "";
        public string AvatarSmall = "";
        public byte[] AvatarBytes;
        public int AvatarVersion;
        /// <summary>Every field updateUser posted, under the name it was posted with (general_xp, x01_..., dart, ...).</summary>
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        /// <summary>Dart part status by unique_id: owned, viewed.</summary>
        public Dictionary<string, int[]> Darts = new Dictionary<string, int[]>();
        public List<string[]> Devices = new List<string[]>();
        public List<Payout> Payouts = new List<Payout>();
        public JObject PendingLastBoard;
        public JObject PendingLeaderboardChange;
        public long LastSeen;
        public int Nudged;
        public HashSet<string> Blocked = new HashSet<string>();
    }

    public class Payout
    {
        public string Reason;
        public string GameToken;
        public int Cash;
        public int Xp;
    }

    /// <summary>One player's side of a turn-based game.</summary>
    public class Seat
    {
        public string Uuid;
        public int Turns;
        public int Score;
        public int PrevScore;
        public JToken Stats;
        public JToken PrevStats;
        public JToken Board;
        public JToken PrevBoard;
        public JToken LastDarts;
        public JToken LastChat;
        public int DartsThrown;
        public bool Completed;
    }

    public class Game
    {
        public string Token;
        public string Creator;
        public string Opponent;
        public string Type;
        public int Environment;
        public int Prize;
        public int WonXp;
        public int LossXp;
        public string IapName = "";
        public bool Ranked;
        public bool Accepted;
        /// <summary>active, finished, forfeited, quit, declined.</summary>
        public string Status = "active";
        public string Turn;
        public string Winner;
        public int Sequence;
        public long LastNudge;
        public long Created;
        public long Updated;
        public Dictionary<string, Seat> Seats = new Dictionary<string, Seat>();

        public bool Over { get { return Status != "active"; } }

        public string Other(string uuid)
        {
            return uuid == Creator ? Opponent : Creator;
        }

        public bool Has(string uuid)
        {
            return uuid == Creator || uuid == Opponent;
        }

        public int Stake { get { return Prize / 2; } }

        /// <summary>Start score of the mode, as the game's menus set it.</summary>
        public static int StartScore(string type)
        {
            switch (type)
            {
                case "501": return 501;
                case "301": return 301;
                case "atc": return 1;
                default: return 0;
            }
        }
    }

    public class LiveGame
    {
        public string Token;
        public string Master;
        public string Opponent;
        public string Type;
        public int Environment;
        public int Prize;
        public int WonXp;
        public int LossXp;
        public bool Ranked;
        public long Created;
        public bool Closed;
        public long ClosedAt;
        public string Winner;
    }

    public class Friendship
    {
        public string A;
        public string B;
        public string Requester;
        public bool Accepted;
    }

    public class WeekScore
    {
        public int Score;
        public long Order;
    }

    public class FacebookUser
    {
        public string Token;
        public string Name = "";
        public string Avatar = "";
        public HashSet<string> Friends = new HashSet<string>();
    }

    /// <summary>Server settings returned by init; changeable with POST /admin/settings.</summary>
    public class Settings
    {
        public string ShopVersion = "1";
        public string ShopConfig = "";
        public int NudgeTime = 86400;
        public string ServerVersion = "1.0.0 (stand-in)";
        public int HourlyCoins = 25;
        public int AdCoins = 15;
        public int MissedTurns = 2;
        public int TimeoutTime = 30;
        public string Version = "1.0";
        // The two newest venues stay closed until opened with /admin/settings (location_rome=1), which
        // the game announces once with its venue-opened popup.
        public Dictionary<string, bool> Locations = new Dictionary<string, bool>
        {
            { "local", true }, { "speedys", true }, { "graceland", true }, { "rome", false }, { "beijing", false }
        };
        public List<int> WorldPrizes = new List<int> { 10000, 5000, 2500 };
        public List<int> FriendPrizes = new List<int> { 2500, 1000, 500 };
    }

    public class Store
    {
        public readonly object Lock = new object();
        public Settings Settings = new Settings();
        public List<Account> Accounts = new List<Account>();
        public Dictionary<string, string> Sessions = new Dictionary<string, string>();
        public Dictionary<string, Game> Games = new Dictionary<string, Game>();
        public Dictionary<string, LiveGame> LiveGames = new Dictionary<string, LiveGame>();
        public List<Friendship> Friendships = new List<Friendship>();
        public Dictionary<string, FacebookUser> Facebook = new Dictionary<string, FacebookUser>();
        public List<string[]> PasswordResets = new List<string[]>();
        /// <summary>Head-to-head wins: key "winner|loser".</summary>
        public Dictionary<string, int> Wins = new Dictionary<string, int>();
        public Dictionary<string, WeekScore> WeekScores = new Dictionary<string, WeekScore>();
        public int Week = 1;
        public long WeekEnd;
        public long ScoreOrder;
        public long TimeOffset;

        public Store()
        {
            WeekEnd = NextMonday(Now);
        }

        public long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + TimeOffset; } }

        public static long NextMonday(long unix)
        {
            DateTime t = DateTimeOffset.FromUnixTimeSeconds(unix).UtcDateTime.Date;
            int days = ((int)DayOfWeek.Monday - (int)t.DayOfWeek + 7) % 7;
            if (days == 0)
            {
                days = 7;
            }
            return new DateTimeOffset(t.AddDays(days), TimeSpan.Zero).ToUnixTimeSeconds();
        }

        public Account ByUuid(string uuid)
        {
            return string.IsNullOrEmpty(uuid) ? null : Accounts.FirstOrDefault(a => a.Uuid == uuid);
        }

        public Account ByEmail(string email)
        {
            return string.IsNullOrEmpty(email) ? null : Accounts.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Account ByUsername(string username)
        {
            return string.IsNullOrEmpty(username) ? null : Accounts.FirstOrDefault(a => string.Equals(a.Username, username.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Account NewAccount()
        {
            Account a = new Account();
            a.Id = Accounts.Count + 1;
            a.Uuid = Guid.NewGuid().ToString("N");
            a.Placeholder = "Player" + (1000 + a.Id);
            // The game's own starting balance for a new profile.
            a.Fields["general_balance"] = "200";
            a.LastSeen = Now;
            Accounts.Add(a);
            return a;
        }

        public string NewSession(Account a)
        {
            string token = Guid.NewGuid().ToString("N");
            Sessions[token] = a.Uuid;
            a.LastSeen = Now;
            return token;
        }

        public int Field(Account a, string key, int fallback = 0)
        {
            string v;
            int i;
            if (a.Fields.TryGetValue(key, out v) && int.TryParse(v, out i))
            {
                return i;
            }
            return fallback;
        }

        public string Text(Account a, string key)
        {
            string v;
            return a.Fields.TryGetValue(key, out v) ? v ?? "" : "";
        }

        // ---------------- friends ----------------

        public Friendship FriendshipOf(string a, string b)
        {
            return Friendships.FirstOrDefault(f => (f.A == a && f.B == b) || (f.A == b && f.B == a));
        }

        public bool FacebookFriends(Account a, Account b)
        {
            FacebookUser fa;
            return a.FacebookToken != null && b.FacebookToken != null && Facebook.TryGetValue(a.FacebookToken, out fa) && fa.Friends.Contains(b.FacebookToken);
        }

        /// <summary>1 Facebook friend, 2 friend, 3 pending request, 0 none.</summary>
        public int FriendStatus(Account me, Account other)
        {
            if (FacebookFriends(me, other))
            {
                return 1;
            }
            Friendship f = FriendshipOf(me.Uuid, other.Uuid);
            if (f == null)
            {
                return 0;
            }
            return f.Accepted ? 2 : 3;
        }

        public List<Account> FriendsOf(Account me)
        {
            return Accounts.Where(o => o != me && (FacebookFriends(me, o) || (FriendshipOf(me.Uuid, o.Uuid) != null && FriendshipOf(me.Uuid, o.Uuid).Accepted))).ToList();
        }

        // ---------------- games ----------------

        public int PendingTurns(string uuid)
        {
            return Games.Values.Count(g => !g.Over && g.Turn == uuid);
        }

        public void AddWin(string winner, string loser)
        {
            string key = winner + "|" + loser;
            int n;
            Wins.TryGetValue(key, out n);
            Wins[key] = n + 1;
        }

        public int WinsOf(string winner, string loser)
        {
            int n;
            Wins.TryGetValue(winner + "|" + loser, out n);
            return n;
        }

        public void AddPayout(string uuid, string reason, Game g, int cash, int xp)
        {
            Account a = ByUuid(uuid);
            if (a != null && (cash > 0 || xp > 0))
            {
                a.Payouts.Add(new Payout { Reason = reason, GameToken = g == null ? null : g.Token, Cash = cash, Xp = xp });
            }
        }

        // ---------------- leaderboard ----------------

        /// <summary>Players with a score this week, best first (earlier score first on a tie).</summary>
        public List<string> WorldOrder()
        {
            return WeekScores.Where(kv => kv.Value.Score > 0 && ByUuid(kv.Key) != null)
                .OrderByDescending(kv => kv.Value.Score).ThenBy(kv => kv.Value.Order)
                .Select(kv => kv.Key).ToList();
        }

        public List<string> FriendOrder(Account me)
        {
            HashSet<string> circle = new HashSet<string>(FriendsOf(me).Select(a => a.Uuid));
            circle.Add(me.Uuid);
            return WorldOrder().Where(circle.Contains).ToList();
        }

        public int WeekScoreOf(string uuid)
        {
            WeekScore s;
            return WeekScores.TryGetValue(uuid, out s) ? s.Score : 0;
        }

        /// <summary>Ends the week if its time is up; returns true when it rolled over.</summary>
        public bool CheckWeek()
        {
            if (Now >= WeekEnd)
            {
                Rollover();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closes the current week: each player with a score gets a last_board (world place, friends
        /// place when at least one friend scored too, prizes for the first three places), shown once
        /// by homeStatus; then the scores start again from zero.
        /// </summary>
        public void Rollover()
        {
            List<string> world = WorldOrder();
            foreach (string uuid in world)
            {
                Account a = ByUuid(uuid);
                int worldPos = world.IndexOf(uuid) + 1;
                int worldPrize = worldPos <= Settings.WorldPrizes.Count ? Settings.WorldPrizes[worldPos - 1] : 0;
                JObject board = new JObject();
                board["winnings"] = WeekScoreOf(uuid);
                board["world"] = new JObject { { "pos", worldPos }, { "prize", worldPrize }, { "total", world.Count - worldPos } };
                int friendPrize = 0;
                List<string> friends = FriendOrder(a);
                if (friends.Count > 1)
                {
                    int friendPos = friends.IndexOf(uuid) + 1;
                    friendPrize = friendPos <= Settings.FriendPrizes.Count ? Settings.FriendPrizes[friendPos - 1] : 0;
                    board["friend"] = new JObject { { "pos", friendPos }, { "prize", friendPrize } };
                }
                else
                {
                    board["friend"] = null;
                }
                board["prize"] = worldPrize + friendPrize;
                a.PendingLastBoard = board;
            }
            WeekScores.Clear();
            Week++;
            long next = NextMonday(Now);
            WeekEnd = next;
        }
    }
}
