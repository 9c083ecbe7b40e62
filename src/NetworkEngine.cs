/*
 * Sends the game's client requests to a backend as Unity coroutines built on WWW, and defines the
 * data shapes of the request and reply JSON. Each API method fills a string dictionary, passes it
 * to BuildRequest, yields the WWW until the download completes, then hands it to ProcessResponse
 * and calls the caller's delegate with the Response it returns. BuildRequest adds the same base
 * fields to every form: a timestamp, the session token when one is held, a platform id and the
 * language code. ProcessResponse turns transport errors into an error Response, reacts to two
 * server error codes, and stores any fresh session token in _sToken, which every later request
 * then sends. The classes after NetworkEngine are plain data holders: ProcessResponse reads only
 * EmptyResponse, SubmitTurn serializes GameTurnRequest, and the raw reply text in Response.Body is
 * left for callers to parse into the rest.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using I2.Loc;
using Facebook.Unity;

/// <summary>
/// A plain class rather than a component, so none of its IEnumerator methods run on their own: a
/// MonoBehaviour has to pass them to StartCoroutine, and the delegate fires later, on the frame the
/// download finishes.
/// </summary>
public class NetworkEngine
{
    /// <summary>
    /// Session token for the server. ProcessResponse replaces it whenever a reply carries a
    /// non-empty sToken, ClearSession empties it, and BuildRequest sends it as the "sToken" field
    /// only while it is non-empty.
    /// </summary>
    private string _sToken;

    /// <summary>
    /// Backing field for Instance; stays null until the first read of Instance.
    /// </summary>
    private static NetworkEngine _instance;
    public static NetworkEngine Instance
    {
        get
        {
            // Lazy creation on first access, so every caller shares one engine and therefore one
            // _sToken.
            if (_instance == null)
            {
                _instance = new NetworkEngine();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Joined to apiURL and the endpoint name with no separator added, so it has to end without a
    /// slash: with apiURL "/api/" and path "init" the request goes to serverURL followed by
    /// "/api/init".
    /// </summary>
    public string serverURL = "https://api.game-backend.example";
    /// <summary>
    /// Sits between serverURL and each endpoint name, so it needs its leading and trailing slash.
    /// </summary>
    private string apiURL = "/api/";


    /// <summary>
    /// Callback for every API method. It is not called when ProcessResponse returns null (the
    /// logout case), and it gets a Response whose Error flag covers only transport failures.
    /// </summary>
    public delegate void NetworkDelegate(Response response);

    //-----------------------------------------------------------
    //----------------------- PUBLIC ----------------------------
    //-----------------------------------------------------------

    #region [ APIs ]
    public void ClearSession()
    {
        // BuildRequest tests with IsNullOrEmpty, so after this the following requests carry no
        // sToken until a reply brings a new one.
        _sToken = string.Empty;
    }
    /// <summary>
    /// First call of a session; the reply's body has the shape of InitResponse, and any sToken in
    /// it is kept by ProcessResponse.
    /// </summary>
    public IEnumerator Init(NetworkDelegate responseHandler)
    {
        string path = "init";

        var paramList = new Dictionary<string, string>();
        // Sends the locally stored shop version, or "1" when PlayerPrefs holds no "ShopVersion"
        // key yet.
        paramList.Add("shop_version", PlayerPrefs.GetString("ShopVersion", "1"));

        WWW httpResponse = BuildRequest(path, paramList);
        // Unity resumes the coroutine here only after the WWW has finished, whether it succeeded
        // or failed.
        yield return httpResponse;

        // The form was filled from the dictionary inside BuildRequest, so clearing it now leaves
        // the request in flight untouched.
        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        // resp is null only after a 12000 error made ProcessResponse log the user out; the handler
        // is optional, so a null delegate just drops the result.
        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// No parameters: the form holds only the base fields BuildRequest adds. The body has the shape
    /// of GetHomeStatusResponse.
    /// </summary>
    public IEnumerator GetHomeStatus(NetworkDelegate responseHandler)
    {
        string path = "homeStatus";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;


        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Like GetHomeStatus, sends only the base fields; which payout is collected is left to the
    /// server and the session token.
    /// </summary>
    public IEnumerator CollectPayout(NetworkDelegate responseHandler)
    {
        string path = "collectPayout";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;


        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Email login; the session token for later calls comes back in this reply and is stored by
    /// ProcessResponse before the handler runs.
    /// </summary>
    public IEnumerator LoginWithEmail(string email, string password, NetworkDelegate responseHandler)
    {
        string path = "loginWithEmail";

        var paramList = new Dictionary<string, string>();
        paramList.Add("email", email);
        // The key "password" is masked as "***" in BuildRequest's debug log but sent in the form
        // as given.
        paramList.Add("password", password);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Login through a Facebook access token, sent under "access_token", a key BuildRequest also
    /// masks in its log.
    /// </summary>
    public IEnumerator LoginWithFacebook(string accessToken, NetworkDelegate responseHandler)
    {
        string path = "loginWithFacebook";

        var paramList = new Dictionary<string, string>();
        paramList.Add("access_token", accessToken);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Leaves _sToken as it is; ClearSession is the method that drops it.
    /// </summary>
    public IEnumerator Logout(NetworkDelegate responseHandler)
    {
        string path = "logout";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;


        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Sends only the email; no token is needed by this method, though BuildRequest still adds one
    /// if held.
    /// </summary>
    public IEnumerator PasswordReset(string email, NetworkDelegate responseHandler)
    {
        string path = "passwordReset";

        var paramList = new Dictionary<string, string>();
        paramList.Add("email", email);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Reads username, email and password from UserProfile.Instance, so the profile must be filled
    /// before this coroutine starts.
    /// </summary>
    public IEnumerator RegisterAccount(NetworkDelegate responseHandler)
    {
        string path = "registerAccount";

        Dictionary<string, string> paramList = new Dictionary<string, string>();
        Utils.NullCheckBeforeAdd("username", UserProfile.Instance.Username, ref paramList);
        Utils.NullCheckBeforeAdd("email", UserProfile.Instance.Email, ref paramList);
        Utils.NullCheckBeforeAdd("password", UserProfile.Instance.Password, ref paramList);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }


    /// <summary>
    /// Uploads the whole local profile in one form: identity fields, flags, serialized dart, chat
    /// and AI data, and the four stats groups.
    /// </summary>
    public IEnumerator UpdateUser(NetworkDelegate responseHandler)
    {
        string path = "updateUser";

        Dictionary<string, string> paramList = new Dictionary<string, string>();
        Utils.NullCheckBeforeAdd("uuid", UserProfile.Instance.PlayerToken, ref paramList);
        Utils.NullCheckBeforeAdd("username", UserProfile.Instance.Username, ref paramList);
        Utils.NullCheckBeforeAdd("email", UserProfile.Instance.Email, ref paramList);
        Utils.NullCheckBeforeAdd("password", UserProfile.Instance.Password, ref paramList);
        Utils.NullCheckBeforeAdd("avatar", UserProfile.Instance.AvatarURL, ref paramList);
        // Booleans go as "1" or "0" here, while CreateLiveGame and CreateSocialGame send IsRanked
        // as "True" or "False".
        Utils.NullCheckBeforeAdd("removed_ads", UserProfile.Instance.RemovedAds ? "1" : "0", ref paramList);
        Utils.NullCheckBeforeAdd("notifications", UserProfile.Instance.Notifications ? "1" : "0", ref paramList);
        // LastCollection is sent as its ToString text; UserDetails.last_collection reads it back
        // as an int.
        Utils.NullCheckBeforeAdd("last_collection", UserProfile.Instance.LastCollection.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("dart", UserProfile.Instance.DartJson, ref paramList);
        Utils.NullCheckBeforeAdd("chat_items", UserProfile.Instance.ChatItems.ToString(), ref paramList);
        Utils.NullCheckBeforeAdd("ai_profiles", UserProfile.Instance.AIOpponentProfiles.SmallToString(), ref paramList);

        //Stats
        //General
        UserProfile.Instance.GeneralStats.AddToParamList(ref paramList);
        //X01
        UserProfile.Instance.TotalX01Stats.AddToParamList(ref paramList);
        //Clock
        UserProfile.Instance.TotalClockStats.AddToParamList(ref paramList);
        //Cricket
        UserProfile.Instance.TotalCricketStats.AddToParamList(ref paramList);

        // The dictionary is non-null and no binary data is passed, so BuildRequest posts it as
        // plain form fields.
        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Avatar upload: the image bytes travel as a file field, and the reply has the shape of
    /// UploadImageResponse.
    /// </summary>
    public IEnumerator UploadAvatar(byte[] image, NetworkDelegate responseHandler)
    {
        string path = "uploadAvatar";

        // paramList is null and image is not, which selects BuildRequest's binary branch; the file
        // is named from the player token, e.g. token "abc" gives "screenshot_abc.png", with the
        // default type "image/png". A null image falls through to the branch that sends only the
        // base fields.
        WWW httpResponse = BuildRequest(path, null, image, string.Format("screenshot_{0}.png", UserProfile.Instance.PlayerToken));
        yield return httpResponse;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Sends the provider and device id as given.
    /// </summary>
    public IEnumerator RegisterDevice(string provider, string device_id, NetworkDelegate responseHandler)
    {
        string path = "registerDevice";

        var paramList = new Dictionary<string, string>();
        paramList.Add("provider", provider);
        paramList.Add("device_id", device_id);


        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Reply has the shape of GetFriendsResponse, with friends and invitable_friends lists.
    /// </summary>
    public IEnumerator GetFriends(NetworkDelegate responseHandler)
    {
        string path = "getFriends";
        Dictionary<string, string> paramList = new Dictionary<string, string>();

        // Without a Facebook login the dictionary stays empty; it is still non-null, so
        // BuildRequest takes its parameter branch and sends just the base fields.
        if (FB.IsLoggedIn)
            Utils.NullCheckBeforeAdd("access_token", AccessToken.CurrentAccessToken.TokenString, ref paramList);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;


        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Search by name; the text is sent as typed.
    /// </summary>
    public IEnumerator FindFriends(string name, NetworkDelegate responseHandler)
    {
        string path = "findFriends";

        var paramList = new Dictionary<string, string>();
        paramList.Add("name", name);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// The uuid names the other player.
    /// </summary>
    public IEnumerator AddFriend(string uuid, NetworkDelegate responseHandler)
    {
        string path = "addFriend";

        var paramList = new Dictionary<string, string>();
        paramList.Add("uuid", uuid);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// The status goes as the enum member's name in lower case, so the server's values must match
    /// the names in Constants.FriendStatus.
    /// </summary>
    internal IEnumerator ManageFriend(string uuid, Constants.FriendStatus status, NetworkDelegate responseHandler)
    {
        string path = "manageFriend";

        var paramList = new Dictionary<string, string>();
        paramList.Add("uuid", uuid);
        paramList.Add("status", status.ToString().ToLower());


        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Endpoint "getGames"; the body has the shape of GetGamesResponse.
    /// </summary>
    public IEnumerator GetSocialGames(NetworkDelegate responseHandler)
    {
        string path = "getGames";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Endpoint "getTheirTurns"; the body has the shape of GetTheirTurnsResponse.
    /// </summary>
    public IEnumerator GetSocialWaitingGames(NetworkDelegate responseHandler)
    {
        string path = "getTheirTurns";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Endpoint "getRecentPlayers"; the body has the shape of GetRecentPlayersResponse.
    /// </summary>
    public IEnumerator GetSocialRecentPlayers(NetworkDelegate responseHandler)
    {
        string path = "getRecentPlayers";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Fetches one game by the token passed in, sent under "game_token".
    /// </summary>
    public IEnumerator GetSocialGameByGuid(string game_token, NetworkDelegate responseHandler)
    {
        string path = "getSocialGameByToken";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;


        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// The token argument travels under "player_token"; the body has the shape of
    /// GetPlayerDetailsResponse.
    /// </summary>
    public IEnumerator GetPlayerById(string token, NetworkDelegate responseHandler)
    {
        string path = "getPlayerById";

        var paramList = new Dictionary<string, string>();
        paramList.Add("player_token", token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Sends one dart's state; owned and viewed go as their ToString text.
    /// </summary>
    public IEnumerator UpdateDartStatus(PlayerDartStatus dartStatus, NetworkDelegate responseHandler)
    {
        string path = "updateDartStatus";

        var paramList = new Dictionary<string, string>();
        paramList.Add("unique_id", dartStatus.unique_id);
        paramList.Add("owned", dartStatus.owned.ToString());
        paramList.Add("viewed", dartStatus.viewed.ToString());

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;


        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }
    /// <summary>
    /// The buy-in is sent as decimal text.
    /// </summary>
    public IEnumerator SmartMatch(int buyin, NetworkDelegate responseHandler)
    {
        string path = "smartMatchPlayer";

        var paramList = new Dictionary<string, string>();
        paramList.Add("buyin", buyin.ToString());
        
        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;
        
        paramList.Clear();
        paramList = null;
        
        Response resp = ProcessResponse(httpResponse);
        
        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Endpoint "findUserByUsername" with the name as typed.
    /// </summary>
    public IEnumerator GetPlayerByUsername(string username, NetworkDelegate responseHandler)
    {
        string path = "findUserByUsername";

        var paramList = new Dictionary<string, string>();
        paramList.Add("username", username);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Registers the current Photon room as a live game. It takes no delegate: ProcessResponse
    /// still runs for its side effects (token refresh, logout on 12000, re-login on 1002) and its
    /// result is dropped.
    /// </summary>
    public IEnumerator CreateLiveGame()
    {
        string path = "createLiveGame";

        var paramList = new Dictionary<string, string>();
        // The room name serves as the game token, so PhotonNetwork.room must be set when this
        // runs; CloseLiveGame later sends the same name to close this game.
        paramList.Add("game_token", PhotonNetwork.room.name);
        paramList.Add("opponent_uuid", GameModeManager.Instance.SelectedOpponent.PlayerToken);
        // The mode goes as its enum name in lower case.
        paramList.Add("type", GameModeManager.CurrentGameMode.ToString().ToLower());
        // The environment enum is cast to int, so its number is sent, the same int that
        // TurnsDetails.environment reads back.
        paramList.Add("environment", ((int)EnvironmentManager.Instance.SelectedEnvironment).ToString());
        paramList.Add("prize", GameModeManager.Instance.Prize.ToString());
        paramList.Add("won_xp", GameModeManager.Instance.WonXP.ToString());
        paramList.Add("loss_xp", GameModeManager.Instance.LossXP.ToString());
        // bool.ToString gives "True" or "False", not the "1"/"0" used by UpdateUser.
        paramList.Add("ranked", GameModeManager.Instance.IsRanked.ToString());


        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;


        paramList.Clear();
        paramList = null;

        ProcessResponse(httpResponse);
    }

    /// <summary>
    /// Must run while still in the same Photon room, since the room name identifies the game opened
    /// by CreateLiveGame.
    /// </summary>
    public IEnumerator CloseLiveGame(NetworkDelegate responseHandler)
    {
        string path = "closeLiveGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", PhotonNetwork.room.name);
        // "1" when GameManager reports the local player won, else "0".
        paramList.Add("master_won", (GameManager.Instance.PlayerWon ? 1 : 0).ToString());

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Sends the same game settings as CreateLiveGame, without a game token, since the server
    /// issues one; CreateSocialGameResponse reads it back as game_token.
    /// </summary>
    public IEnumerator CreateSocialGame(NetworkDelegate responseHandler)
    {
        string path = "createSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("opponent_uuid", GameModeManager.Instance.SelectedOpponent.PlayerToken);
        paramList.Add("type", GameModeManager.CurrentGameMode.ToString().ToLower());
        paramList.Add("environment", ((int)EnvironmentManager.Instance.SelectedEnvironment).ToString());
        paramList.Add("prize", GameModeManager.Instance.Prize.ToString());
        paramList.Add("won_xp", GameModeManager.Instance.WonXP.ToString());
        paramList.Add("loss_xp", GameModeManager.Instance.LossXP.ToString());
        // Added with Add like the rest; Dictionary accepts a null value here.
        paramList.Add("iap_name_for_rematch", GameModeManager.Instance.IAPNameForRematch);
        paramList.Add("ranked", GameModeManager.Instance.IsRanked.ToString());

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Accept, decline, forfeit, quit and nudge below all send only the game token, and differ just
    /// in endpoint.
    /// </summary>
    public IEnumerator AcceptSocialGame(string game_token, NetworkDelegate responseHandler)
    {
        string path = "acceptSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    public IEnumerator DeclineSocialGame(string game_token, NetworkDelegate responseHandler)
    {
        string path = "declineSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Forfeit and quit replies have the shape of QuitForfeitSocialGameResponse.
    /// </summary>
    public IEnumerator ForfeitSocialGame(string game_token, NetworkDelegate responseHandler)
    {
        string path = "forfeitSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    public IEnumerator QuitSocialGame(string game_token, NetworkDelegate responseHandler)
    {
        string path = "quitSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    internal IEnumerator NudgeSocialGame(string game_token, NetworkDelegate responseHandler)
    {
        string path = "nudgeSocialGame";

        var paramList = new Dictionary<string, string>();
        paramList.Add("game_token", game_token);

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// The whole turn travels as one JSON string in the form field "data".
    /// </summary>
    public IEnumerator SubmitTurn(GameTurnRequest gameRequest, NetworkDelegate responseHandler)
    {
        string path = "submitTurn";

        var paramList = new Dictionary<string, string>();
        // Nulls are left out, so an unset chat list or cricket_scoreboard is absent from the JSON
        // rather than null. ReadyToSend is a public property without any ignore attribute, so it
        // is serialized next to "request".
        paramList.Add("data", Newtonsoft.Json.JsonConvert.SerializeObject(gameRequest, Newtonsoft.Json.Formatting.None,
                                                                new Newtonsoft.Json.JsonSerializerSettings
                                                                {
                                                                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                                                                }));

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;

        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Calls the TinyURL service directly and skips BuildRequest and ProcessResponse: no base
    /// fields, no session token, and no token or error-code handling.
    /// </summary>
    public IEnumerator ShortenURL(string shortURL, NetworkDelegate responseHandler)
    {
        // A null argument becomes an empty string before escaping, so the request is always built.
        string url = string.Format("http://tinyurl.com/api-create.php?url={0}", WWW.EscapeURL(shortURL ?? string.Empty));

        // A WWW built from a URL alone is a GET request.
        WWW httpResponse = new WWW(url);

        yield return httpResponse;

        // Built here rather than by ProcessResponse, so it is never null and the handler always
        // runs when given.
        Response resp = new Response();

        if (httpResponse.error != null)
        {
            resp.Error = true;
            resp.MessageKey = "NETWORK_GENERALERROR";
        }
        else
        {
            // On success the body is the service's plain-text reply, not JSON.
            resp.Body = httpResponse.text;
        }

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// Endpoint "getLeaderboards"; the body has the shape of GetLeaderboardResponse.
    /// </summary>
    public IEnumerator GetLeaderboard(NetworkDelegate responseHandler)
    {
        string path = "getLeaderboards";

        WWW httpResponse = BuildRequest(path);
        yield return httpResponse;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    /// <summary>
    /// token must not be null: calling ToString on it would throw before any request is built. The
    /// reply has the shape of IncreaseScoreResponse.
    /// </summary>
    public IEnumerator IncreaseScore(string token, int score, NetworkDelegate responseHandler)
    {
        string path = "increaseScore";

        var paramList = new Dictionary<string, string>();
        paramList.Add("uuid", token.ToString());
        paramList.Add("score", score.ToString());

        WWW httpResponse = BuildRequest(path, paramList);
        yield return httpResponse;


        paramList.Clear();
        paramList = null;

        Response resp = ProcessResponse(httpResponse);

        if (resp != null && responseHandler != null)
        {
            responseHandler(resp);
        }
    }

    #endregion

    //-----------------------------------------------------------
    //----------------------- PRIVATE ---------------------------
    //-----------------------------------------------------------

    private WWW BuildRequest(string path, Dictionary<string, string> paramList = null, byte[] binaryData = null, string filename = "screenshot.png", string type = "image/png")
    {
        WWWForm httpRequestForm = new WWWForm();
        // Every request carries the Utils.UnixTimestampUTC value under "t".
        httpRequestForm.AddField("t", Utils.UnixTimestampUTC());

        // Joins the three parts as-is; see serverURL for the example.
        string url = string.Format("{0}{1}{2}", serverURL, apiURL, path);

        // Log text built next to the form; secret values are written as "***" here and only here.
        var debugParam = new StringBuilder();
        debugParam.AppendFormat("Req: {0}\n", url);

        // Empty after ClearSession or before the first reply with a token, in which case the field
        // is left out.
        if (!string.IsNullOrEmpty(_sToken))
        {
            httpRequestForm.AddField("sToken", _sToken);
            debugParam.AppendFormat("Key: {0} - Val: {1} \n", "sToken", "***");
        }

        // Fixed platform id sent on every request under "__id_platform".
        string device_platform = "2";

        httpRequestForm.AddField("__id_platform", device_platform);
        debugParam.AppendFormat("Key: {0} - Val: {1} \n", "platform", device_platform);

        // The current language code from the I2 Localization manager.
        httpRequestForm.AddField("lang", LocalizationManager.CurrentLanguageCode);
        debugParam.AppendFormat("Key: {0} - Val: {1} \n", "lang", LocalizationManager.CurrentLanguageCode);

        // Three cases: parameters without binary data post the form's encoded bytes; binary data
        // without parameters posts a form with a file; anything else, including both or neither,
        // posts only the base fields.
        if (paramList != null && binaryData == null)
        {
            debugParam.Append("Params: \n");
            foreach (string key in paramList.Keys)
            {
                // Only the keys "password" and "access_token" are masked in the log.
                debugParam.AppendFormat("Key: {0} - Val: {1} \n", key, (key == "password" || key == "access_token") ? "***" : paramList[key]);
                httpRequestForm.AddField(key, paramList[key]);
            }

            Debug.Log(debugParam);
            return new WWW(url, httpRequestForm.data);
        }
        else
        if (paramList == null && binaryData != null)
        {
            // The file goes under field name "data", with the filename and type arguments
            // ("screenshot.png", "image/png" unless given).
            httpRequestForm.AddBinaryData("data", binaryData, filename, type);

            Debug.Log(debugParam);
            return new WWW(url, httpRequestForm);
        }
        else
        {
            Debug.Log(debugParam);
            return new WWW(url, httpRequestForm);
        }

    }

    /// <summary>
    /// Turns a finished WWW into a Response. Error is true only for transport failures; a server
    /// error inside a successful reply leaves Error false and is visible only in Body. The one null
    /// return, on error code 12000, tells every API method to skip its delegate.
    /// </summary>
    private Response ProcessResponse(WWW httpResponse)
    {
        var resp = new Response();

        if (httpResponse.error != null)
        {
            Debug.Log("Error: " + httpResponse.error);

            resp.Error = true;
            // Body is left unset on this path, so handlers need to check Error before reading it.
            resp.MessageKey = "NETWORK_GENERALERROR";

        }
        else
        {
            resp.Error = false;
            resp.Body = httpResponse.text;

            Debug.Log("Response: " + httpResponse.text);

            // Reads only error and sToken from whatever reply arrives; other keys are ignored
            // because EmptyResponse has no members for them.
            var objResp = JsonConvert.DeserializeObject<EmptyResponse>(httpResponse.text);

            // On error 12000 the profile is logged out with the server's message and null is
            // returned, so the reply's sToken, if any, is not stored.
            if (objResp.error != null && objResp.error.code == 12000)
            {
                UserProfile.Instance.Logout(objResp.error.message);
                return null;
            }

            // On error 1002 a loading screen with the localized "General/ReloggingIn" text is
            // shown and re-authentication starts, but processing carries on and the caller still
            // gets a non-null Response.
            if (objResp.error != null && objResp.error.code == 1002)
            {
                MenuManager.Instance.ShowDataLoading(ScriptLocalization.Get("General/ReloggingIn"));
                UserProfile.Instance.AuthenticateUser();
            }

            // A missing or empty sToken keeps the previous one; a non-empty one replaces it for
            // all later requests.
            if (!string.IsNullOrEmpty(objResp.sToken))
            {
                _sToken = objResp.sToken;
            }
        }

        return resp;
    }
}

//-----------------------------------------------------------
//--------------------- REQUEST OBJECTS ---------------------
//-----------------------------------------------------------

[System.Serializable]
public class GameTurnRequest
{
    /// <summary>
    /// The detail object is created up front, so a caller can set request fields without a null
    /// check.
    /// </summary>
    public GameTurnRequest()
    {
        request = new GameTurnRequestDetail();
    }
    public GameTurnRequestDetail request;

    /// <summary>
    /// Plain flag for the client; it still appears in the JSON SubmitTurn sends.
    /// </summary>
    public bool ReadyToSend { get; set; }
}

[System.Serializable]
public class GameTurnRequestDetail
{
    /// <summary>
    /// darts starts as an empty list, so the JSON always has a "darts" array even with no darts
    /// added; chat has no default and is omitted while null.
    /// </summary>
    public GameTurnRequestDetail()
    {
        darts = new List<GameTurn>();
    }

    public string game_token { get; set; }
    public int score { get; set; }
    public List<GameTurn> darts { get; set; }
    public bool user_complete { get; set; }
    public int darts_thrown { get; set; }
    /// <summary>
    /// CricketBoard wraps a field of the same name, so the JSON nests as
    /// "cricket_scoreboard":{"cricket_scoreboard":{"player_one_board":[…]}}.
    /// </summary>
    public CricketBoard cricket_scoreboard { get; set; }
    public string turn { get; set; }
    /// <summary>
    /// Same name as TurnsDetails.sequence_number, which the reply side carries for the game.
    /// </summary>
    public int sequence_number { get; set; }
    public List<SocialChat> chat { get; set; }
    /// <summary>
    /// Already-serialized text, so it is sent as a JSON string inside the JSON.
    /// </summary>
    public string match_stats { get; set; }
}

/// <summary>
/// One chat entry tied to a dart of the turn; TurnsDetails.chat reads the same shape back.
/// </summary>
public class SocialChat
{
    public SocialChat()
    {

    }
    public int dart { get; set; }
    public string chat { get; set; }
}

public class CricketBoard
{
    /// <summary>
    /// Left null by the constructor, so it has to be assigned before the boards can be filled.
    /// </summary>
    public PlayerCricketScore cricket_scoreboard;

    public CricketBoard()
    {
    }
}

public class PlayerCricketScore
{
    public List<CricketScoreData> player_one_board;
    public List<CricketScoreData> player_two_board;

    /// <summary>
    /// Both boards start empty, so their JSON is "[]" rather than null.
    /// </summary>
    public PlayerCricketScore()
    {
        player_one_board = new List<CricketScoreData>();
        player_two_board = new List<CricketScoreData>();
    }
}

/// <summary>
/// One row of a board: the target number and how many marks it has.
/// </summary>
public class CricketScoreData
{
    public int number;
    public int marks;

    public CricketScoreData()
    {

    }
}


//-----------------------------------------------------------
//-------------------- RESPONSE OBJECTS ---------------------
//-----------------------------------------------------------

#region [ CREATE SOCIAL GAME ]
public class CreateSocialGameResponse
{
    /// <summary>
    /// Like most reply classes below, the body sits under "response" and a failure under "error";
    /// either can be null depending on which key the server sends.
    /// </summary>
    public CreateSocialGameResponse()
    {
    }
    public CreateSocialGameResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class CreateSocialGameResponseDetail
{
    public CreateSocialGameResponseDetail()
    {
    }
    public string game_token { get; set; }
}

#endregion

#region [ EMPTY]
/// <summary>
/// Every reply body is read with this shape by ProcessResponse, so any endpoint's reply can carry a
/// top-level error and sToken.
/// </summary>
public class EmptyResponse
{
    public EmptyResponse()
    {

    }
    public ErrorResponse error { get; set; }
    /// <summary>
    /// When non-empty, ProcessResponse copies it into NetworkEngine._sToken.
    /// </summary>
    public string sToken { get; set; }
}

public class ErrorResponse
{
    public ErrorResponse()
    {

    }
    /// <summary>
    /// ProcessResponse acts on the values 12000 and 1002; any other code is left to the caller
    /// reading Body.
    /// </summary>
    public int code { get; set; }
    /// <summary>
    /// Passed to UserProfile.Logout in the 12000 case.
    /// </summary>
    public string message { get; set; }
} 
#endregion

#region [ FRIENDS ]

public class GetFriendsResponse
{
    public GetFriendsResponse()
    {
    }

    public GetFriendsResponseDetails response { get; set; }
    public ErrorResponse error { get; set; }
}



public class GetFriendsResponseDetails
{
    public GetFriendsResponseDetails()
    {
    }
    public List<FriendDetails> friends { get; set; }
    /// <summary>
    /// Filled from Facebook data when GetFriends sent an access token.
    /// </summary>
    public List<InvitableFriends> invitable_friends { get; set; }
}

#endregion

#region [ SOCIAL GAMES ]
public class GetGamesResponse
{
    public GetGamesResponse()
    {
    }
    public GetGamesResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
} 
#endregion

#region [ INIT ]
public class InitResponse
{
    public InitResponse()
    {
    }
    public InitResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class InitResponseDetail
{
    public InitResponseDetail()
    {
    }
    public string download_url { get; set; }
    /// <summary>
    /// The server's shop version, next to the "ShopVersion" value Init sent from PlayerPrefs.
    /// </summary>
    public string shop_version { get; set; }
    /// <summary>
    /// Shop JSON; an empty value keeps the shop already set.
    /// </summary>
    public string shop_config { get; set; }
    public int nudge_time { get; set; }
    public string server_version { get; set; }
    public int hourly_coins_earned { get; set; }
    public int ad_coins_earned { get; set; }
    public string share_url { get; set; }
    public int missed_turns { get; set; }
    public int timeout_time { get; set; }
    public string darts_tv_link { get; set; }
    /// <summary>
    /// AdsDetails builds its three placements, but this property itself stays null unless the JSON
    /// has an "ads" object.
    /// </summary>
    public AdsDetails ads { get; set; }
    public LocationDetails location { get; set; }
    /// <summary>
    /// Base URL the client sends its later requests to, without a trailing slash.
    /// </summary>
    public string api_url { get; set; }
    public List<CoinPack> coin_packs { get; set; }
    public string version { get; set; }
}

public class CoinPack
{
    public CoinPack()
    {
    }
    /// <summary>
    /// Store product id of the pack.
    /// </summary>
    public string product_id { get; set; }
    /// <summary>
    /// Bonus coins as a percentage of the pack.
    /// </summary>
    public int extra_free { get; set; }
    /// <summary>
    /// 1 when buying the pack removes the ads.
    /// </summary>
    public int remove_ads { get; set; }
}

public class AdsDetails
{
    /// <summary>
    /// The three placements are created up front so callers can set their values directly.
    /// </summary>
    public AdsDetails()
    {
        // With the placements built here, a reply whose "ads" object lacks one of the keys still
        // leaves that placement non-null, with enabled false and both bounds 0.
        live = new AdsPlacementDetails();
        social = new AdsPlacementDetails();
        local = new AdsPlacementDetails();
    }
    public AdsPlacementDetails live { get; set; }
    public AdsPlacementDetails social { get; set; }
    public AdsPlacementDetails local { get; set; }
}

public class AdsPlacementDetails
{
    public AdsPlacementDetails()
    {
    }
    /// <summary>
    /// Whether ads are shown in that placement; upper and lower are two ints kept as sent.
    /// </summary>
    public bool enabled { get; set; }
    public int upper { get; set; }
    public int lower { get; set; }
}

/// <summary>
/// Venue flags; true shows the venue. local, speedys, graceland, rome and beijing are StandardPub,
/// IrishPub, GracelandBar, Rome and Beijing.
/// </summary>
public class LocationDetails
{
    public LocationDetails()
    {
    }
    public bool local { get; set; }
    public bool speedys { get; set; }
    public bool graceland { get; set; }
    public bool rome { get; set; }
    public bool beijing { get; set; }
}

/// <summary>
/// Player counts per venue, keyed by the same names as LocationDetails plus an overall total.
/// </summary>
public class OnlineDetails
{
    public OnlineDetails()
    {
    }
    public int total_players { get; set; }
    public int local { get; set; }
    public int speedys { get; set; }
    public int graceland { get; set; }
    public int rome { get; set; }
    public int beijing { get; set; }
}
#endregion

#region [ HOME STATUS ]
/// <summary>
/// Reply to GetHomeStatus.
/// </summary>
public class GetHomeStatusResponse
{
    public GetHomeStatusResponse()
    {
    }
    public GetHomeStatusResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class GetHomeStatusResponseDetail
{
    public GetHomeStatusResponseDetail()
    {
    }
    /// <summary>
    /// Same count as SubmitTurnResponseDetail.pending_turns.
    /// </summary>
    public int pending_turns { get; set; }
    public int leaderboard_seconds_remaining { get; set; }
    public OnlineDetails online { get; set; }
    public LocationDetails location { get; set; }
    /// <summary>
    /// Result of a finished week, null when there is none to show.
    /// </summary>
    public LastBoard last_board { get; set; }
    /// <summary>
    /// Reply data for a payout; CollectPayout is the call that collects it.
    /// </summary>
    public PayoutDetails payout { get; set; }
    /// <summary>
    /// Same shape as the reply to IncreaseScore.
    /// </summary>
    public LeaderboardChangeDetails leaderboard { get; set; }
}

public class PayoutDetails
{
    public PayoutDetails()
    {
    }
    public int count { get; set; }
    /// <summary>
    /// The player's total winnings once the payout is added.
    /// </summary>
    public int general_winnings { get; set; }
    public int cash { get; set; }
    public int xp { get; set; }
}

/// <summary>
/// World and friends results come as separate positions under one prize and winnings pair.
/// </summary>
public class LastBoard
{
    public LastBoard()
    {
    }
    public int prize { get; set; }
    public int winnings { get; set; }
    public LastBoardPosition world { get; set; }
    public LastBoardPosition friend { get; set; }
}

public class LastBoardPosition
{
    public LastBoardPosition()
    {
    }
    public int pos { get; set; }
    public int prize { get; set; }
    public int total { get; set; }
}
#endregion

#region [ LEADERBOARD ]
/// <summary>
/// One leaderboard row; uuid matches UserDetails.uuid and the token GetPlayerById takes.
/// </summary>
public class LeaderboardEntry
{
    public LeaderboardEntry()
    {
    }
    public int position { get; set; }
    public int old_position { get; set; }
    public string username { get; set; }
    public string fullname { get; set; }
    public int xp { get; set; }
    public int score { get; set; }
    public string avatar_small { get; set; }
    public string uuid { get; set; }
}

public class GetLeaderboardResponse
{
    public GetLeaderboardResponse()
    {
    }
    public GetLeaderboardResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

/// <summary>
/// Friends and world boards arrive together in one reply, with the time left shared by both.
/// </summary>
public class GetLeaderboardResponseDetail
{
    public GetLeaderboardResponseDetail()
    {
    }
    public int leaderboard_seconds_remaining { get; set; }
    public LeaderboardItem friends { get; set; }
    public LeaderboardItem world { get; set; }
}

public class LeaderboardItem
{
    public LeaderboardItem()
    {
    }
    /// <summary>
    /// Prizes for the first three places.
    /// </summary>
    public List<int> prizes { get; set; }
    /// <summary>
    /// The player's own row, null when the player has no score this week.
    /// </summary>
    public LeaderboardEntry player_board { get; set; }
    public List<LeaderboardEntry> board { get; set; }
}

/// <summary>
/// The body is a LeaderboardChangeDetails directly, not a wrapper class.
/// </summary>
public class IncreaseScoreResponse
{
    public IncreaseScoreResponse()
    {
    }
    public LeaderboardChangeDetails response { get; set; }
    public ErrorResponse error { get; set; }
}

public class LeaderboardChangeDetails
{
    public LeaderboardChangeDetails()
    {
    }
    /// <summary>
    /// 1 when the user has moved past the opponent.
    /// </summary>
    public int rank_change { get; set; }
    public LeaderboardEntry user { get; set; }
    public LeaderboardEntry opponent { get; set; }
}
#endregion

#region [ USER ]
/// <summary>
/// Reply to both login methods.
/// </summary>
public class LoginResponse
{
    public LoginResponse()
    {
    }
    public LoginResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class LoginResponseDetail
{
    public LoginResponseDetail()
    {
    }
    /// <summary>
    /// Json.NET matches keys case-insensitively by default, so "User" binds whether the server
    /// writes "User" or "user".
    /// </summary>
    public UserDetails User { get; set; }
    /// <summary>
    /// Carries the same meaning at two levels: here and as UserDetails.new_user.
    /// </summary>
    public bool newUser { get; set; }
    public GeneralStatsDetails GeneralStats { get; set; }
    public X01StatsDetails X01Stats { get; set; }
    public ClockStatsDetails ClockStats { get; set; }
    public CricketStatsDetails CricketStats { get; set; }
}

/// <summary>
/// Shared by login, friend and opponent replies, so some fields are empty when the server leaves
/// them out for another player.
/// </summary>
public class UserDetails
{
    public UserDetails()
    {
    }
    public string id { get; set; }
    public string uuid { get; set; }
    public string username { get; set; }
    public string placeholder_username { get; set; }
    public string email { get; set; }
    public string avatar { get; set; }
    public string avatar_small { get; set; }
    public string fullname { get; set; }
    /// <summary>
    /// The JSON values below are passed on as text.
    /// </summary>
    public string dart { get; set; }
    public bool removed_ads { get; set; }
    public bool notifications { get; set; }
    /// <summary>
    /// Read as an int, while UpdateUser sends LastCollection.ToString(); the two sides need to
    /// agree on the number.
    /// </summary>
    public int last_collection { get; set; }
    public bool new_user { get; set; }
    public string owned_darts { get; set; }
    public string chat_items { get; set; }
    /// <summary>
    /// Text passed back to the client; UpdateUser sends the local side as
    /// AIOpponentProfiles.SmallToString().
    /// </summary>
    public string ai_profiles { get; set; }
}

/// <summary>
/// The stats details carry the uploaded stats without their "general_", "x01_", "clock_" or
/// "cricket_" prefix.
/// </summary>
public class GeneralStatsDetails
{
    public GeneralStatsDetails()
    {
    }
    public int wins { get; set; }
    public int losses { get; set; }
    public int darts_thrown { get; set; }
    public int current_streak { get; set; }
    public int best_streak { get; set; }
    public int winnings { get; set; }
    public int xp { get; set; }
    public int pp { get; set; }
    public int balance { get; set; }
}

public class X01StatsDetails
{
    public X01StatsDetails()
    {
    }
    public int wins { get; set; }
    public int losses { get; set; }
    public int darts_thrown { get; set; }
    public int current_streak { get; set; }
    public int best_streak { get; set; }
    public int dart_score { get; set; }
    public int checkouts_hit { get; set; }
    public int checkouts_available { get; set; }
    public int num_100s { get; set; }
    public int num_140s { get; set; }
    public int num_180s { get; set; }
    public int highest_checkout { get; set; }
    public int checkouts_100_plus { get; set; }
    public int perfect_301 { get; set; }
    public int perfect_501 { get; set; }
}

public class ClockStatsDetails
{
    public ClockStatsDetails()
    {
    }
    public int wins { get; set; }
    public int losses { get; set; }
    public int darts_thrown { get; set; }
    public int current_streak { get; set; }
    public int best_streak { get; set; }
    public int darts_on_target { get; set; }
    public int perfect { get; set; }
}

public class CricketStatsDetails
{
    public CricketStatsDetails()
    {
    }
    public int wins { get; set; }
    public int losses { get; set; }
    public int darts_thrown { get; set; }
    public int current_streak { get; set; }
    public int best_streak { get; set; }
    public int marks_hit { get; set; }
    public int five_marks_plus { get; set; }
    public int nine_marks { get; set; }
    public int perfect { get; set; }
}

public class UploadImageResponse
{
    public UploadImageResponse()
    {
    }
    public UploadImageResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

/// <summary>
/// Avatar URLs after UploadAvatar; UpdateUser later sends the AvatarURL held in the profile.
/// </summary>
public class UploadImageResponseDetail
{
    public UploadImageResponseDetail()
    {
    }
    public string avatar { get; set; }
    public string avatar_small { get; set; }
}

public class GetPlayerDetailsResponse
{
    public GetPlayerDetailsResponse()
    {
    }
    public GetPlayerDetailsResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

/// <summary>
/// User is an OpponentProfileDetails, which itself has a User, so a name is reached as
/// response.User.User.username.
/// </summary>
public class GetPlayerDetailsResponseDetail
{
    public GetPlayerDetailsResponseDetail()
    {
    }
    public OpponentProfileDetails User { get; set; }
}

/// <summary>
/// Another player as the server shows them: public user fields, stats and the head-to-head score
/// against the requesting player.
/// </summary>
public class OpponentProfileDetails
{
    public OpponentProfileDetails()
    {
    }
    public UserDetails User { get; set; }
    public GeneralStatsDetails GeneralStats { get; set; }
    public X01StatsDetails X01Stats { get; set; }
    public ClockStatsDetails ClockStats { get; set; }
    public CricketStatsDetails CricketStats { get; set; }
    public ScoresDetails Scores { get; set; }
}

/// <summary>
/// Head-to-head counts: player is the one who asked, opponent the one looked up.
/// </summary>
public class ScoresDetails
{
    public ScoresDetails()
    {
    }
    public int player { get; set; }
    public int opponent { get; set; }
}
#endregion

#region [ FRIEND DETAILS ]
/// <summary>
/// Friend entry with the friend's user and general stats only.
/// </summary>
public class FriendDetails
{
    public FriendDetails()
    {
    }
    /// <summary>
    /// 1 Facebook friend, 2 friend, 3 request not yet accepted.
    /// </summary>
    public int status { get; set; }
    /// <summary>
    /// True when this player sent the request.
    /// </summary>
    public bool requester { get; set; }
    public UserDetails User { get; set; }
    public GeneralStatsDetails GeneralStats { get; set; }
}

/// <summary>
/// A Facebook contact not yet playing; token is the handle used to invite them.
/// </summary>
public class InvitableFriends
{
    public InvitableFriends()
    {
    }
    public string name { get; set; }
    public string avatar { get; set; }
    public string token { get; set; }
}
#endregion

#region [ SOCIAL GAME DETAILS ]
/// <summary>
/// Only the player's own turns come in full; the other two lists arrive as counts, fetched by
/// GetSocialWaitingGames and GetSocialRecentPlayers.
/// </summary>
public class GetGamesResponseDetail
{
    public GetGamesResponseDetail()
    {
    }
    public List<TurnsDetails> your_turns { get; set; }
    public int their_turn_count { get; set; }
    public int recent_players_count { get; set; }
    public List<OpponentProfileDetails> user_profiles { get; set; }
}

public class GetTheirTurnsResponse
{
    public GetTheirTurnsResponse()
    {
    }
    public GetTheirTurnsResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class GetTheirTurnsResponseDetail
{
    public GetTheirTurnsResponseDetail()
    {
    }
    public List<TurnsDetails> their_turns { get; set; }
    public List<OpponentProfileDetails> user_profiles { get; set; }
}

public class GetRecentPlayersResponse
{
    public GetRecentPlayersResponse()
    {
    }
    public GetRecentPlayersResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class GetRecentPlayersResponseDetail
{
    public GetRecentPlayersResponseDetail()
    {
    }
    /// <summary>
    /// Recent players are delivered as TurnsDetails entries, the same shape as turns.
    /// </summary>
    public List<TurnsDetails> recent_players { get; set; }
    public List<OpponentProfileDetails> user_profiles { get; set; }
}

/// <summary>
/// One turn-based game as seen by the requesting player: player one is that player, player two the
/// opponent named by uuid.
/// </summary>
public class TurnsDetails
{
    public TurnsDetails()
    {
    }
    public string uuid { get; set; }
    public string game_token { get; set; }
    /// <summary>
    /// "501", "301", "atc" or "cricket".
    /// </summary>
    public string game_type { get; set; }
    /// <summary>
    /// Holds the int value CreateSocialGame sent from the selected environment.
    /// </summary>
    public int environment { get; set; }
    public int prize { get; set; }
    public int won_xp { get; set; }
    public int loss_xp { get; set; }
    /// <summary>
    /// Echoes the rematch name given when the game was created.
    /// </summary>
    public string iap_name_for_rematch { get; set; }
    public bool ranked { get; set; }
    public bool first_turn { get; set; }
    public bool game_accepted { get; set; }
    public int sequence_number { get; set; }
    /// <summary>
    /// The darts of the opponent's last turn; null when the player throws first.
    /// </summary>
    public List<GameTurn> turn_data { get; set; }
    public int player_one_score { get; set; }
    public int player_two_score { get; set; }
    /// <summary>
    /// The opponent's score before the turn in turn_data.
    /// </summary>
    public int prethrow_score { get; set; }
    /// <summary>
    /// JSON list of the match stats, the player's first.
    /// </summary>
    public string match_stats { get; set; }
    /// <summary>
    /// JSON of a CricketBoard, the player's board first.
    /// </summary>
    public string cricket_scoreboard { get; set; }
    /// <summary>
    /// Chat of the opponent's last turn; dart -1 is the start of the turn.
    /// </summary>
    public List<SocialChat> chat { get; set; }
    /// <summary>
    /// Unix time of the last nudge in seconds.
    /// </summary>
    public int last_nudge { get; set; }
    /// <summary>
    /// Kept as the server's text; nothing here parses it.
    /// </summary>
    public string updated { get; set; }
}

public class QuitForfeitSocialGameResponse
{
    public QuitForfeitSocialGameResponse()
    {
    }
    public QuitForfeitSocialGameResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class QuitForfeitSocialGameResponseDetail
{
    public QuitForfeitSocialGameResponseDetail()
    {
    }
    /// <summary>
    /// Coins reported by the server after a quit or forfeit.
    /// </summary>
    public int coins { get; set; }
}

public class SubmitTurnResponse
{
    public SubmitTurnResponse()
    {
    }
    public SubmitTurnResponseDetail response { get; set; }
    public ErrorResponse error { get; set; }
}

public class SubmitTurnResponseDetail
{
    public SubmitTurnResponseDetail()
    {
    }
    /// <summary>
    /// How many turns still wait for the player after this submit.
    /// </summary>
    public int pending_turns { get; set; }
}
#endregion
