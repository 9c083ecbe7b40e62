// The menu scene, its prefabs and the venue scenes, built in code as Unity's scene and prefab files
// would hold them. A prefab is the real component on a GameObject parked under an inactive root; its
// serialized fields get what Unity's deserialisation gives them, and object references the scene
// would fill get blank placeholders (missing art is a blank placeholder) or the prefab they name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class SceneBuilder
{
	public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

	static GameObject _prefabRoot;
	static readonly List<Component> _sceneComponents = new List<Component>();

	/// <summary>Pages, overlays, popups and cells: prefab name and its component.</summary>
	static readonly (string name, Type type)[] PrefabTypes =
	{
		("SplashPage", typeof(SplashMenuManager)), ("HomePage", typeof(HomeMenuManager)), ("LoginPage", typeof(LoginMenuManager)),
		("LocalPage", typeof(LocalMenuManager)), ("LocalLocationPage", typeof(LocalLocationMenuManager)),
		("LocalOpponentPage", typeof(LocalOpponentMenuManager)), ("GameModesPage", typeof(GameModesMenuManager)),
		("SocialGameModesPage", typeof(GameModesMenuManager)), ("LocalGameSummaryPage", typeof(LocalGameSummaryMenuManager)),
		("LiveLocationPage", typeof(LiveLocationMenuManager)), ("LiveMatchmakePage", typeof(LiveMatchmakeMenuManager)),
		("SocialHomePage", typeof(SocialMenuManager)), ("SocialCreateGamePage", typeof(SocialCreateGameMenuManager)),
		("SocialLocationPage", typeof(SocialLocationMenuManager)), ("SocialGameSummaryPage", typeof(SocialGameSummaryMenuManager)),
		("SocialTurnsPage", typeof(SocialTurnsMenuManager)), ("SocialRecentPlayersPage", typeof(SocialRecentPlayersMenuManager)),
		("ShopPage", typeof(ShopMenuManager)),
		("SettingsOverlay", typeof(SettingsMenuManager)), ("EditAccountOverlay", typeof(EditAccountOverlayManager)),
		("EditChatOverlay", typeof(EditChatMenuManager)), ("HelpOverlay", typeof(HelpOverlayManager)),
		("ManageFriendsOverlay", typeof(ManageFriendsManager)), ("SearchFriendsOverlay", typeof(SearchFriendsMenuManager)),
		("CoinsOverlay", typeof(CoinsOverlayManager)), ("GameResultsOverlay", typeof(GameResultsOverlayManager)),
		("TurnResultsOverlay", typeof(TurnResultsOverlayManager)), ("WeeklyTableOverlay", typeof(WeeklyTableOverlayManager)),
		("GeneralMessagePopup", typeof(GeneralMessagePopupManager)), ("ProfilePopup", typeof(ProfilePopupManager)),
		("CoinsPurchasedPopup", typeof(CoinsPurchasedPopupManager)), ("SetUsernamePopup", typeof(SetUsernamePopupManager)),
		("ChangeProfilePicturePopup", typeof(ChangeProfilePicturePopupManager)), ("FindByUsernamePopup", typeof(FindByUsernamePopupManager)),
		("GiftsPopup", typeof(GiftsPopupManager)), ("GiftCollectedPopup", typeof(GiftCollectedPopupManager)),
		("LeaderboardResultsPopup", typeof(LeaderboardResultsPopupManager)), ("LevelUpPopup", typeof(LevelUpPopupManager)),
		("LocationOpenedPopup", typeof(LocationOpenedPopupManager)), ("LoginPopup", typeof(LoginPopupManager)),
		("PrestigeUpPopup", typeof(PrestigeUpPopupManager)), ("SoloOpponentPopup", typeof(SoloOpponentPopupManager)),
		("TablePositionPopup", typeof(TablePositionManager)), ("UnlockPopup", typeof(UnlockPopUpManager)),
		("UnpurchasedItemsPopup", typeof(UnpurchasedItemsPopupManager)), ("UserPayoutPopup", typeof(UserPayoutPopupManager)),
		("WatchedVideoPopup", typeof(WatchedVideoPopupManager)), ("SocialTheirTurnsPopup", typeof(SocialTheirTurnsPopupManager)),
		("SocialRecentPlayerPopup", typeof(SocialRecentPlayerPopupManager)), ("InfoPopup", typeof(BasicPopupManager)),
		("StatsItem", typeof(StatsItem)), ("ChatItem", typeof(ChatItem)), ("FriendCell", typeof(FriendCell)),
		("BatchAddCell", typeof(BatchAddCell)), ("FacebookFriendCell", typeof(FacebookFriendCell)),
		("PlainNotification", typeof(BasicNotification)), ("GameNotification", typeof(GameNotification)),
		("ShopItem", typeof(ShopItem)), ("ShopSeriesItem", typeof(ShopSeriesItem)), ("ShopStyleItem", typeof(ShopStyleItem)),
		("SocialCountPanel", typeof(SocialCountPanel)), ("YourTurnsPanel", typeof(YourTurnsPanel)),
		("SocialPopupPanel", typeof(SocialPopupPanel)), ("LeaderboardContents", typeof(LeaderboardContents)),
		("X01UI", typeof(GameUIManagerX01)), ("X01TutorialUI", typeof(GameUIManagerX01)), ("ClockUI", typeof(GameUIManagerAtC)), ("CricketUI", typeof(GameUIManagerCricket)),
		("FreePracticeUI", typeof(GameUIManagerFreePractice)), ("SegmentHighlight", typeof(SegHighlight)),
		("Particles", typeof(ParticleSystem)), ("Spacer", null), ("Board", null),
	};

	/// <summary>Serialized fields that name a prefab, as "Class.Field" (or "Field" for any class).</summary>
	static readonly Dictionary<string, string> FieldPrefabs = new Dictionary<string, string>
	{
		{ "SplashPagePrefab", "SplashPage" }, { "HomePagePrefab", "HomePage" }, { "LoginPagePrefab", "LoginPage" },
		{ "ResultsPagePrefab", "GameResultsOverlay" }, { "SocialResultsPagePrefab", "TurnResultsOverlay" },
		{ "SocialHomePagePrefab", "SocialHomePage" }, { "ProfilePopupPrefab", "ProfilePopup" },
		{ "GeneralMessagePrefab", "GeneralMessagePopup" }, { "CoinsOverlayPrefab", "CoinsOverlay" },
		{ "CoinsPurchasedPrefab", "CoinsPurchasedPopup" }, { "UsernamePrefab", "SetUsernamePopup" },
		{ "ProfilePicturePopup", "ChangeProfilePicturePopup" }, { "SocialGameModesPrefab", "SocialGameModesPage" },
		{ "LevelUpPrefab", "LevelUpPopup" }, { "UnlockPopup", "UnlockPopup" }, { "TablePositionPrefab", "TablePositionPopup" },
		{ "CoinsCollectedPrefab", "GiftCollectedPopup" }, { "UserPayoutPrefab", "UserPayoutPopup" },
		{ "LeaderboardResultPrefab", "LeaderboardResultsPopup" }, { "LocationOpenPrefab", "LocationOpenedPopup" },
		{ "MatchmakingPagePrefab", "LiveMatchmakePage" }, { "OpponentPopup", "SoloOpponentPopup" },
		{ "LocalLocationMenuManager.SummaryPrefab", "LocalGameSummaryPage" }, { "GameSummaryPrefab", "LocalGameSummaryPage" },
		{ "LiveLocationPrefab", "LiveLocationPage" }, { "LoginPopupPrefab", "LoginPopup" },
		{ "SocialSummaryMenuPrefab", "SocialGameSummaryPage" }, { "HelpPage", "HelpOverlay" },
		{ "SocialLocationMenuManager.OpponentPrefab", "SocialCreateGamePage" }, { "SummaryPrefab", "SocialGameSummaryPage" },
		{ "SocialCreateGameMenuManager.Summary", "SocialGameSummaryPage" },
		{ "GameModesPrefab", "SocialGameModesPage" }, { "LivePage", "LiveLocationPage" },
		{ "InfoPrefab", "InfoPopup" }, { "InfoPrestigePrefab", "InfoPopup" },
		{ "StatPrefab", "StatsItem" }, { "ChatItemPrefab", "ChatItem" }, { "FriendPrefab", "FriendCell" },
		{ "BatchAddPrefab", "BatchAddCell" }, { "FacebookFriendPrefab", "FacebookFriendCell" }, { "FriendItemPrefab", "FriendCell" },
		{ "PlainNotificationPrefab", "PlainNotification" }, { "InviteNotificationPrefab", "GameNotification" },
		{ "TurnNotificationPrefab", "GameNotification" }, { "ShopSeriesItem.ItemPrefab", "ShopItem" },
		{ "SpacerPrefab", "Spacer" }, { "TurnsWaitingPrefab", "SocialCountPanel" }, { "RecentOpponentsPrefab", "SocialCountPanel" },
		{ "YourTurnsPrefab", "YourTurnsPanel" }, { "RecentPlayersPrefab", "SocialPopupPanel" }, { "TheirTurnsPrefab", "SocialPopupPanel" },
		{ "LeaderboardPrefab", "LeaderboardContents" }, { "GameModeX01.GameModeUIPrefab", "X01UI" },
		{ "GameModeX01Tutorial.GameModeUIPrefab", "X01TutorialUI" }, { "GameModeClock.GameModeUIPrefab", "ClockUI" },
		{ "GameModeCricket.GameModeUIPrefab", "CricketUI" }, { "GameModeFreePractice.GameModeUIPrefab", "FreePracticeUI" },
		{ "ParticleWonPrefab", "Particles" }, { "Particle180Prefab", "Particles" }, { "StandardBoardPrefab", "Board" },
		{ "ClockBoardPrefab", "Board" }, { "SegmentHighlightPrefab", "SegmentHighlight" },
		{ "ShopMenuManager.StylePrefab", "ShopStyleItem" }, { "ShopMenuManager.SeriesPrefab", "ShopSeriesItem" },
		{ "ShopMenuManager.ItemPrefab", "ShopItem" }, { "AdManager.WatchedVideoPrefab", "WatchedVideoPopup" },
	};

	/// <summary>Placeholder children the scene keeps hidden until the code shows them.</summary>
	static readonly HashSet<string> HiddenChildren = new HashSet<string> { "LockedItem", "NewItem" };

	/// <summary>Components the scene puts beside another, which that one gets with GetComponent.</summary>
	static readonly Dictionary<Type, Type[]> Companions = new Dictionary<Type, Type[]>
	{
		{ typeof(ImageLoader), new[] { typeof(Image) } }, { typeof(HelpManager), new[] { typeof(Image) } },
		{ typeof(ShopItem), new[] { typeof(Image), typeof(Toggle) } }, { typeof(ShopSeriesItem), new[] { typeof(Image) } },
		{ typeof(ToggleOnOff), new[] { typeof(Toggle) } }, { typeof(RemotePlayer), new[] { typeof(PhotonView) } },
	};

	static Component Add(GameObject go, Type type)
	{
		if (Companions.TryGetValue(type, out Type[] companions))
		{
			foreach (Type companion in companions) { if (go.GetComponent(companion) == null) go.AddComponent(companion); }
		}
		return go.AddComponent(type);
	}

	/// <summary>Venue scenes, one per EnvironmentType; each holds the GameWorld the game looks for.</summary>
	public static IEnumerable<string> VenueScenes
	{
		get { return Enum.GetNames(typeof(EnvironmentType)).Where(n => n != "Count"); }
	}

	/// <summary>
	/// Builds the menu scene: prefabs first (parked, inactive), then the scene objects, which are
	/// activated together at the end so Awake runs once everything is in place, as on a scene load.
	/// </summary>
	public static void BuildMenuScene()
	{
		Prefabs.Clear();
		_sceneComponents.Clear();

		foreach (string venue in VenueScenes)
		{
			SceneManager.RegisterScene(venue, () => new GameObject("GameWorld"));
		}

		// Scene objects (inactive until all are built).
		var roots = new List<GameObject>();
		GameObject camera = Root("Main Camera", roots, typeof(Camera));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographicSize = 4f;
		camera.transform.position = new Vector3(0f, GameModeBase.BoardOffset, -10f);
		Root("EventSystem", roots, typeof(EventSystem), typeof(StandaloneInputModule));
		GameObject menu = Root("Menu", roots, typeof(MenuManager));
		GameObject gameUI = Root("GameUI", roots);
		gameUI.tag = "GameUI";
		Root("GameManager", roots, typeof(GameManager));
		Root("GameModeManager", roots, typeof(GameModeManager), typeof(GameModeX01), typeof(GameModeClock),
			typeof(GameModeCricket), typeof(GameModeFreePractice), typeof(GameModeX01Tutorial));
		Root("EnvironmentManager", roots, typeof(EnvironmentManager));
		Root("UserProfile", roots, typeof(UserProfile));
		Root("AdManager", roots, typeof(AdManager));
		Root("ChatManager", roots, typeof(ChatManager));
		Root("SocialTurnManager", roots, typeof(SocialTurnManager));
		Root("AwardsManager", roots, typeof(AwardsManager));
		Root("NotificationManager", roots, typeof(NotificationManager));
		Root("HelpManager", roots, typeof(HelpManager));
		Root("GameAnalytics", roots, typeof(GameAnalytics));
		GameObject ga = Root("GoogleAnalytics", roots, typeof(GoogleAnalyticsV4));
		ga.tag = "GoogleAnalytics";
		Root("Atlas", roots, typeof(Atlas));
		Root("EveryplayThumbnailManager", roots, typeof(EveryplayThumbnailManager));
		Root("IAPManager", roots, typeof(SIS.IAPManager), typeof(DartsDBManager), typeof(DartsIAPListener));

		// Menu containers, as the scene lays them out.
		MenuManager menuManager = menu.GetComponent<MenuManager>();
		menuManager.MenuContainer = Child(menu, "MenuContainer");
		menuManager.OverlayContainer = Child(menu, "OverlayContainer");
		menuManager.PopOverContainer = Child(menu, "PopOverContainer");
		menuManager.AdSpace = Child(menu, "AdSpace");
		menuManager.Header = Child(menu, "Header").AddComponent<Header>();
		_sceneComponents.Add(menuManager.Header);
		menuManager.LoadingScreen = Child(menu, "LoadingScreen").AddComponent<LoadingOverlay>();
		menuManager.DataLoading = Child(menu, "DataLoading").AddComponent<DataLoading>();
		menuManager.MenuItems = new GameObject[] { menuManager.MenuContainer, menuManager.Header.gameObject };
		menuManager.OverlayHideItems = new GameObject[0];

		// Prefabs: made first, then filled, since they name each other.
		_prefabRoot = new GameObject("Prefabs");
		_prefabRoot.SetActive(false);
		foreach (var p in PrefabTypes)
		{
			GameObject go = new GameObject(p.name, typeof(RectTransform));
			go.transform.SetParent(_prefabRoot.transform, false);
			if (p.type != null) Add(go, p.type);
			Prefabs[p.name] = go;
		}
		GameObject board = Prefabs["Board"];
		Child(board, "BoardFace").AddComponent<Renderer>();
		Child(board, "BoardLights").AddComponent<Renderer>();
		Prefabs["SocialGameModesPage"].GetComponent<GameModesMenuManager>().AgainstComputer = false;
		Prefabs["GameModesPage"].GetComponent<GameModesMenuManager>().AgainstComputer = true;
		// The local venue cards: the three venues LocalLocationMenuManager gives an opponent, with their entry-fee products.
		foreach (var v in new (string card, EnvironmentType env, string iap)[] { ("LocalLocation", EnvironmentType.StandardPub, "location_local"),
			("SpeedysLocation", EnvironmentType.IrishPub, "location_speedys"), ("GracelandLocation", EnvironmentType.GracelandBar, "location_graceland") })
		{
			LocationItem item = Child(Prefabs["LocalLocationPage"], v.card).AddComponent<LocationItem>();
			item.LocationName = v.env;
			item.IAPName = v.iap;
		}

		RegisterResources();

		foreach (GameObject prefab in Prefabs.Values.ToList())
		{
			foreach (Component c in prefab.GetComponents<Component>()) Fill(c, 0);
		}
		foreach (GameObject root in roots)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true)) Fill(c, 0);
		}

		// Values the scene sets.
		GameModeManager modes = roots.First(r => r.name == "GameModeManager").GetComponent<GameModeManager>();
		foreach (GameModeBase mode in modes.GetComponents<GameModeBase>())
		{
			mode.Player1Color = new Color(0.2f, 0.6f, 1f, 1f);
			mode.Player2Color = new Color(1f, 0.3f, 0.2f, 1f);
		}
		modes.GetComponent<GameModeX01>().StartScore = 501;
		modes.GetComponent<GameModeX01Tutorial>().StartScore = 501;
		modes.LegsRequired = 1;
		modes.SetsRequired = 1;
		// The coin store's packs: one DartsIAPItem card per real-money product, named after it (its buy button calls Purchase).
		foreach (string pack in new[] { "pileofcoins", "bundleofcoins", "bagofcoins", "caseofcoins", "chestofcoins", "mountainofcoins" })
		{
			DartsIAPItem item = Child(Prefabs["CoinsOverlay"], pack).AddComponent<DartsIAPItem>();
			item.productId = "com.selrinia.darts2." + pack;
			item.title = Child(item.gameObject, "title").AddComponent<Text>();
			item.description = Child(item.gameObject, "description").AddComponent<Text>();
			Fill(item, 1);
		}
		// The profile popup's four stats pages under a tab control (general, X01, clock, cricket), each holding its stat texts.
		ProfilePopupManager profile = Prefabs["ProfilePopup"].GetComponent<ProfilePopupManager>();
		TabControl tabs = profile.gameObject.AddComponent<TabControl>();
		tabs.Screens = new[] { "GeneralStats", "X01Stats", "ClockStats", "CricketStats" }.Select(n => Child(profile.gameObject, n)).ToArray();
		foreach (var page in new[] {
			new Text[] { profile.OverallCurrentWinStreak, profile.OverallBestWinStreak, profile.WinPercentage, profile.TotalDartsThrown, profile.TotalGamesWon },
			new Text[] { profile.Num180s, profile.Num140s, profile.Num100s, profile.CheckoutPercent, profile.DartAverage, profile.HighestCheckout, profile.Perfect501, profile.Perfect301, profile.Checkouts100 },
			new Text[] { profile.ClockCurrentWinStreak, profile.ClockBestWinStreak, profile.DartsPerTarget, profile.PerfectClock },
			new Text[] { profile.CricketCurrentWinStreak, profile.CricketBestWinStreak, profile.PerfectCricket, profile.MPR, profile.Num9Marks, profile.Num5Marks } }.Select((texts, i) => (texts, i)))
		{
			foreach (Text t in page.texts) t.transform.SetParent(tabs.Screens[page.i].transform, false);
		}
		// The summary page's legs/sets pickers and its coin particles (two emitters, the pot burst, the first-throw marker).
		LocalGameSummaryMenuManager summary = Prefabs["LocalGameSummaryPage"].GetComponent<LocalGameSummaryMenuManager>();
		summary.LegsPicker.NumberOptions = new[] { 1, 3, 5 };
		summary.SetsPicker.NumberOptions = new[] { 1, 3, 5 };
		CoinParticles(summary.CoinParticles);
		// The board highlight's segment pieces are meshes whose colour it pulses.
		SegHighlight highlight = Prefabs["SegmentHighlight"].GetComponent<SegHighlight>();
		foreach (GameObject seg in new[] { highlight.BullSeg, highlight.OuterBullSeg, highlight.DoubleSeg, highlight.SingleSeg, highlight.TrebleSeg, highlight.FullSeg })
		{
			seg.AddComponent<Renderer>();
		}
		// The results overlay's option rows: the winner's buttons, the loser's, the loser's with the half-loss refund.
		GameObject options = Prefabs["GameResultsOverlay"].GetComponent<GameResultsOverlayManager>().Options;
		foreach (string row in new[] { "WinOptions", "LoseOptions", "HalfLossOptions" }) Child(options, row);
		// The cricket scoreboard: one box per cricket number (20 to 15 and the bull, 25) for each player.
		GameUIManagerCricket cricketUI = Prefabs["CricketUI"].GetComponent<GameUIManagerCricket>();
		int[] cricketNumbers = { 20, 19, 18, 17, 16, 15, 25 };
		foreach (CricketScoreItem[] items in new[] { cricketUI.CricketScoreItems1, cricketUI.CricketScoreItems2 })
		{
			for (int i = 0; i < items.Length; i++)
			{
				if (i < cricketNumbers.Length) items[i].Number = cricketNumbers[i];
				else UnityEngine.Object.DestroyImmediate(items[i].gameObject);
			}
		}
		cricketUI.CricketScoreItems1 = cricketUI.CricketScoreItems1.Take(cricketNumbers.Length).ToArray();
		cricketUI.CricketScoreItems2 = cricketUI.CricketScoreItems2.Take(cricketNumbers.Length).ToArray();
		// The tutorial's HUD carries its help items, hidden until HelpManager shows them in Order: throw at 20, the bust,
		// aim for 60, the checkout on double 20, well done.
		for (int i = 0; i < 5; i++)
		{
			GameObject helpObject = Child(Prefabs["X01TutorialUI"], "TutorialHelp" + (i + 1));
			HelpItem help = helpObject.AddComponent<HelpItem>();
			help.Order = i;
			help.ButtonText = Child(helpObject, "ButtonText").AddComponent<Text>();
			help.CounterText = Child(helpObject, "CounterText").AddComponent<Text>();
			helpObject.SetActive(false);
		}
		// The level-up popup's particles: the background, then the collect burst (LevelUpPopupManager.Collect turns on child 1).
		GameObject levelUpParticles = Prefabs["LevelUpPopup"].GetComponent<LevelUpPopupManager>().Particles;
		Child(levelUpParticles, "BackgroundParticles");
		Child(levelUpParticles, "CollectParticles").SetActive(false);
		// The live matchmaking and turn-based summary pages' coin particles, laid out as the summary page's.
		CoinParticles(Prefabs["LiveMatchmakePage"].GetComponent<LiveMatchmakeMenuManager>().CoinParticles);
		CoinParticles(Prefabs["SocialGameSummaryPage"].GetComponent<SocialGameSummaryMenuManager>().CoinParticles);
		// The recent player popup's friend buttons are Buttons (SocialRecentPlayerPopupManager turns them off while a request runs).
		SocialRecentPlayerPopupManager recentPlayer = Prefabs["SocialRecentPlayerPopup"].GetComponent<SocialRecentPlayerPopupManager>();
		recentPlayer.AddFriendButton.AddComponent<Button>();
		recentPlayer.RemoveFriendButton.AddComponent<Button>();
		// A pending badge's count sits in its holder, so hiding the holder (count 0) hides the count.
		foreach (PendingGameNotification badge in Prefabs.Values.SelectMany(p => p.GetComponentsInChildren<PendingGameNotification>(true)).ToList())
		{
			badge.PendingGamesText.transform.SetParent(badge.Holder.transform, false);
		}
		// Venue cards on the venue pickers (fields LocalLocation, SpeedysLocation, …): the LocationItem a card's button hands on.
		foreach (var v in new (string field, EnvironmentType venue, string iap, int wonXP, int lossXP)[] {
			("LocalLocation", EnvironmentType.StandardPub, "location_local", 50, 10), ("SpeedysLocation", EnvironmentType.IrishPub, "location_speedys", 100, 20),
			("GracelandLocation", EnvironmentType.GracelandBar, "location_graceland", 200, 40), ("RomeLocation", EnvironmentType.Rome, "location_rome", 400, 80),
			("BeijingLocation", EnvironmentType.Beijing, "location_beijing", 800, 160) })
		{
			foreach (string page in new[] { "LiveLocationPage", "SocialLocationPage" })
			{
				Component picker = Prefabs[page].GetComponents<BasicMenuManager>().First();
				GameObject card = picker.GetType().GetField(v.field).GetValue(picker) as GameObject;
				if (card == null || card.GetComponent<LocationItem>() != null) continue;
				LocationItem item = card.AddComponent<LocationItem>();
				item.LocationName = v.venue;
				item.IAPName = v.iap;
				item.WonXP = v.wonXP;
				item.LossXP = v.lossXP;
				Fill(item, 1);
			}
		}
		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	/// <summary>A summary page's coin particles: two emitters, the pot burst, the first-throw marker.</summary>
	static void CoinParticles(GameObject holder)
	{
		for (int i = 0; i < 4; i++)
		{
			GameObject particles = Child(holder, "CoinParticles_" + i);
			if (i < 2) particles.AddComponent<ParticleSystem>();
		}
	}

	/// <summary>The Resources prefabs the game loads by path.</summary>
	static void RegisterResources()
	{
		foreach (var r in new (string path, Type type)[] {
			("Player/UserPlayer", typeof(UserPlayer)), ("Player/AIPlayer", typeof(AIPlayer)),
			("Player/TurnbasedPlayer", typeof(TurnbasedPlayer)), ("Player/RemotePlayer", typeof(RemotePlayer)) })
		{
			GameObject go = new GameObject(r.path.Substring(r.path.IndexOf('/') + 1));
			go.transform.SetParent(_prefabRoot.transform, false);
			Add(go, r.type);
			Prefabs[go.name] = go;
			Resources.Register(r.path, go);
		}
	}

	static GameObject Root(string name, List<GameObject> roots, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		foreach (Type t in components)
		{
			_sceneComponents.Add(Add(go, t));
		}
		roots.Add(go);
		return go;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static string PrefabFor(Type owner, string field)
	{
		for (Type t = owner; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			if (FieldPrefabs.TryGetValue(t.Name + "." + field, out string n)) return n;
		}
		return FieldPrefabs.TryGetValue(field, out string name) ? name : null;
	}

	static bool IsSerialized(FieldInfo f)
	{
		if (f.IsStatic || f.IsLiteral || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
		return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
	}

	/// <summary>
	/// Arrays the scene fills with art or objects (indexed by venue, dart shape, unlock type,
	/// stats page, …) get ArrayCount blank placeholders; other arrays are empty.
	/// </summary>
	const int ArrayCount = 8;

	static Array Placeholders(Component c, string name, Type element, int depth)
	{
		bool art = typeof(UnityEngine.Object).IsAssignableFrom(element) || element == typeof(Color);
		Array array = Array.CreateInstance(element, art ? ArrayCount : 0);
		for (int i = 0; i < array.Length; i++)
		{
			if (element == typeof(Color)) array.SetValue(Color.white, i);
			else if (element == typeof(GameObject)) array.SetValue(Child(c.gameObject, name + "_" + i), i);
			else if (typeof(Component).IsAssignableFrom(element) && !element.IsAbstract)
			{
				Component added = Add(Child(c.gameObject, name + "_" + i), element);
				Fill(added, depth + 1);
				array.SetValue(added, i);
			}
			else if (!element.IsAbstract && element.GetConstructor(Type.EmptyTypes) != null) array.SetValue(Activator.CreateInstance(element), i);
		}
		return array;
	}

	/// <summary>
	/// Gives a component's serialized fields what Unity's deserialisation would: strings "",
	/// collections empty, serializable classes constructed, prefabs by name, scene objects by type,
	/// and blank placeholder objects for the rest.
	/// </summary>
	public static void Fill(Component c, int depth)
	{
		if (c == null || c.GetType().Assembly != typeof(MenuManager).Assembly) return;
		for (Type t = c.GetType(); t != null && t.Assembly == typeof(MenuManager).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!IsSerialized(f)) continue;
				Type ft = f.FieldType;
				object value = f.GetValue(c);

				string prefab = (typeof(GameObject) == ft || typeof(Component).IsAssignableFrom(ft)) ? PrefabFor(c.GetType(), f.Name) : null;
				if (prefab != null && Prefabs.TryGetValue(prefab, out GameObject p) && (value == null || (value as UnityEngine.Object) == null))
				{
					f.SetValue(c, ft == typeof(GameObject) ? (object)p : p.GetComponent(ft));
					continue;
				}
				if (value is UnityEngine.Object uo ? uo != null : value != null) continue;

				if (ft == typeof(string)) f.SetValue(c, "");
				else if (ft.IsArray) f.SetValue(c, Placeholders(c, f.Name, ft.GetElementType(), depth));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
				else if (ft == typeof(GameObject))
				{
					GameObject child = Child(c.gameObject, f.Name);
					child.SetActive(!HiddenChildren.Contains(f.Name));
					f.SetValue(c, child);
				}
				else if (typeof(Component).IsAssignableFrom(ft))
				{
					// A Camera field (GameResultsOverlayManager.CoinCam) is the prefab's own camera, not the scene's main one.
					Component scene = ft == typeof(Camera) ? null : _sceneComponents.FirstOrDefault(s => s != null && ft.IsInstanceOfType(s));
					if (scene != null) { f.SetValue(c, scene); continue; }
					// Another page's manager (LevelUpPopupManager.Manager, ShopItem.ShopManager, …) is handed on by the code; no placeholder page.
					if (typeof(BaseMenuManager).IsAssignableFrom(ft)) continue;
					Type concrete = ft.IsAbstract ? ft.Assembly.GetTypes().FirstOrDefault(x => !x.IsAbstract && ft.IsAssignableFrom(x)) : ft;
					if (concrete == null || depth > 2) continue;
					GameObject child = Child(c.gameObject, f.Name);
					Component added = ft == typeof(RectTransform) || ft == typeof(Transform) ? child.transform : child.GetComponent(concrete) ?? Add(child, concrete);
					f.SetValue(c, added);
					Fill(added, depth + 1);
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
				{
					if (!ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
				}
				else if (ft.IsClass && !ft.IsAbstract && ft.GetCustomAttribute<SerializableAttribute>() != null && ft.GetConstructor(Type.EmptyTypes) != null)
				{
					f.SetValue(c, Activator.CreateInstance(ft));
				}
			}
		}
	}
}
