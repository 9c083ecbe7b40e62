using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helpers shared by the menus, the network code and the game modes: number and colour formats,
/// the shop data, dart locks, times and versions, and starting the managers.
/// </summary>
public static class Utils
{
	private static string _shop;

	#region Formatting

	/// <summary>
	/// With shortForm false the number gets thousands separators (12,345); with shortForm true
	/// numbers from a thousand up are shortened for narrow cells (12.3K, 4.5M).
	/// </summary>
	public static string IntToFormattedString(int value, bool shortForm = false)
	{
		if (shortForm && Math.Abs(value) >= 1000000)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#}M", Math.Truncate(value / 100000.0) / 10.0);
		}
		if (shortForm && Math.Abs(value) >= 1000)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.#}K", Math.Truncate(value / 100.0) / 10.0);
		}
		return value.ToString("N0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Colour from 0-255 channel values.
	/// </summary>
	public static Color ConvertColor(int r, int g, int b, int a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}

	public static string OpponentNameFromEnum(OpponentNamesEnum opponent)
	{
		switch (opponent)
		{
			case OpponentNamesEnum.pilot: return "The Pilot";
			case OpponentNamesEnum.circuit: return "The Circuit";
			case OpponentNamesEnum.wizard: return "The Wizard";
			case OpponentNamesEnum.jester: return "The Jester";
			case OpponentNamesEnum.pressure: return "The Pressure";
			case OpponentNamesEnum.boss: return "The Boss";
			default: return "Guest Player";
		}
	}

	/// <summary>
	/// The share link from init ("ShareLink") with the kind of brag after it: level, victory,
	/// league or table.
	/// </summary>
	public static string GetSharingURL(string kind)
	{
		return string.Format("{0}/{1}", PlayerPrefs.GetString("ShareLink").TrimEnd('/'), kind);
	}

	#endregion

	#region Opponents

	/// <summary>
	/// Builds the opponent profile the game modes use from a server player record; missing stats
	/// stay at zero.
	/// </summary>
	public static OpponentProfile ConvertOpponent(OpponentProfileDetails details)
	{
		OpponentProfile profile = new OpponentProfile();

		if (details.User != null)
		{
			profile.PlayerToken = details.User.uuid;
			profile.Username = details.User.username;
			profile.Avatar = details.User.avatar;
			profile.SmallAvatar = details.User.avatar_small;
			profile.DartJson = details.User.dart;
		}
		if (details.GeneralStats != null) profile.GeneralStats.Replace(details.GeneralStats);
		if (details.X01Stats != null) profile.TotalX01Stats.Replace(details.X01Stats);
		if (details.ClockStats != null) profile.TotalClockStats.Replace(details.ClockStats);
		if (details.CricketStats != null) profile.TotalCricketStats.Replace(details.CricketStats);
		if (details.Scores != null) profile.TotalScoreStats.Replace(details.Scores);

		return profile;
	}

	#endregion

	#region Shop

	/// <summary>
	/// The shop JSON: the one the server sent last, or the built-in shop (Resources/Shop.json).
	/// </summary>
	public static string GetShop()
	{
		if (string.IsNullOrEmpty(_shop))
		{
			SetShop(null);
		}
		return _shop;
	}

	/// <summary>
	/// Stores a shop sent by the server. Null keeps the stored shop, or takes the built-in one when
	/// none is stored, since init only sends the shop when its version changes.
	/// </summary>
	public static void SetShop(string json)
	{
		if (json != null)
		{
			PlayerPrefs.SetString("ShopConfig", json);
			_shop = json;
		}
		else
		{
			_shop = PlayerPrefs.GetString("ShopConfig", string.Empty);
			if (string.IsNullOrEmpty(_shop))
			{
				_shop = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Shop.json"));
			}
		}
	}

	/// <summary>
	/// Level locks open at the player's level; opponent locks once that rival has been beaten.
	/// </summary>
	public static bool IsDartUnlocked(DartLockType lockType, int target)
	{
		if (lockType == DartLockType.Opponent)
		{
			return SingletonMonoBehaviour<UserProfile>.Instance.AIOpponentProfiles.HasPlayerBeatenOpponent((OpponentNamesEnum)target);
		}
		return SingletonMonoBehaviour<UserProfile>.Instance.GeneralStats.Level >= target;
	}

	/// <summary>
	/// Replaces the "Part_" children of parent with one image per sprite of each dart part, point
	/// to flight from left to right; the sprites come from the shop entry with the part's id and
	/// the colours from the dart.
	/// </summary>
	public static void CreateUIDartFromJson(Transform parent, string dartJson)
	{
		for (int i = parent.childCount - 1; i >= 0; i--)
		{
			if (parent.GetChild(i).name.StartsWith("Part_"))
			{
				UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
			}
		}

		DartConstruction dart = JsonConvert.DeserializeObject<DartConstruction>(dartJson);
		ShopContents shop = JsonConvert.DeserializeObject<ShopContents>(GetShop());

		DartStructure[] parts = { dart.point, dart.barrel, dart.stem, dart.flight };
		List<DartStyleContents>[] packs = { shop.point_packs, shop.barrel_packs, shop.stem_packs, shop.flight_packs };
		// Share of the dart's length for each part, in the same order.
		float[] lengths = { 0.15f, 0.3f, 0.2f, 0.35f };

		int count = 0;
		float start = 0f;
		for (int p = 0; p < parts.Length; p++)
		{
			DartContents contents = parts[p] == null ? null : FindDart(packs[p], parts[p].unique_id);
			if (contents != null)
			{
				for (int i = 0; i < contents.sprites.Count; i++)
				{
					count++;
					GameObject partGO = new GameObject("Part_" + count);
					partGO.transform.SetParent(parent, false);
					Image partImage = partGO.AddComponent<Image>();
					Atlas.AssignSprite(partImage, contents.sprites[i]);
					partImage.rectTransform.anchorMin = new Vector2(start, 0f);
					partImage.rectTransform.anchorMax = new Vector2(start + lengths[p], 1f);
					partImage.rectTransform.offsetMax = Vector2.zero;
					partImage.rectTransform.offsetMin = Vector2.zero;
					partImage.preserveAspect = true;

					string colour = (parts[p].colours != null && i < parts[p].colours.Length) ? parts[p].colours[i] : contents.colours[i];
					Color color = Color.white;
					ColorUtility.TryParseHtmlString("#" + colour, out color);
					partImage.color = color;
				}
			}
			start += lengths[p];
		}
	}

	private static DartContents FindDart(List<DartStyleContents> packs, string uniqueId)
	{
		if (packs == null) return null;

		foreach (DartStyleContents style in packs)
		{
			foreach (DartSeriesContents series in style.series)
			{
				DartContents dart = series.darts.Find(d => d.unique_id == uniqueId);
				if (dart != null) return dart;
			}
		}
		return null;
	}

	/// <summary>
	/// The named sprite from the Atlas object called atlas, or from any atlas when none has that
	/// name; null when it is not there.
	/// </summary>
	public static Sprite FindSprite(string atlas, string name)
	{
		Atlas[] atlases = UnityEngine.Object.FindObjectsOfType<Atlas>();
		Array.Sort(atlases, (a, b) => (b.name == atlas).CompareTo(a.name == atlas));

		foreach (Atlas candidate in atlases)
		{
			if (candidate.m_spritesList == null) continue;

			Sprite sprite = candidate.m_spritesList.Find(s => s != null && s.name == name);
			if (sprite != null) return sprite;
		}
		return null;
	}

	#endregion

	#region Maths, times and versions

	public static bool NearlyEqual(float a, float b, float epsilon)
	{
		return Mathf.Abs(a - b) <= epsilon;
	}

	public static float VectorLength(Vector2 vector)
	{
		return Mathf.Sqrt(vector.x * vector.x + vector.y * vector.y);
	}

	/// <summary>
	/// Adds the pair only when there is a value, so empty fields are not sent to the server.
	/// </summary>
	public static void NullCheckBeforeAdd(string key, string value, ref Dictionary<string, string> paramList)
	{
		if (!string.IsNullOrEmpty(value))
		{
			paramList[key] = value;
		}
	}

	/// <summary>
	/// Seconds since 1970-01-01 UTC.
	/// </summary>
	public static int UnixTimestampUTC()
	{
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	/// <summary>
	/// Local time of a unix timestamp, to compare with DateTime.Now.
	/// </summary>
	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTimeStamp).ToLocalTime();
	}

	/// <summary>
	/// Compares dotted version numbers part by part (missing parts count as 0): 1 when installed
	/// is newer, 0 when equal, -1 when the server's is newer.
	/// </summary>
	public static int CompareVersion(string installed, string server)
	{
		string[] ours = (installed ?? string.Empty).Split('.');
		string[] theirs = (server ?? string.Empty).Split('.');

		for (int i = 0; i < Math.Max(ours.Length, theirs.Length); i++)
		{
			int result = VersionPart(ours, i).CompareTo(VersionPart(theirs, i));
			if (result != 0) return Math.Sign(result);
		}
		return 0;
	}

	/// <summary>
	/// The leading digits of one part ("3b" is 3); 0 when there are none.
	/// </summary>
	private static int VersionPart(string[] parts, int index)
	{
		int value = 0;
		if (index < parts.Length)
		{
			string part = parts[index].Trim();
			int digits = 0;
			while (digits < part.Length && char.IsDigit(part[digits])) digits++;
			int.TryParse(part.Substring(0, digits), out value);
		}
		return value;
	}

	#endregion

	#region Managers

	public static void StartGameManager()
	{
		StartSingleton<GameManager>();
	}

	public static void StartUserProfile()
	{
		StartSingleton<UserProfile>();
	}

	public static void StartAdManager()
	{
		StartSingleton<AdManager>();
	}

	/// <summary>
	/// Creates the manager on its own object when the scene has none.
	/// </summary>
	private static void StartSingleton<T>() where T : SingletonMonoBehaviour<T>
	{
		if (!SingletonMonoBehaviour<T>.DoesInstanceExist())
		{
			GameObject manager = new GameObject(typeof(T).Name);
			UnityEngine.Object.DontDestroyOnLoad(manager);
			manager.AddComponent<T>();
		}
	}

	/// <summary>
	/// Applies the stored sound settings, as the settings toggles set them.
	/// </summary>
	public static void StartAudio()
	{
		bool sfx = PlayerPrefs.GetInt("SFXPref", 1) == 1;

		AudioController.EnableMusic(PlayerPrefs.GetInt("MusicPref", 1) == 1);
		AudioController.SetCategoryVolume("sfx", sfx ? 1f : 0f);
		AudioController.SetCategoryVolume("ui", sfx ? 1f : 0f);
		AudioController.SetCategoryVolume("commentary", PlayerPrefs.GetInt("CommentaryPref", 1) == 1 ? 1f : 0f);
	}

	/// <summary>
	/// Makes sure an Atlas is awake for Atlas.AssignSprite: the "Atlas" prefab from Resources, or an
	/// empty one when there is none.
	/// </summary>
	public static void OpenAtlas()
	{
		if (UnityEngine.Object.FindObjectOfType<Atlas>() != null) return;

		GameObject prefab = Resources.Load<GameObject>("Atlas");
		GameObject atlas = prefab != null ? UnityEngine.Object.Instantiate(prefab) : new GameObject("Atlas");
		if (prefab == null)
		{
			// Sprites are filled in before the object wakes, as a scene would have them.
			atlas.SetActive(false);
			atlas.AddComponent<Atlas>().m_spritesList = new List<Sprite>();
			atlas.SetActive(true);
		}
		UnityEngine.Object.DontDestroyOnLoad(atlas);
	}

	#endregion
}
