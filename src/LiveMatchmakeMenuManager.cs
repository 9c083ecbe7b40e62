/*
 * Runs the live matchmaking screen: it joins a Photon room, finds the opponent, loads their
 * profile, charges the entry and plays the coin-toss animation before the game loads. PageActive
 * fills in player one's details. RefreshPage resets the visuals and re-arms Update after a
 * one-second hold. Each frame, Update checks the connection and room state, shows animated status
 * text and rotating decoy names, and requests the opponent's profile once the room holds two
 * players. GetPlayerbyIdResponseHandler then fills in player two and calls StartGame, which chains
 * into FirstThrow and finally shows the game-loading screen.
 */
using DartsDBPro.Core;
using I2.Loc;
using Newtonsoft.Json;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LiveMatchmakeMenuManager : BasicMenuManager
{
    [Header("General Matchmaking")]
    public Sprite[] LocationImages;
    public Matchmaking Matchmaking;
    public Text Status;
    public Text Pot;
    public Image potCoins;
    public GameObject CoinParticles;
    public Image Flare;
    public Image Location;
    public Text GameType;

    [Header("Player 1 Settings")]
    public Text PlayerName1;
    public Text PlayerRank1;
    public Text PlayerCoins1;
    public ImageLoader PlayerPic1;
    public Image PlayerCoinPic1;
    public GameObject Pick1;
    public Text Throw1;

    [Header("Player 2 Settings")]
    public Text PlayerName2;
    public Text PlayerRank2;
    public Text PlayerCoins2;
    public ImageLoader PlayerPic2;
    public Image PlayerCoinPic2;
    public GameObject Pick2;
    public Text Throw2;

    /// <summary>
    /// Set once an opponent's profile has been requested, so Update requests it only once per
    /// refresh; HoldForRefresh clears it.
    /// </summary>
    bool _playerJoined;
    /// <summary>
    /// Set when the entry fee has been verified and the start animation begins; Update does nothing
    /// more while it is true.
    /// </summary>
    bool _gameLoading = false;
    bool _waitingForPlayer = false;
    /// <summary>
    /// Seconds between decoy-name swaps while searching; compared against _refreshTime, which only
    /// advances while connected.
    /// </summary>
    float _refreshName = 0.1f;
    float _refreshTime;
    int _nameInt = 0;

    public GameObject[] searchPics;

    /// <summary>
    /// Index of the search picture shown last, so RandomString never shows the same one twice in a
    /// row.
    /// </summary>
    int _searchPicInt = 0;

    bool _initialized = false;
    /// <summary>
    /// Parity of the last toss-animation step that played a sound; FirstThrow flips it so the click
    /// plays only when the highlighted side changes.
    /// </summary>
    bool audioCLip = true;
    public override void PageActive()
    {
        base.PageActive();

        GameModeManager.Instance.IsRanked = true;

        MultiplayerConnector.Instance.Connect();
        Matchmaking.SetEnvironmentSelection(EnvironmentManager.Instance.SelectedEnvironment, true);
        Matchmaking.SetModeSelection(GameModeManager.Instance.SelectedGameMode, true);

        PlayerName1.text = SingletonMonoBehaviour<UserProfile>.Instance.Username;
        PlayerRank1.text = AwardsManager.Instance.GetRankByXP(SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);

        PlayerPic1.ImageURL = SingletonMonoBehaviour<UserProfile>.Instance.SmallAvatarURL;

        // The selected environment's enum value is used directly as an index into LocationImages,
        // so the array order must follow the enum.
        Location.sprite = LocationImages[(int)EnvironmentManager.Instance.SelectedEnvironment];

        PlayerName2.text = string.Empty;
        // The halving is integer division, done before the float cast, so an odd prize drops its
        // remainder: a prize of 1001 shows 500.
        PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt((float)(GameModeManager.Instance.Prize / 2)), false);
    }

    /// <summary>
    /// Refresh requests that come from a notification are ignored; any other refresh resets the
    /// start visuals and pauses Update for a second.
    /// </summary>
    public override void RefreshPage(bool fromNotification)
    {
        if (!fromNotification)
        {
            ClearStart();

            // Stopping coroutines also discards any pending HoldForRefresh before a new one
            // starts.
            StopAllCoroutines();
            _initialized = false;
            StartCoroutine(HoldForRefresh());
        }
    }

    /// <summary>
    /// Update returns early until this finishes, so matchmaking polling resumes one second after
    /// the refresh, with both progress flags cleared.
    /// </summary>
    IEnumerator HoldForRefresh()
    {
        yield return new WaitForSeconds(1);

        _initialized = true;

        _gameLoading = false;

        _waitingForPlayer = false;
    }

    public override void PageInactive()
    {
        // Matchmaking is cancelled before the base class deactivates the page.
        Matchmaking.CancelMatchmaking();

        base.PageInactive();
    }

    /// <summary>
    /// Fills the "{0}" placeholder in the current translation with the selected game type. An X01
    /// start score of 301 gives the 301 label and any other score the 501 label; a mode outside the
    /// three listed leaves the placeholder replaced by an empty string.
    /// </summary>
    public void GameType_OnModifyLocalization()
    {
        if (string.IsNullOrEmpty(Localize.MainTranslation))
        {
            return;
        }

        string gameType = string.Empty;

        switch (GameModeManager.Instance.SelectedGameMode)
        {
            case GameMode.GameModeX01:
                if (((GameModeX01)GameModeManager.CurrentGameMode).StartScore == 301)
                {
                    gameType = ScriptLocalization.Get("General/GameType_301");
                }
                else
                {
                    gameType = ScriptLocalization.Get("General/GameType_501");
                }
                break;
            case GameMode.GameModeCricket:
                gameType = ScriptLocalization.Get("General/GameType_Cricket");
                break;
            case GameMode.GameModeClock:
                gameType = ScriptLocalization.Get("General/GameType_AtC");
                break;
        }

        Localize.MainTranslation = Localize.MainTranslation.Replace("{0}", gameType);
    }

    /// <summary>
    /// Frame-by-frame matchmaking state machine. Not connected shows a connecting message;
    /// matchmaking not started starts it; started with fewer than two players in the room shows
    /// searching feedback; two players triggers the opponent lookup.
    /// </summary>
    void Update()
    {
        if (!_initialized)
        { return; }

        if (_gameLoading)
        { return; }

        if (!MultiplayerConnector.IsConnected)
        {
            string statusText = ScriptLocalization.Get("LiveMatchmake/LiveMatchmake_Connecting");
            Status.text = string.Format("{0}{1}", statusText, GetAnimatedDots());
            return;
        }

        // The timer only accumulates past this point, so decoy names stop changing while
        // disconnected.
        _refreshTime += Time.deltaTime;

        if (Matchmaking.IsMatchmakingStarted())
        {
            if (MultiplayerConnector.Instance.IsInRoom)
            {
                // Only a full two-player room counts as a match; any other count keeps the
                // searching animation going.
                if (PhotonNetwork.playerList.Length == 2)
                {
                    if (!_waitingForPlayer)
                    {
                        // The opponent is whichever of the two entries is not named as the local
                        // user: if entry 0 carries our username, entry 1 is taken.
                        PhotonPlayer enemyPlayer = (PhotonNetwork.playerList[0].name == SingletonMonoBehaviour<UserProfile>.Instance.Username ? PhotonNetwork.playerList[1] : PhotonNetwork.playerList[0]);

                        // Both entries having the same player token means the same account was
                        // matched with itself. Only the non-master leaves, cancels and reconnects,
                        // while the master stays and waits for another player.
                        if (enemyPlayer.customProperties["player_token"].ToString() == SingletonMonoBehaviour<UserProfile>.Instance.PlayerToken)
                        {
                            if (!PhotonNetwork.isMasterClient)
                            {
                                PhotonNetwork.LeaveRoom();

                                Matchmaking.CancelMatchmaking();

                                MultiplayerConnector.Instance.Connect();
                            }
                        }
                        else
                        {
                            // The flag is set before the request so later frames skip this branch
                            // while the asynchronous lookup is pending.
                            _waitingForPlayer = true;

                            StartCoroutine(NetworkEngine.Instance.GetPlayerById(enemyPlayer.customProperties["player_token"].ToString(), GetPlayerbyIdResponseHandler));

                            MultiplayerConnector.Instance.CloseRoom();

                            return;
                        }
                    }
                }
                else
                {
                    string statusText = ScriptLocalization.Get("LiveMatchmake/LiveMatchmake_LookingForOpponents");
                    Status.text = string.Format("{0}{1}", statusText, GetAnimatedDots());

                    // With a 0.1 second interval the decoy name and search picture change about
                    // ten times a second.
                    if (_refreshTime > _refreshName)
                    {
                        PlayerName2.text = RandomString(UnityEngine.Random.Range(5, 8));
                        _refreshTime = 0;
                    }
                }
            }
            else
            {
                string statusText = ScriptLocalization.Get("LiveMatchmake/LiveMatchmake_LookingForOpponents");
                Status.text = string.Format("{0}{1}", statusText, GetAnimatedDots());

                if (_refreshTime > _refreshName)
                {
                    PlayerName2.text = RandomString(UnityEngine.Random.Range(5, 8));
                    _refreshTime = 0;
                }
            }
        }
        else
        {
            // This branch runs every frame until IsMatchmakingStarted reports true, and it asks
            // for a two-player match each time.
            Status.text = ScriptLocalization.Get("LiveMatchmake/LiveMatchmake_Connected");

            Matchmaking.StartMatchmaking(2);
        }
    }

    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        Debug.Log("Player Joined: " + newPlayer.name + " - " + newPlayer.customProperties["player_token"]);
    }

    string GetAnimatedDots()
    {
        // Real time doubled, modulo 4, gives 0 to 3 dots that change every half second: at 1.7 s
        // it gives 3, and at 2.1 s it gives 4 % 4 = 0.
        int numDots = (int)(Time.realtimeSinceStartup * 2.0f) % 4;
        string dots = string.Empty;

        for (int i = 0; i < numDots; i++)
        {
            dots += '.';
        }

        return dots;
    }

    /// <summary>
    /// Picks a decoy name from a fixed list and swaps the visible search picture. Both picks redraw
    /// until they differ from the previous call, so nothing repeats back to back; that requires at
    /// least two pictures and two names.
    /// </summary>
    public string RandomString(int length)
    {
        string[] AllowedChars = {
            "John", "Alan", "Tarriq", "Bazza12", "Racheal_92", "Mandeep01",
            "Giggs45", "MikeM", "Lisa34", "Lea71", "Stamppy", "Maggs79", "BrianTheBlessed", "Paul03"
        };

        int rnd = UnityEngine.Random.Range(0, searchPics.Length);

        // Every picture is hidden first, so exactly one is active after the call.
        for (int i = 0; i < searchPics.Length; i++)
        {
            searchPics[i].SetActive(false);
        }

        while (rnd == _searchPicInt)
        {
            rnd = UnityEngine.Random.Range(0, searchPics.Length);
        }

        _searchPicInt = rnd;

        searchPics[rnd].SetActive(true);

        int nameRandom = UnityEngine.Random.Range(0, AllowedChars.Length);

        while (nameRandom == _nameInt)
        {
            nameRandom = UnityEngine.Random.Range(0, AllowedChars.Length);
        }

        _nameInt = nameRandom;

        return AllowedChars[nameRandom];
    }

    /// <summary>
    /// Animates the entry fee moving into the pot over the given time, then reveals the flare and
    /// starts the first-throw animation.
    /// </summary>
    void StartGame(int amount, float time)
    {
        AudioController.StopMusic(3f);
        GameModeManager.Instance.IsRanked = true;
        // Each side starts with half the amount, using integer division: an amount of 1000 shows
        // 500 per player.
        PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt((float)(amount / 2)), false);
        PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt((float)(amount / 2)), false);
        CoinParticles.SetActive(true);
        AudioController.Play("Coins_Leaving");
        // After a 0.4 s delay the per-player value falls from half the amount to 0, and the pot
        // shows amount minus twice that value. With 1000 and a value of 200, the pot reads 600,
        // ending at 1000.
        LeanTween.value(gameObject, amount / 2, 0, time).setDelay(0.4f).setOnComplete(() =>
        {
            // Stopping emission of the first two particle children and showing the third marks the
            // end of the coin transfer; ClearStart reverses these steps.
            var em = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
            em.enabled = false;

            em = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
            em.enabled = false;
            CoinParticles.transform.GetChild(2).gameObject.SetActive(true);


            Flare.color = Color.white;

            LeanTween.rotateAroundLocal(Flare.rectTransform, Vector3.forward, 360, 4).setLoopClamp();

            PlayerCoins1.text = string.Empty;
            PlayerCoins2.text = string.Empty;

            // The master client always throws first, so both sides agree without exchanging a
            // message.
            SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer = PhotonNetwork.isMasterClient ? 0 : 1;

            FirstThrow(SingletonMonoBehaviour<GameManager>.Instance.StartingPlayer);

        }).setOnUpdate((float val) =>
        {
            PlayerCoins1.text = Utils.IntToFormattedString(Mathf.RoundToInt(val), false);
            PlayerCoins2.text = Utils.IntToFormattedString(Mathf.RoundToInt(val), false);
            Pot.text = Utils.IntToFormattedString(Mathf.RoundToInt(amount - (val * 2)), false);
        });

        // Fades both player coin icons out over the full duration.
        LeanTween.value(gameObject, Color.white, new Color(1, 1, 1, 0), time).setOnUpdate((Color val) =>
        {
            PlayerCoinPic2.color = val;
            PlayerCoinPic1.color = val;
            // Colour subtraction is per component, so this gives black with alpha between -1 and
            // 0, keeping the pot icon hidden at first.
            potCoins.color = new Color(1, 1, 1, 0) - val;
        });

        // Starts halfway through and fades the pot icon from transparent to white over the
        // remaining half.
        LeanTween.value(gameObject, new Color(1, 1, 1, 0), Color.white, time / 2).setDelay(time / 2).setOnUpdate((Color val) =>
        {
            potCoins.color = val;
        });
    }

    /// <summary>
    /// Plays a toss-style picker that alternates between the two players before settling on the one
    /// passed in (0 for the local player, otherwise the opponent), then opens the game-loading
    /// screen 1.5 s after the result.
    /// </summary>
    void FirstThrow(int player)
    {
        Debug.LogWarning("First Throw Started");

        // The value counts down from 20 to 0 over 3 s with ease-out, so the alternation starts
        // fast and slows near the end.
        LeanTween.value(gameObject, 20, 0, 3f).setDelay(1.5f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
        {
            if (player == 0)
            {
                Pick1.SetActive(true);
                Pick2.SetActive(false);

                Throw1.gameObject.SetActive(true);
                Throw1.text = ScriptLocalization.Get("General/YouThrowFirst");
                // Child 3 is placed on the left for the local player and on the right for the
                // opponent.
                CoinParticles.transform.GetChild(3).localPosition = new Vector3(-2.5f, 0.2f, -4.3f);
                CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                Pick2.SetActive(true);
                Pick1.SetActive(false);

                Throw2.gameObject.SetActive(true);
                string CurPlayerName = ScriptLocalization.Get("General/OppThrowFirst");
                // The opponent's name is inserted into the "{0}" slot of the translated text.
                Throw2.text = CurPlayerName.Replace("{0}", PlayerName2.text);
                CoinParticles.transform.GetChild(3).localPosition = new Vector3(2.5f, 0.2f, -4.3f);
                CoinParticles.transform.GetChild(3).gameObject.SetActive(true);
            }
            AudioController.Play("jingle2");
            LeanTween.delayedCall(1.5f, () =>
            {
                CoinParticles.SetActive(false);
                SingletonMonoBehaviour<MenuManager>.Instance.ShowGameLoading(true, false);
            });

        }).setOnUpdate((float val) =>
        {
            // Even rounded values highlight player one and odd values highlight player two; the
            // final value of 0 is even, before the completion handler sets the real result.
            if (Mathf.Round(val) % 2 == 0)
            {
                Pick1.SetActive(true);
                Pick2.SetActive(false);

                if (audioCLip)
                {
                    AudioController.Play("soft1");
                    audioCLip = false;
                }
            }
            else
            {
                Pick2.SetActive(true);
                Pick1.SetActive(false);


                if (!audioCLip)
                {
                    AudioController.Play("soft1");
                    audioCLip = true;
                }
            }
        });
    }

    /// <summary>
    /// Returns every start-animation element to its pre-match state, re-enables the particle
    /// emission that StartGame turned off, and moves the camera into the matchmaking pose over one
    /// second.
    /// </summary>
    void ClearStart()
    {
        Flare.color = new Color(1, 1, 1, 0);

        PlayerCoins1.text = string.Empty;
        PlayerCoins2.text = string.Empty;
        Pot.text = string.Empty;

        Pick1.SetActive(false);
        Pick2.SetActive(false);

        Throw1.gameObject.SetActive(false);
        Throw2.gameObject.SetActive(false);

        var em = CoinParticles.transform.GetChild(0).GetComponent<ParticleSystem>().emission;
        em.enabled = true;

        em = CoinParticles.transform.GetChild(1).GetComponent<ParticleSystem>().emission;
        em.enabled = true;

        CoinParticles.transform.GetChild(2).gameObject.SetActive(false);

        CoinParticles.transform.GetChild(3).gameObject.SetActive(false);
        CoinParticles.SetActive(false);

        LeanTween.rotateY(_camera, 60f, 1f).setEase(LeanTweenType.easeInOutQuad);
        LeanTween.move(_camera, new Vector3(-15f, -10f, -19.5f), 1f).setEase(LeanTweenType.easeInOutQuad);
    }

    /// <summary>
    /// Handles the opponent profile lookup. Code 0 records the opponent and fills in player two; a
    /// transport error or any other code repeats the same request, with this method as the callback
    /// again.
    /// </summary>
    void GetPlayerbyIdResponseHandler(Response response)
    {
        bool errored = false;

        if (!response.Error)
        {
            var responseValue = JsonConvert.DeserializeObject<GetPlayerDetailsResponse>(response.Body);

            int errorCode = responseValue.error.code;

            switch (errorCode)
            {
                case 0:
                    {
                        // Record the selected opponent
                        GameModeManager.Instance.SelectedOpponent = Utils.ConvertOpponent(responseValue.response.User);

                        PlayerCoinPic2.gameObject.SetActive(true);

                        PlayerName2.text = GameModeManager.Instance.SelectedOpponent.Username;
                        PlayerRank2.text = AwardsManager.Instance.GetRankByXP(GameModeManager.Instance.SelectedOpponent.GeneralStats.XP);
                        PlayerPic2.ImageURL = GameModeManager.Instance.SelectedOpponent.SmallAvatar;

                        // Pausing Photon's message queue holds incoming network messages from
                        // being processed while the game is being set up.
                        PhotonNetwork.isMessageQueueRunning = false;

                        // The fee is charged and the game started only if this purchase check
                        // passes; otherwise _waitingForPlayer stays set, so Update does not
                        // request the profile again.
                        if (DartsDBManager.VerifyVirtualPurchaseById(GameModeManager.Instance.IAPNameForRematch))
                        {
                            _header.BackButton.gameObject.SetActive(false);
                            _gameLoading = true;

                            // Charge the player to play
                            SingletonMonoBehaviour<UserProfile>.Instance.ChangeBalance();

                            // Create the live game
                            if (PhotonNetwork.isMasterClient)
                            { StartCoroutine(NetworkEngine.Instance.CreateLiveGame()); }

                            // Only the master creates the live game record, but both clients run
                            // the same two-second coin animation with the full prize.
                            StartGame(GameModeManager.Instance.Prize, 2f);
                        }
                        break;
                    }

                default:
                    errored = true;
                    break;
            }
        }
        else
        {
            errored = true;
        }

        // Retry
        if (errored)
        {
            // The opponent is chosen again from the current player list the same way Update does,
            // so this needs two players to still be in the room.
            PhotonPlayer enemyPlayer = PhotonNetwork.playerList[0].name == SingletonMonoBehaviour<UserProfile>.Instance.Username ? PhotonNetwork.playerList[1] : PhotonNetwork.playerList[0];
            StartCoroutine(NetworkEngine.Instance.GetPlayerById(enemyPlayer.customProperties["player_token"].ToString(), GetPlayerbyIdResponseHandler));
            return;
        }
    }
}
