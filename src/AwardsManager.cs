/*
 * Turns raw XP and prestige points into levels, ranks, prestige leagues and colours, and works out
 * which shop unlocks a level-up grants. It is kept as a single instance that survives scene loads.
 * Start fills three lookup tables: XP per level, prestige points per prestige step, and
 * level-locked shop rewards read from the shop JSON. Every query method reads those tables, so
 * none of them can run before Start. Level and prestige lookups walk running totals of per-level
 * costs rather than storing cumulative thresholds.
 */
using I2.Loc;
using UnityEngine;
using System.Collections.Generic;

public class AwardsManager : MonoBehaviour {
	/// <summary>
	/// Set by the first AwardsManager to wake; any later copy destroys itself in Awake, so this
	/// always points at the surviving object.
	/// </summary>
	public static AwardsManager Instance;

	public int WinBaseXP;
	public int LossBaseXP;

	public int ChosenDifficulty;
	public int ChosenLegs;
	public int ChosenSets;

	public int MaxLevel = 150;
	public int MaxPrestige = 20;

	/// <summary>
	/// Levels 19 up to MaxLevel take their XP cost from this base and _factor instead of the
	/// hand-written table; for level 19 that is 7761.477 × 1.0265^19, roughly 12,760.
	/// </summary>
	private float _baseXP = 7761.477f;
	private float _factor = 1.0265f;

	/// <summary>
	/// Maps a level to the XP needed to get through that one level, not a running total; GetLevel,
	/// XPForLevel and the percentage methods add these up themselves. It stays null until Start
	/// runs.
	/// </summary>
	private Dictionary<int, int> _requiredXP = null;
	private Dictionary<int, int> _requiredPrestigePoints = null;

	/// <summary>
	/// Holds at most one award per level; AssignAwardForLevel merges clashes.
	/// </summary>
	private Dictionary<int, UnlockTypeEnum> _awardForLevel = null;

	/// <summary>
	/// Needs at least five entries, since GetPrestigeColourByLevel indexes 0 to 4.
	/// </summary>
	public Color[] PrestigeColours;


	#region UNITY METHODS

