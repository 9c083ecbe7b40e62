/*
 * Holds the signed-in player's profile, loads it from PlayerPrefs, signs in through the Facebook
 * SDK or email, and keeps local data in step with the server through NetworkEngine coroutines.
 * Each stats object has a LastSync twin that holds the values last agreed with the server, and
 * ModifiedTime versus LastSyncTime shows whether local changes are still unsent. SyncProfile
 * starts an update (plus an avatar upload when ImageData is set), and its response handlers finish
 * a pending logout or username flow once the _serverCalls counter drops to zero. Dart status
 * changes wait in _pendingDarts and are sent one at a time by UpdateDarts and its handler. Free
 * hourly coins unlock when the clock passes LastCollection, a Unix timestamp one hour past the
 * last collection.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Singleton component; Init must run before the other members, because they dereference the stats,
/// darts and chat objects that Init creates.
/// </summary>
public class UserProfile : SingletonMonoBehaviour<UserProfile> {
    public string UserId;
    public string PlayerToken;
    public string Username;
    public string Password;
    public string Email;
    public string AvatarURL;
    public string SmallAvatarURL;
    public string FullName;

    public bool RemovedAds;
    public bool Notifications;
    /// <summary>
    /// Starts true and is cleared only by a successful login response; the guest, offline and
    /// logout paths set it true again.
    /// </summary>
    public bool Unauthed = true;
    private bool _initialising;

    [JsonIgnore]
    private byte[] _imageData;
    [SerializeField]
    private string _dartJson;

    public byte[] ImageData {
        get { return _imageData; }
        set { _imageData = value; }
    }

    /// <summary>
    /// The setter does nothing when the value equals the current JSON, and it swaps a null or empty
    /// value for the built-in default dart, so the stored dart never stays empty.
    /// </summary>
    public string DartJson {
        get { return _dartJson; }
        set {
            if (!_dartJson.Equals(value)) {
                _dartJson = value;
                if (string.IsNullOrEmpty(_dartJson)) {
                    _dartJson = @"{""b"":{""u"":""0aac"",""m"":""bat"",""t"":""bat"",""n"":""batn"",""c"":[""FFFFFF"",""FF0000"",""303030""],""cs"":0.25,""tc"":true,""s"":0.0,""b"":1.0,""p"":0},""f"":{""u"":""e889"",""m"":""fs"",""t"":""ort"",""c"":[""2D4794"",""FFFFFF"",""FF0000""],""cs"":0.0,""tc"":true,""s"":1.3,""b"":0.0,""p"":0},""s"":{""u"":""0264"",""m"":""smt"",""t"":""sb"",""c"":[""2D4794""],""cs"":0.0,""tc"":true,""s"":1.25,""b"":0.0,""p"":0},""p"":{""u"":""1a23"",""m"":""pba"",""t"":""pbt"",""n"":""pbtn"",""c"":[""FFFFFF"",""FFFFFF"",""FFFFFF""],""cs"":1.0,""tc"":true,""s"":0.0,""b"":0.944,""p"":0}}";
                }

                // Listeners hear only about real changes, and they hear about them after any
                // default has been put in place.
                if (!string.IsNullOrEmpty(_dartJson) && userDartChanged != null) {
                    userDartChanged();
                }
            }
        }
    }

    /// <summary>
    /// Both are Unix seconds. onProfileChanged moves ModifiedTime forward, so LastSyncTime &lt;
    /// ModifiedTime means there are local changes the server has not confirmed.
    /// </summary>
    public int ModifiedTime;
    public int LastSyncTime;

    /// <summary>
    /// After a successful UpdateUser the LastSync copies are overwritten from the live objects, and
    /// SaveProfile passes them into Combine next to the server values.
    /// </summary>
    public GeneralStats GeneralStats;
    [HideInInspector]
    public GeneralStats LastSyncGeneralStats;

    public X01Stats TotalX01Stats;
    [HideInInspector]
    public X01Stats LastSyncTotalX01Stats;

    public ClockStats TotalClockStats;
    [HideInInspector]
    public ClockStats LastSyncTotalClockStats;

    public CricketStats TotalCricketStats;
    [HideInInspector]
    public CricketStats LastSyncTotalCricketStats;

    public PlayerDarts OwnedDarts;

    public AIOpponentProfiles AIOpponentProfiles;
    [HideInInspector]
    public AIOpponentProfiles LastSyncAIOpponentProfiles;

    public ChatItemObject ChatItems;
    [HideInInspector]
    public ChatItemObject LastSyncChatItems;

    /// <summary>
    /// True once the current time reaches LastCollection, e.g. LastCollection 1000 with now 1000
    /// gives 0 (available), while now 990 gives 10 (not yet).
    /// </summary>
    public bool FreeCoinsAvailable {
        get {
            int _x = LastCollection - Utils.UnixTimestampUTC();
            return _x <= 0;
        }
    }

    /// <summary>
    /// Only the Minutes and Seconds parts are formatted, so 125 seconds left shows as "2" and "5",
    /// and any whole hours are dropped; once the deadline has passed the parts come out negative.
    /// </summary>
    public string LastCollectTime {
        get {
            TimeSpan _x = TimeSpan.FromSeconds((double)(LastCollection - Utils.UnixTimestampUTC()));
            return string.Format(ScriptLocalization.Get("FreeCoins/FreeCoins_CollectCountdown"), _x.Minutes.ToString(), _x.Seconds.ToString());
        }
    }

    public bool Offline;

    public bool IsLoggingOut {
        get; set;
    }

    /// <summary>
    /// Unix time at which the next hourly collection unlocks. The setter is private, so only Init,
    /// SaveProfile and CollectCoins move it.
    /// </summary>
    public int LastCollection {
        get { return _lastCollection; }
        private set { _lastCollection = value; }
    }

    /// <summary>
    /// The events are static so UI code can subscribe without a reference to the instance.
    /// </summary>
    public delegate void BalanceUpdatedDelegate();
    public static BalanceUpdatedDelegate balanceUpdated;

    public delegate void UserLoggedInDelegate();
    public static UserLoggedInDelegate userLoggedIn;

    public delegate void UserLoginFailed(string error, string message);
    public static UserLoginFailed userLoginFailed;

    public delegate void UserDartChangedDelegate();
    public static UserDartChangedDelegate userDartChanged;

    public delegate void UserProfileChangedDelegate();
    public static UserProfileChangedDelegate userProfileChanged;

    /// <summary>
    /// Counts the requests of one online sync that are still outstanding: 1 for UpdateUser, plus 1
    /// when an avatar upload is started. Both handlers decrement it, and the completion steps run
    /// only when it reaches 0.
    /// </summary>
    private int _serverCalls;
    [SerializeField]
    private int _lastCollection;
    /// <summary>
    /// Stops overlapping online syncs. It is cleared at the end of SaveProfile, when an UpdateUser
    /// succeeds with no calls left, or when UpdateUser reports an error.
    /// </summary>
    private bool _syncing;
    /// <summary>
    /// Marks a sync started by SyncUsername, so that a successful update finishes the login flow
    /// instead of just raising userProfileChanged.
    /// </summary>
    private bool _usernameSync;

    /// <summary>
    /// Dart status entries the server has not yet acknowledged. They are saved under "DartStatus",
    /// so unsent changes survive a restart.
    /// </summary>
    [SerializeField]
    private List<PlayerDartStatus> _pendingDarts;

    /// <summary>
    /// The queue entry currently being sent; the response handler removes exactly this entry on
    /// success.
    /// </summary>
    private PlayerDartStatus _currentDartStatus;

    /// <summary>
    /// Reads every stored value with a default, wires up change tracking, and then runs one of
    /// three paths: forced offline, Facebook initialisation, or direct authentication.
    /// </summary>
    public void Init(bool forceOffline = false) {
        Offline = PlayerPrefs.GetInt("Offline", 0) == 1;

        // A stored name always wins. Otherwise a guest name gets a random suffix from 1000 up to
        // int.MaxValue - 1, because the upper bound of the int Range is exclusive.
        Username = PlayerPrefs.GetString("Username", string.Format("Guest_{0}", UnityEngine.Random.Range(1000, int.MaxValue)));
        Email = PlayerPrefs.GetString("EmailPref");
        Password = PlayerPrefs.GetString("PasswordPref");
        Notifications = PlayerPrefs.GetInt("Notifications", 1) == 1;
        AvatarURL = PlayerPrefs.GetString("AvatarPref");
        SmallAvatarURL = PlayerPrefs.GetString("SmallAvatarPref");
        ImageData = null;
        // Assigning through the property means userDartChanged fires when the stored dart differs
        // from the current one.
        DartJson = PlayerPrefs.GetString("PlayerDart", @"{""b"":{""u"":""0aac"",""m"":""bat"",""t"":""bat"",""n"":""batn"",""c"":[""FFFFFF"",""FF0000"",""303030""],""cs"":0.25,""tc"":true,""s"":0.0,""b"":1.0,""p"":0},""f"":{""u"":""e889"",""m"":""fs"",""t"":""ort"",""c"":[""2D4794"",""FFFFFF"",""FF0000""],""cs"":0.0,""tc"":true,""s"":1.3,""b"":0.0,""p"":0},""s"":{""u"":""0264"",""m"":""smt"",""t"":""sb"",""c"":[""2D4794""],""cs"":0.0,""tc"":true,""s"":1.25,""b"":0.0,""p"":0},""p"":{""u"":""1a23"",""m"":""pba"",""t"":""pbt"",""n"":""pbtn"",""c"":[""FFFFFF"",""FFFFFF"",""FFFFFF""],""cs"":1.0,""tc"":true,""s"":0.0,""b"":0.944,""p"":0}}");
        ModifiedTime = PlayerPrefs.GetInt("ProfileModifiedPref");
        // With no stored sync time, a profile that was never modified gets 0, and one that was
        // modified gets now, so it counts as already in sync.
        LastSyncTime = PlayerPrefs.GetInt("ProfileLastSyncPref", ModifiedTime == 0 ? 0 : Utils.UnixTimestampUTC());
        LastCollection = PlayerPrefs.GetInt("LastCollectionPref", 0);

        // On first run the first collection is set one hour ahead and saved at once. A local
        // notification is scheduled with 3600 as the id that later CancelNotification(3600) calls
        // remove.
        if (LastCollection == 0) {
            LastCollection = Utils.UnixTimestampUTC() + 3600;
            PlayerPrefs.SetInt("LastCollectionPref", LastCollection);

            UTNotifications.Manager.Instance.ScheduleNotification(3600, string.Empty, ScriptLocalization.Get("General/HourlyCoinsMessage"), 3600, null, "coinpayout");
        }

        GeneralStats = new GeneralStats(PlayerPrefs.GetString("GeneralStatsPref", string.Empty), true);
        LastSyncGeneralStats = new GeneralStats(PlayerPrefs.GetString("PlayerGeneralLastSyncStatsPref", string.Empty), true);

        TotalX01Stats = new X01Stats(PlayerPrefs.GetString("PlayerX01StatsPref", string.Empty));
        LastSyncTotalX01Stats = new X01Stats(PlayerPrefs.GetString("PlayerX01LastSyncStatsPref", string.Empty));

        TotalCricketStats = new CricketStats(PlayerPrefs.GetString("PlayerCricketStatsPref", string.Empty));
        LastSyncTotalCricketStats = new CricketStats(PlayerPrefs.GetString("PlayerCricketLastSyncStatsPref", string.Empty));

        TotalClockStats = new ClockStats(PlayerPrefs.GetString("PlayerClockStatsPref", string.Empty));
        LastSyncTotalClockStats = new ClockStats(PlayerPrefs.GetString("PlayerClockLastSyncStatsPref", string.Empty));

        // With no stored queue, deserialising the empty string gives null, so an empty list is put
        // in its place.
        _pendingDarts = JsonConvert.DeserializeObject<List<PlayerDartStatus>>(PlayerPrefs.GetString("DartStatus"));
        if (_pendingDarts == null)
            _pendingDarts = new List<PlayerDartStatus>();

        OwnedDarts = new PlayerDarts(PlayerPrefs.GetString("OwnedDartsPref", string.Empty));

        AIOpponentProfiles = new AIOpponentProfiles(PlayerPrefs.GetString("AIOpponentProfile"));
        LastSyncAIOpponentProfiles = new AIOpponentProfiles(PlayerPrefs.GetString("AIOpponenLastSyncPref"));

        // Only these five objects bump ModifiedTime when they change; AI profiles and chat items
        // do not.
        GeneralStats.ProfileModified += onProfileChanged;
        TotalX01Stats.ProfileModified += onProfileChanged;
        TotalClockStats.ProfileModified += onProfileChanged;
        TotalCricketStats.ProfileModified += onProfileChanged;
        OwnedDarts.ProfileModified += onProfileChanged;

        // With nothing stored, the built-in chat item list is used; the list is sorted after every
        // load.
        ChatItems = JsonConvert.DeserializeObject<ChatItemObject>(PlayerPrefs.GetString("ChatItemsPref",
            @"{""ci"":[{""n"":""ChatItem1"",""h"":false,""i"":0},{""n"":""ChatItem2"",""h"":false,""i"":1},{""n"":""ChatItem3"",""h"":false,""i"":2},{""n"":""ChatItem4"",""h"":false,""i"":3},{""n"":""ChatItem5"",""h"":false,""i"":4},{""n"":""ChatItem6"",""h"":false,""i"":5},{""n"":""ChatItem7"",""h"":false,""i"":6},{""n"":""ChatItem8"",""h"":false,""i"":7},{""n"":""ChatItem9"",""h"":false,""i"":8},{""n"":""ChatItem10"",""h"":false,""i"":9},{""n"":""ChatItem11"",""h"":false,""i"":10},{""n"":""ChatItem12"",""h"":false,""i"":11}]}"));
        ChatItems.Sort();

        // Sets the shop's coin funds to the stored balance, so that ChangeBalance, which compares
        // the two, starts out equal.
        SIS.DBManager.SetFunds("coins", GeneralStats.Balance);

        // The ads config uses fixed bounds. Init then runs again on the singleton without the
        // flag, which takes the Facebook or authenticate path, and after it returns the profile is
        // forced back to offline and unauthenticated before userLoggedIn fires.
        if (forceOffline) {
            AdsDetails _details = new AdsDetails();
            _details.live.enabled = true;
            _details.live.upper = 2;
            _details.live.lower = 1;

            _details.social.enabled = true;
            _details.social.upper = 2;
            _details.social.lower = 1;

            _details.local.enabled = true;
            _details.local.upper = 2;
            _details.local.lower = 1;

            SingletonMonoBehaviour<AdManager>.Instance.ConfigureAds(_details);

            SingletonMonoBehaviour<UserProfile>.Instance.Init();
            SingletonMonoBehaviour<UserProfile>.Instance.Offline = true;

            SingletonMonoBehaviour<UserProfile>.Instance.Unauthed = true;
            if (userLoggedIn != null) {
                userLoggedIn();
            }
        } else if (!FB.IsInitialized) {
            FB.Init(AuthenticateUser);
        } else {
            AuthenticateUser();
        }
    }

    public void LoginWithFacebook() {
        // AuthCallback only sends the token to the server when the prompt reports a successful
        // login.
        FBLogin.PromptForLogin(AuthCallback);
    }

    public void Login() {
        // Login and Signup share LoginResponseHandler, so both end in SaveProfile on success.
        StartCoroutine(NetworkEngine.Instance.LoginWithEmail(Email, Password, LoginResponseHandler));
    }

    public void Signup() {
        StartCoroutine(NetworkEngine.Instance.RegisterAccount(LoginResponseHandler));
    }

    /// <summary>
    /// With a message it shows the maintenance popup and the login screen without contacting the
    /// server. Otherwise it syncs first, and the online response handlers see IsLoggingOut and then
    /// start the server logout.
    /// </summary>
    public void Logout(string errorMessage = "") {
        IsLoggingOut = true;

        if (!string.IsNullOrEmpty(errorMessage)) {
            SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/ServerMaintainance"), ScriptLocalization.Get("General/ServerDown_PlayOffline"), ScriptLocalization.Get("General/OK"), null, errorMessage, string.Empty);

            SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(true);
        } else {
            SyncProfile();
        }
    }

    /// <summary>
    /// Repeat calls are ignored while a username sync is in flight.
    /// </summary>
    public void SyncUsername() {
        if (_usernameSync)
            return;

        _usernameSync = true;
        SyncProfile();
    }

    /// <summary>
    /// Offline, the profile is only saved locally and listeners are told at once. Online, a call
    /// made while a sync is running is dropped rather than queued.
    /// </summary>
    public void SyncProfile() {
        if (Offline) {
            SaveLocalData();
            if (userProfileChanged != null) {
                userProfileChanged();
            }
        } else {
            if (_syncing)
                return;

            _syncing = true;
            _serverCalls = 1;
            StartCoroutine(NetworkEngine.Instance.UpdateUser(UpdateUserResponseHandler));

            if (ImageData != null) {
                _serverCalls++;
                StartCoroutine(NetworkEngine.Instance.UploadAvatar(ImageData, UploadAvatarResponseHandler));
            }
        }
    }

    /// <summary>
    /// Order of preference: an existing Facebook session, then stored email plus password, and only
    /// then guest mode with Unauthed set and userLoggedIn raised.
    /// </summary>
    public void AuthenticateUser() {
        if (FB.IsInitialized) {
            FB.ActivateApp();

            if (FB.IsLoggedIn) {
                StartCoroutine(NetworkEngine.Instance.LoginWithFacebook(AccessToken.CurrentAccessToken.TokenString, LoginResponseHandler));
            } else if (!string.IsNullOrEmpty(Email) && !string.IsNullOrEmpty(Password)) {
                StartCoroutine(NetworkEngine.Instance.LoginWithEmail(Email, Password, LoginResponseHandler));
            } else {
                Unauthed = true;
                if (userLoggedIn != null) {
                    userLoggedIn();
                }
            }
        } else {
            Unauthed = true;
            if (userLoggedIn != null) {
                userLoggedIn();
            }
        }
    }

    /// <summary>
    /// The purchase is logged to analytics on every call, but the dart is marked owned and queued
    /// only the first time. The id must resolve, because the result is dereferenced.
    /// </summary>
    public void MarkDartBitAsOwned(string unique_id, string type) {
        PlayerDartStatus _item = OwnedDarts.GetDartBitById(unique_id);

        SingletonMonoBehaviour<GameAnalytics>.Instance.LogVirtualPurchase("Shop", string.Format("{0} - {1}", type, _item.series_name), _item.price);

        if (_item.owned == 0) {
            _item.owned = 1;

            if (!_pendingDarts.Contains(_item)) {
                _pendingDarts.Add(_item);
            }
        }
    }

    /// <summary>
    /// Queues an entry as it is; Contains keeps the same entry from being queued twice.
    /// </summary>
    public void UpdateDartStatus(PlayerDartStatus item) {
        if (!_pendingDarts.Contains(item)) {
            _pendingDarts.Add(item);
        }
    }

    /// <summary>
    /// Like MarkDartBitAsOwned, but without analytics: only the first view changes the entry and
    /// queues it.
    /// </summary>
    public void MarkDartBitAsViewed(string unique_id) {
        PlayerDartStatus _item = OwnedDarts.GetDartBitById(unique_id);

        if (_item.viewed == 0) {
            _item.viewed = 1;

            if (!_pendingDarts.Contains(_item)) {
                _pendingDarts.Add(_item);
            }
        }
    }

    /// <summary>
    /// Sends only the head of the queue; the response handler calls back here, so entries go out
    /// one at a time until the list is empty. LoginResponseHandler passes false to skip rewriting
    /// the stored queue; an empty queue still writes an empty list.
    /// </summary>
    public void UpdateDarts(bool withSave = true) {
        if (_pendingDarts.Count > 0) {
            if (withSave)
                PlayerPrefs.SetString("DartStatus", JsonConvert.SerializeObject(_pendingDarts));

            _currentDartStatus = _pendingDarts[0];
            StartCoroutine(NetworkEngine.Instance.UpdateDartStatus(_currentDartStatus, UpdateDartStatusResponseHandler));
        } else {
            PlayerPrefs.SetString("DartStatus", JsonConvert.SerializeObject(_pendingDarts));
        }
    }

    private void AuthCallback(bool loggedIn, string accessToken) {
        if (loggedIn) {
            //User is logged into Facebook, attempt to authenticate against the server.
            StartCoroutine(NetworkEngine.Instance.LoginWithFacebook(accessToken, LoginResponseHandler));
        }
    }

    /// <summary>
    /// The shop's funds are the source of truth. The shown Balance is tweened from the old value to
    /// the new one over 2 seconds, and each tween value is truncated, e.g. 100 to 125 passes
    /// through 112.7, which is shown as 112. The exact value is set when the tween completes, and
    /// then the profile syncs. Equal values return early, with no sound and no sync.
    /// </summary>
    public void ChangeBalance() {
        int newBalance = SIS.DBManager.GetFunds("coins");
        float oldBAlance = GeneralStats.Balance;

        if (newBalance == GeneralStats.Balance)
            return;

        AudioController.Play("TickingUp");
        LeanTween.value(gameObject, oldBAlance, newBalance, 2f)
            .setOnUpdate((float val) => {
                GeneralStats.Balance = (int)val;
                if (balanceUpdated != null) {
                    balanceUpdated();
                }
            })
            .setOnComplete(() => {
                GeneralStats.Balance = newBalance;
                SyncProfile();
                if (balanceUpdated != null) {
                    balanceUpdated();
                }
            });
    }

    /// <summary>
    /// Any change to a subscribed stats object counts as an unsent local change.
    /// </summary>
    private void onProfileChanged() {
        ModifiedTime = Utils.UnixTimestampUTC();
    }

    /// <summary>
    /// Copies the server's user details into the profile and then either merges or replaces the
    /// stats, depending on the server flag and the modification times.
    /// </summary>
    private void SaveProfile(LoginResponseDetail response) {
        UserDetails _details = response.User;

        UserId = _details.id;
        PlayerToken = _details.uuid;
        Username = _details.username;
        Email = _details.email;
        AvatarURL = _details.avatar;
        SmallAvatarURL = _details.avatar_small;
        RemovedAds = _details.removed_ads;
        Notifications = _details.notifications;

        // The collection time only moves later: the larger of the local and server values is kept,
        // and if both are 0 or less it is set to one hour from now.
        if (_details.last_collection > LastCollection) {
            LastCollection = _details.last_collection;
        }

        if (LastCollection <= 0) {
            LastCollection = Utils.UnixTimestampUTC() + 3600;
        }

        // The notification is cancelled and then rescheduled for the time left, e.g.
        // LastCollection 600 seconds ahead gives a 600 second delay. Cancelling first leaves a
        // single pending notification with id 3600.
        if (Notifications) {
            int _diff = LastCollection - Utils.UnixTimestampUTC();
            string _combination = string.Empty;
            _combination = "Darts Match 2";

            UTNotifications.Manager.Instance.CancelNotification(3600);
            UTNotifications.Manager.Instance.ScheduleNotification(_diff, _combination, ScriptLocalization.Get("General/HourlyCoinsMessage"), 3600, null, "coinpayout");
        } else {
            UTNotifications.Manager.Instance.CancelNotification(3600);
        }

        // A new user keeps the local dart; an existing user takes the server's dart.
        if (!_details.new_user) {
            DartJson = _details.dart;
        }

        FullName = _details.fullname;
        OwnedDarts.Combine(_details.owned_darts);
        ChatItems.Combine(_details.chat_items);

        // When the server flags the response and local changes are unsent, Combine gets local,
        // server and the LastSync values, and the merged result is pushed straight back with
        // UpdateUser. Otherwise the server wins: live and LastSync copies both take the server
        // values, and both times are set to now, so the profile counts as in sync.
        if (response.newUser && LastSyncTime < ModifiedTime) {
            GeneralStats.Combine(response.GeneralStats, LastSyncGeneralStats);
            TotalX01Stats.Combine(response.X01Stats, LastSyncTotalX01Stats);
            TotalClockStats.Combine(response.ClockStats, LastSyncTotalClockStats);
            TotalCricketStats.Combine(response.CricketStats, LastSyncTotalCricketStats);
            AIOpponentProfiles.Combine(_details.ai_profiles, LastSyncAIOpponentProfiles);

            StartCoroutine(NetworkEngine.Instance.UpdateUser(UpdateUserResponseHandler));
        } else {
            GeneralStats.Replace(response.GeneralStats);
            LastSyncGeneralStats.Replace(response.GeneralStats);

            TotalX01Stats.Replace(response.X01Stats);
            LastSyncTotalX01Stats.Replace(response.X01Stats);

            TotalClockStats.Replace(response.ClockStats);
            LastSyncTotalClockStats.Replace(response.ClockStats);

            TotalCricketStats.Replace(response.CricketStats);
            LastSyncTotalCricketStats.Replace(response.CricketStats);

            AIOpponentProfiles.Replace(_details.ai_profiles);
            LastSyncAIOpponentProfiles.Replace(_details.ai_profiles);

            int _time = Utils.UnixTimestampUTC();
            LastSyncTime = _time;
            ModifiedTime = _time;
        }

        OwnedDarts.SetupItems();
        // Keeps the shop's funds equal to the balance that was just loaded.
        SIS.DBManager.SetFunds("coins", GeneralStats.Balance);
        ChangeBalance();
        Analytics.SetUserId(Username);

        SaveLocalData();
        _syncing = false;
    }

    /// <summary>
    /// A code of 0 means success; any other code is passed to userLoginFailed with the server's
    /// message.
    /// </summary>
    private void LoginResponseHandler(Response response) {
        bool _error = false;
        string _errorMessage = string.Empty;
        string _errorCode = string.Empty;
        if (response.Error) {
            _error = false;
            _errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            _errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        } else {
            LoginResponse lrp = JsonConvert.DeserializeObject<LoginResponse>(response.Body);
            switch (lrp.error.code) {
                case 0:
                    SaveProfile(lrp.response);

                    Unauthed = false;
                    Offline = false;
                    // Sends queued dart changes left over from an earlier session without
                    // rewriting the stored queue first.
                    UpdateDarts(false);

                    // With no username yet, the popup takes over, and the friends, home and push
                    // steps below run later from UpdateUserResponseHandler's _usernameSync branch.
                    if (string.IsNullOrEmpty(lrp.response.User.username)) {
                        SingletonMonoBehaviour<MenuManager>.Instance.ShowUsernamePopup(lrp.response.User.placeholder_username);
                    } else {
                        ChatManager.Instance.StartFriends();
                        SingletonMonoBehaviour<MenuManager>.Instance.GoHome(true, false);
                        UTNotifications.Manager.Instance.OnSendRegistrationId += sendRegistrationId;
                        UTNotifications.Manager.Instance.Initialize(true);

                        if (userLoggedIn != null) {
                            userLoggedIn();
                        }
                    }
                    break;
                default:
                    _errorMessage = lrp.error.message;
                    _errorCode = lrp.error.code.ToString();
                    _error = true;
                    break;
            }
        }

        if (_error) {
            //update user login has failed, cannot access profile data
            userLoginFailed(_errorCode, _errorMessage);
        }
    }

    /// <summary>
    /// Copies the live stats into the LastSync snapshots, stamps both times and saves locally on
    /// success. Only when this was the last outstanding call does it hide loading and finish a
    /// logout, finish a username login, or announce a profile change, in that order of priority.
    /// </summary>
    private void UpdateUserResponseHandler(Response response) {
        SingletonMonoBehaviour<MenuManager>.Instance.HideGameLoading();
        bool _error = false;
        string _errorMessage = string.Empty;
        string _errorCode = string.Empty;

        _serverCalls--;

        if (response.Error) {
            _errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            _errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        } else {
            EmptyResponse msg = JsonConvert.DeserializeObject<EmptyResponse>(response.Body);

            switch (msg.error.code) {
                case 0:
                    LastSyncGeneralStats.Replace(GeneralStats);
                    LastSyncTotalX01Stats.Replace(TotalX01Stats);
                    LastSyncTotalClockStats.Replace(TotalClockStats);
                    LastSyncTotalCricketStats.Replace(TotalCricketStats);
                    LastSyncAIOpponentProfiles.Replace(AIOpponentProfiles);

                    int _time = Utils.UnixTimestampUTC();
                    LastSyncTime = _time;
                    ModifiedTime = _time;
                    SaveLocalData();

                    if (_serverCalls == 0) {
                        SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();

                        _syncing = false;
                        if (IsLoggingOut) {
                            IsLoggingOut = false;
                            StartCoroutine(NetworkEngine.Instance.Logout(LogoutResponseHandler));
                        } else if (_usernameSync) {
                            _usernameSync = false;
                            ChatManager.Instance.StartFriends();
                            SingletonMonoBehaviour<MenuManager>.Instance.GoHome(true, false);
                            UTNotifications.Manager.Instance.OnSendRegistrationId += sendRegistrationId;
                            UTNotifications.Manager.Instance.Initialize(true);

                            if (userLoggedIn != null) {
                                userLoggedIn();
                            }
                        } else {
                            if (userProfileChanged != null) {
                                userProfileChanged();
                            }
                        }
                    }
                    break;
                default:
                    _error = true;
                    _errorMessage = msg.error.message;
                    _errorCode = msg.error.code.ToString();
                    break;
            }
        }

        // On error, a pending logout still goes ahead. Otherwise both sync flags are cleared, so a
        // later SyncProfile or SyncUsername can run, and the error popup is shown.
        if (_error) {
            if (_serverCalls == 0) {
                SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
            }

            if (IsLoggingOut) {
                IsLoggingOut = false;
                StartCoroutine(NetworkEngine.Instance.Logout(LogoutResponseHandler));
            } else {
                _usernameSync = false;
                _syncing = false;

                SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"), string.Format(ScriptLocalization.Get("General/ErrorCode"), _errorCode), ScriptLocalization.Get("General/OK"), null, _errorMessage, string.Empty);
            }
        }
    }

    /// <summary>
    /// Takes the new avatar URLs on success. It hides the data loading indicator only on error,
    /// when no calls are left.
    /// </summary>
    private void UploadAvatarResponseHandler(Response response) {
        bool _error = false;
        string _errorMessage = string.Empty;
        string _errorCode = string.Empty;

        _serverCalls--;

        if (response.Error) {
            _errorMessage = ScriptLocalization.Get("General/NetworkFailure");
            _errorCode = ScriptLocalization.Get("General/NetworkFailure_Code");
        } else {
            UploadImageResponse msg = JsonConvert.DeserializeObject<UploadImageResponse>(response.Body);

            switch (msg.error.code) {
                case 0:
                    AvatarURL = msg.response.avatar;
                    SmallAvatarURL = msg.response.avatar_small;

                    if (IsLoggingOut) {
                        IsLoggingOut = false;
                        StartCoroutine(NetworkEngine.Instance.Logout(LogoutResponseHandler));
                    } else {
                        if (userProfileChanged != null) {
                            userProfileChanged();
                        }
                    }

                    break;
                default:
                    _error = true;
                    _errorMessage = msg.error.message;
                    _errorCode = msg.error.code.ToString();
                    break;
            }
        }

        if (_error) {
            if (_serverCalls == 0) {
                SingletonMonoBehaviour<MenuManager>.Instance.HideDataLoading();
            }

            if (IsLoggingOut) {
                IsLoggingOut = false;
                StartCoroutine(NetworkEngine.Instance.Logout(LogoutResponseHandler));
            } else {
                SingletonMonoBehaviour<MenuManager>.Instance.ShowMessagePopup(ScriptLocalization.Get("General/Error"), string.Format(ScriptLocalization.Get("General/ErrorCode"), _errorCode), ScriptLocalization.Get("General/OK"), null, _errorMessage, string.Empty);
            }
        }
    }

    /// <summary>
    /// Runs whatever the response says. It ends the Facebook and network sessions, sets the coin
    /// funds to 0 and deletes the stored profile keys. Init then reloads from the keys that remain,
    /// so each deleted one falls back to Init's default, and the login screen is shown.
    /// </summary>
    private void LogoutResponseHandler(Response response) {
        FB.LogOut();
        Unauthed = true;
        Offline = true;

        UTNotifications.Manager.Instance.OnSendRegistrationId -= sendRegistrationId;
        UTNotifications.Manager.Instance.SetBadge(0);
        NetworkEngine.Instance.ClearSession();
        SocialTurnManager.Instance.ClearAll();

        //Save clean data
        PlayerPrefs.DeleteKey("UserID");
        SIS.DBManager.SetFunds("coins", 0);

        Username = string.Empty;
        PlayerToken = string.Empty;
        FullName = string.Empty;
        UserId = string.Empty;

        PlayerPrefs.DeleteKey("EmailPref");
        PlayerPrefs.DeleteKey("PasswordPref");
        PlayerPrefs.DeleteKey("AvatarPref");
        PlayerPrefs.DeleteKey("SmallAvatarPref");

        PlayerPrefs.DeleteKey("ProfileModifiedPref");
        PlayerPrefs.DeleteKey("ProfileLastSyncPref");

        PlayerPrefs.DeleteKey("GeneralStatsPref");
        PlayerPrefs.DeleteKey("PlayerGeneralLastSyncStatsPref");
        PlayerPrefs.DeleteKey("PlayerX01StatsPref");
        PlayerPrefs.DeleteKey("PlayerX01LastSyncStatsPref");
        PlayerPrefs.DeleteKey("PlayerClockStatsPref");
        PlayerPrefs.DeleteKey("PlayerClockLastSyncStatsPref");
        PlayerPrefs.DeleteKey("PlayerCricketStatsPref");
        PlayerPrefs.DeleteKey("PlayerCricketLastSyncStatsPref");

        PlayerPrefs.DeleteKey("OwnedDartsPref");
        PlayerPrefs.DeleteKey("ChatItemsPref");

        PlayerPrefs.DeleteKey("AIOpponentProfile");
        PlayerPrefs.DeleteKey("AIOpponenLastSyncPref");

        PlayerPrefs.DeleteKey("LastCollectionPref");

        PlayerPrefs.DeleteKey("PlayerDart");
        PlayerPrefs.Save();

        Init();
        SingletonMonoBehaviour<MenuManager>.Instance.LoginScreen(true);
    }

    /// <summary>
    /// Writes the whole profile and flushes it with PlayerPrefs.Save. PlayerToken goes under the
    /// "UserID" key. The dart queue and ImageData are not written here.
    /// </summary>
    private void SaveLocalData() {
        PlayerPrefs.SetInt("Offline", Offline ? 1 : 0);
        PlayerPrefs.SetString("UserID", PlayerToken);
        PlayerPrefs.SetInt("Notifications", Notifications ? 1 : 0);

        PlayerPrefs.SetString("Username", Username);
        PlayerPrefs.SetString("EmailPref", Email);
        PlayerPrefs.SetString("PasswordPref", Password);

        PlayerPrefs.SetString("AvatarPref", AvatarURL);
        PlayerPrefs.SetString("SmallAvatarPref", SmallAvatarURL);

        PlayerPrefs.SetInt("ProfileModifiedPref", ModifiedTime);
        PlayerPrefs.SetInt("ProfileLastSyncPref", LastSyncTime);
        PlayerPrefs.SetInt("LastCollectionPref", LastCollection);


        PlayerPrefs.SetString("GeneralStatsPref", GeneralStats.ToString());
        PlayerPrefs.SetString("PlayerGeneralLastSyncStatsPref", LastSyncGeneralStats.ToString());

        PlayerPrefs.SetString("PlayerDart", DartJson);
        PlayerPrefs.SetString("OwnedDartsPref", OwnedDarts.ToString());
        PlayerPrefs.SetString("ChatItemsPref", ChatItems.ToString());

        PlayerPrefs.SetString("PlayerX01StatsPref", TotalX01Stats.ToString());
        PlayerPrefs.SetString("PlayerX01LastSyncStatsPref", LastSyncTotalX01Stats.ToString());

        PlayerPrefs.SetString("PlayerClockStatsPref", TotalClockStats.ToString());
        PlayerPrefs.SetString("PlayerClockLastSyncStatsPref", LastSyncTotalClockStats.ToString());

        PlayerPrefs.SetString("PlayerCricketStatsPref", TotalCricketStats.ToString());
        PlayerPrefs.SetString("PlayerCricketLastSyncStatsPref", LastSyncTotalCricketStats.ToString());

        PlayerPrefs.SetString("AIOpponentProfile", AIOpponentProfiles.ToString());
        PlayerPrefs.SetString("AIOpponenLastSyncPref", LastSyncAIOpponentProfiles.ToString());

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Forwards the push provider's device registration to the server, with no response handler.
    /// </summary>
    protected void sendRegistrationId(string providerName, string registrationId) {
        StartCoroutine(NetworkEngine.Instance.RegisterDevice(providerName, registrationId, null));
    }

    /// <summary>
    /// Does nothing until the hour has passed. It then adds the "HourlyCoins" pref amount (25 when
    /// unset) to the shop's funds, animates the balance, and restarts the one-hour countdown.
    /// </summary>
    public void CollectCoins() {
        if (FreeCoinsAvailable) {
            SIS.DBManager.IncreaseFunds("coins", PlayerPrefs.GetInt("HourlyCoins", 25));

            ChangeBalance();

            LastCollection = Utils.UnixTimestampUTC() + 3600;
            PlayerPrefs.SetInt("LastCollectionPref", LastCollection);

            if (Notifications) {
                string _combination = string.Empty;
                _combination = "Darts Match 2";

                UTNotifications.Manager.Instance.ScheduleNotification(3600, _combination, ScriptLocalization.Get("General/HourlyCoinsMessage"), 3600, null, "coinpayout");
            }
        }
    }

    /// <summary>
    /// Only error code 0 removes the entry in flight. Any other outcome leaves it at the head of
    /// the queue, and UpdateDarts is called after every response, so that entry is sent again next.
    /// </summary>
    private void UpdateDartStatusResponseHandler(Response response) {
        if (!response.Error) {
            SubmitTurnResponse msg = JsonConvert.DeserializeObject<SubmitTurnResponse>(response.Body);

            switch (msg.error.code) {
                case 0:
                    _pendingDarts.Remove(_currentDartStatus);
                    break;
            }
        }

        //Regardless of current status, process whatever remains
        UpdateDarts();
    }
}
