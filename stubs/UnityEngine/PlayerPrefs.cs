// Stand-in for the Unity engine (UnityEngine): PlayerPrefs — kept in Engine.DataPath/playerprefs.json, written on every change, loaded lazily.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static Store s_Store;
		static readonly object s_Lock = new object();

		static string FilePath { get { return Path.Combine(Engine.DataPath, "playerprefs.json"); } }

		static Store Data
		{
			get
			{
				if (s_Store == null)
				{
					Store st = null;
					try
					{
						if (File.Exists(FilePath))
							st = JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath));
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
					}
					if (st == null) st = new Store();
					if (st.ints == null) st.ints = new Dictionary<string, int>();
					if (st.floats == null) st.floats = new Dictionary<string, float>();
					if (st.strings == null) st.strings = new Dictionary<string, string>();
					s_Store = st;
				}
				return s_Store;
			}
		}

		/// <summary>Forget the in-memory copy; the next use reads the file again.</summary>
		internal static void DropCache()
		{
			lock (s_Lock) s_Store = null;
		}

		static void Write()
		{
			string path = FilePath;
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			string tmp = path + ".tmp";
			File.WriteAllText(tmp, JsonConvert.SerializeObject(s_Store, Formatting.Indented));
			File.Copy(tmp, path, true);
			File.Delete(tmp);
		}

		static void RemoveAll(Store d, string key)
		{
			d.ints.Remove(key);
			d.floats.Remove(key);
			d.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			// Every setter, DeleteKey and DeleteAll rewrites the whole file at once, so Save adds
			// nothing. Unity keeps changes in memory and writes them on Save or when the
			// application quits.
			lock (s_Lock) { Store d = Data; RemoveAll(d, key); d.ints[key] = value; Write(); }
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_Lock) { Store d = Data; RemoveAll(d, key); d.floats[key] = value; Write(); }
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock) { Store d = Data; RemoveAll(d, key); d.strings[key] = value ?? ""; Write(); }
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			lock (s_Lock) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			lock (s_Lock) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			lock (s_Lock) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock) { Store d = Data; return d.ints.ContainsKey(key) || d.floats.ContainsKey(key) || d.strings.ContainsKey(key); }
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock) { RemoveAll(Data, key); Write(); }
		}

		public static void DeleteAll()
		{
			lock (s_Lock) { Store d = Data; d.ints.Clear(); d.floats.Clear(); d.strings.Clear(); Write(); }
		}

		public static void Save()
		{
			lock (s_Lock) { if (Data != null) Write(); }
		}
	}
}