	void Awake() {
		if (Instance == null) {
			DontDestroyOnLoad(gameObject);
			Instance = this;
		} else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Builds all lookup tables here rather than in Awake, so any duplicate destroyed in Awake
	/// never parses the shop.
	/// </summary>
	void Start() {
		_requiredXP = new Dictionary<int, int> ();
		_requiredXP.Add (0, 0);
		_requiredXP.Add (1, 25);
		_requiredXP.Add (2, 127);
		_requiredXP.Add (3, 231);
		_requiredXP.Add (4, 472);
		_requiredXP.Add (5, 720);
		_requiredXP.Add (6, 976);
		_requiredXP.Add (7, 1239);
		_requiredXP.Add (8, 1772);
		_requiredXP.Add (9, 2322);
		_requiredXP.Add (10, 2887);
		_requiredXP.Add (11, 3470);
		_requiredXP.Add (12, 4070);
		_requiredXP.Add (13, 5352);
		_requiredXP.Add (14, 6693);
		_requiredXP.Add (15, 8064);
		_requiredXP.Add (16, 9476);
		_requiredXP.Add (17, 10930);
		_requiredXP.Add (18, 12428);

		// XP needed for each level = 7761.477 x 1.0265 ^ level
		for (int i = 19; i <= MaxLevel; i++) {
			_requiredXP.Add (i, Mathf.RoundToInt (_baseXP * Mathf.Pow (_factor, i)));
		}
			
		_requiredPrestigePoints = new Dictionary<int, int> ();
		_requiredPrestigePoints.Add (0, 0);
		// cost = 25 * (level ^ 2.6) - 25
		for (int i = 1; i <= MaxPrestige; i++) {
			// Entry 1 works out as 25 × 1 − 25 = 0, and entry 2 as ceil(25 × 2^2.6 − 25) = 127.
			_requiredPrestigePoints.Add (i, Mathf.CeilToInt (25.0f * Mathf.Pow (i, 2.6f) - 25f));
		}

		_awardForLevel = new Dictionary<int, UnlockTypeEnum> ();
		// Only the flight, stem and barrel pack lists are scanned for level locks; point packs are
		// not read here.
		ShopContents shop = Newtonsoft.Json.JsonConvert.DeserializeObject<ShopContents> (Utils.GetShop ());
		foreach (DartStyleContents style in shop.flight_packs) {
			if (style.lock_type == DartLockType.Level) {
				AssignAwardForLevel (style.lock_target, UnlockTypeEnum.ShopItemFlightStyle);
			}
			foreach (DartSeriesContents series in style.series) {
				if (series.lock_type == DartLockType.Level) {
					AssignAwardForLevel (series.lock_target, UnlockTypeEnum.ShopItemFlightSeries);
				}
			}
		}
		foreach (DartStyleContents style in shop.stem_packs) {
			if (style.lock_type == DartLockType.Level) {
				AssignAwardForLevel (style.lock_target, UnlockTypeEnum.ShopItemShaftStyle);
			}
			foreach (DartSeriesContents series in style.series) {
				if (series.lock_type == DartLockType.Level) {
					AssignAwardForLevel (series.lock_target, UnlockTypeEnum.ShopItemShaftSeries);
				}
			}
		}
		foreach (DartStyleContents style in shop.barrel_packs) {
			if (style.lock_type == DartLockType.Level) {
				AssignAwardForLevel (style.lock_target, UnlockTypeEnum.ShopItemBarrelStyle);
			}
			foreach (DartSeriesContents series in style.series) {
				if (series.lock_type == DartLockType.Level) {
					AssignAwardForLevel (series.lock_target, UnlockTypeEnum.ShopItemBarrelSeries);
				}
			}
		}
	}

	/// <summary>
	/// When a second reward lands on a level already in the table, the entry becomes the generic
	/// ShopItem, so AwardsForLevel reports one award for that level.
	/// </summary>
	void AssignAwardForLevel(int lock_target, UnlockTypeEnum type) {
		if (_awardForLevel.ContainsKey (lock_target)) {
			_awardForLevel [lock_target] = UnlockTypeEnum.ShopItem; //combine multiple awards for the same level into one item
		} else {
			_awardForLevel.Add (lock_target, type);
		}
	}

	#endregion


	/// <summary>
	/// Adds the per-level costs from level 1 upward and returns the first level whose running total
	/// is still above playerXP. For example, with 100 XP the total is 25 after level 1 and 152
	/// after level 2, so it returns 2. Any XP below 25, including negatives, returns 1, and XP
	/// beyond the total through MaxLevel − 1 returns MaxLevel.
	/// </summary>
	public int GetLevel (int playerXP) {
		int totalXP = _requiredXP [0];
		for (int i = 1; i < MaxLevel; i++) {
			totalXP += _requiredXP[i];
			if (playerXP < totalXP) {
				return i;
			}
		}
		return MaxLevel;
	}

	/// <summary>
	/// Keeps a running sum of per-step prestige costs starting from index 0 and returns the first
	/// index whose total exceeds playerPP. For example, with 200 points the totals go 0, 0, 127,
	/// 537, so it returns 3. Past MaxPrestige − 1 it returns MaxPrestige.
	/// </summary>
	public int GetPrestigeLevel(int playerPP) {
		int totalPrestige = _requiredPrestigePoints [0];
		for (int i = 0; i < MaxPrestige; i++) {
			totalPrestige += _requiredPrestigePoints [i];
			if (playerPP < totalPrestige) {
				return i;
			}
		}
		return MaxPrestige;
	}

	/// <summary>
	/// Returns the single-level cost, not a cumulative figure; a level outside 0 to MaxLevel throws
	/// KeyNotFoundException.
	/// </summary>
	public int XPNeeded(int level) {
		return _requiredXP [level];
	}

	/// <summary>
	/// Returns the cumulative XP through the given level, which is the XP at which GetLevel moves
	/// past it; XPForLevel(2) = 0 + 25 + 127 = 152.
	/// </summary>
	public int XPForLevel(int level) {
		int totalXP = 0;
		for (int i = 0; i <= level; i++) {
			totalXP += _requiredXP [i];
		}
		return totalXP;
	}

	/// <summary>
	/// Returns a fraction from 0 to 1, not a value out of 100. previousXP sums the costs of levels
	/// 1 to level − 1, and targetXP adds the cost of this level too. For example, level 2 at 100 XP
	/// gives (100 − 25) / (152 − 25) ≈ 0.59.
	/// </summary>
	public float PercentageThroughLevel(int XP, int level) {
		int targetXP = _requiredXP [1];
		int previousXP = 0;
		for (int i = 1; i < level; i++) {
			targetXP += _requiredXP [i + 1];
			previousXP += _requiredXP [i];
		}
		return ((float)XP - (float)previousXP) / ((float)targetXP - (float)previousXP);
	}

	/// <summary>
	/// Subtracts the costs of levels 1 to level − 1 from XP; level 2 at 100 XP gives 75.
	/// </summary>
	public int XPThroughCurrentLevel(int XP, int level) {
		int levelXP = 0;
		int allPreviousXP = 0;
		for (int i = 1; i < level; i++) {
			allPreviousXP += _requiredXP[i];
		}
		levelXP = XP - allPreviousXP;
		return levelXP;
	}

	/// <summary>
	/// Covers the half-open range above prevLevel up to and including newLevel, so a player
	/// skipping several levels at once gets every award in between. If newLevel is not above
	/// prevLevel, the list comes back empty.
	/// </summary>
	public List<UnlockTypeEnum> AwardsForLevel(int prevLevel, int newLevel) {
		List<UnlockTypeEnum> awards = new List<UnlockTypeEnum> ();
		for (int i = prevLevel + 1; i <= newLevel; i++) {
			if (_awardForLevel.ContainsKey (i)) {
				awards.Add (_awardForLevel [i]);
			}
		}
		return awards;
	}

	/// <summary>
	/// Compares against the Level stored on the profile, not a level recomputed from its XP.
	/// </summary>
	public bool HasPlayerUnlockedEnvironment(EnvironmentType type) {
		int level = SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level;
		return (level >= LevelRequiredForEnvironment (type));
	}

	public int LevelRequiredForEnvironment(EnvironmentType type) {
		// The default label shares the StandardPub branch, so any environment not listed needs
		// level 0.
		switch (type) {
		case EnvironmentType.StandardPub:
		default:
			return 0;
		case EnvironmentType.IrishPub:
			return 5;
		case EnvironmentType.GracelandBar:
			return 15;
		}
	}

	/// <summary>
	/// Runs GetLevel on the profile XP before and after adding awardedXP; it is true only if that
	/// crosses at least one level boundary.
	/// </summary>
	public bool WillPlayerLevelUpWithXP(int awardedXP) {
		int currentLevel = GetLevel (SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP);
		int forecastLevel = GetLevel (SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.XP + awardedXP);
		return (forecastLevel > currentLevel);
	}

	/// <summary>
	/// Gives a flat amount that depends only on the result.
	/// </summary>
	public int CalculateXPToPlayer(bool winner) {
		return winner ? WinBaseXP : LossBaseXP;
	}

	public string GetRankByXP(int XP) {
		int level = GetLevel(XP);
		return GetRankByLevel(level);
	}

	/// <summary>
	/// Each branch's upper bound excludes that level, so level 150 (the default MaxLevel) and above
	/// reach the final rank. Each key is resolved through the I2 localization table.
	/// </summary>
	public string GetRankByLevel(int level) {
		if (level < 3) {
			return ScriptLocalization.Get ("Rank/Rank_Trainee");
		} else if (level < 6) {
			return ScriptLocalization.Get ("Rank/Rank_Beginner");
		} else if (level < 10) {
			return ScriptLocalization.Get ("Rank/Rank_Student");
		} else if (level < 15) {
			return ScriptLocalization.Get ("Rank/Rank_Amateur");
		} else if (level < 21) {
			return ScriptLocalization.Get ("Rank/Rank_Skilled");
		} else if (level < 28) {
			return ScriptLocalization.Get ("Rank/Rank_SemiPro");
		} else if (level < 36) {
			return ScriptLocalization.Get ("Rank/Rank_Professional");
		} else if (level < 45) {
			return ScriptLocalization.Get ("Rank/Rank_Virtuoso");
		} else if (level < 55) {
			return ScriptLocalization.Get ("Rank/Rank_Expert");
		} else if (level < 66) {
			return ScriptLocalization.Get ("Rank/Rank_Veteran");
		} else if (level < 78) {
			return ScriptLocalization.Get ("Rank/Rank_Master");
		} else if (level < 91) {
			return ScriptLocalization.Get ("Rank/Rank_GrandMaster");
		} else if (level < 105) {
			return ScriptLocalization.Get ("Rank/Rank_VIP");
		} else if (level < 120) {
			return ScriptLocalization.Get ("Rank/Rank_Superstar");
		} else if (level < 137) {
			return ScriptLocalization.Get ("Rank/Rank_King");
		} else if (level < 150) {
			return ScriptLocalization.Get ("Rank/Rank_Emperor");
		} else {
			return ScriptLocalization.Get ("Rank/Rank_DartsGod");
		}
	}

	/// <summary>
	/// Bands are five prestige levels wide; 20, the default MaxPrestige, and above fall into the
	/// last league.
	/// </summary>
	public string GetPrestigeLeagueByLevel(int level) {
		if (level < 5) {
			return ScriptLocalization.Get ("Prestige/Prestige_Iron");
		} else if (level < 10) {
			return ScriptLocalization.Get ("Prestige/Prestige_Steel");
		} else if (level < 15) {
			return ScriptLocalization.Get ("Prestige/Prestige_Copper");
		} else if (level < 20) {
			return ScriptLocalization.Get ("Prestige/Prestige_Brass");
		} else {
			return ScriptLocalization.Get ("Prestige/Prestige_Aluminium");
		}
	}

	/// <summary>
	/// Uses the same five-level bands as GetPrestigeLeagueByLevel, so a league and its colour
	/// always line up.
	/// </summary>
	public Color GetPrestigeColourByLevel(int level) {
		if (level < 5) {
			return PrestigeColours[0];
		} else if (level < 10) {
			return PrestigeColours[1];
		} else if (level < 15) {
			return PrestigeColours[2];
		} else if (level < 20) {
			return PrestigeColours[3];
		} else {
			return PrestigeColours[4];
		}
	}
}
