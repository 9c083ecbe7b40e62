// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes the host registered as build actions; loads run at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;

		public string name { get { return m_Name; } }
		public int buildIndex { get { return m_BuildIndex; } }
		public bool isLoaded { get { return m_Name != null; } }
		public string path { get { return m_Name == null ? "" : "Assets/Scenes/" + m_Name + ".unity"; } }
		public bool IsValid() { return m_Name != null; }

		public GameObject[] GetRootGameObjects()
		{
			// Returns every root object the engine holds, whatever scene this is, unlike Unity,
			// which returns only this scene's own root objects.
			return new List<GameObject>(Engine.RootObjects()).ToArray();
		}

		/// <summary>
		/// Two scenes are equal when their names match, so separate loads of one scene compare
		/// equal; Unity compares scene handles instead.
		/// </summary>
		public static bool operator ==(Scene a, Scene b) { return a.m_Name == b.m_Name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Name != b.m_Name; }
		public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
		public override int GetHashCode() { return m_Name == null ? 0 : m_Name.GetHashCode(); }
	}

	public static class SceneManager
	{
		class Pending
		{
			public string name;
			public LoadSceneMode mode;
			public AsyncOperation op;
		}

		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly List<string> s_Order = new List<string>();
		static readonly List<Pending> s_Pending = new List<Pending>();
		static readonly List<string> s_Loaded = new List<string>();
		static string s_Active;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		/// <summary>Host API (not Unity): the action builds the scene's objects when the scene loads.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name)) s_Order.Add(name);
			s_Scenes[name] = build;
		}

		internal static void Clear()
		{
			s_Scenes.Clear();
			s_Order.Clear();
			s_Pending.Clear();
			s_Loaded.Clear();
			s_Active = null;
		}

		static Scene Make(string name) { return new Scene { m_Name = name, m_BuildIndex = name == null ? -1 : s_Order.IndexOf(name) }; }

		public static int sceneCount { get { return Math.Max(1, s_Loaded.Count); } }
		public static int sceneCountInBuildSettings { get { return s_Order.Count; } }

		public static Scene GetActiveScene() { return Make(s_Active ?? "Main"); }
		public static Scene GetSceneByName(string name) { return s_Loaded.Contains(name) ? Make(name) : new Scene(); }
		/// <summary>
		/// An index past the loaded scenes gives the active scene here, unlike Unity, which throws
		/// for an out-of-range index.
		/// </summary>
		public static Scene GetSceneAt(int index) { return index < s_Loaded.Count ? Make(s_Loaded[index]) : GetActiveScene(); }
		public static bool SetActiveScene(Scene scene) { if (!scene.IsValid()) return false; s_Active = scene.name; return true; }

		static string NameOf(int buildIndex)
		{
			if (buildIndex < 0 || buildIndex >= s_Order.Count) throw new ArgumentException("Scene with build index " + buildIndex + " is not registered");
			return s_Order[buildIndex];
		}

		/// <summary>Loads at the start of the next frame (as Unity does).</summary>
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

		/// <summary>The build runs at the start of the next frame; the operation is done after it.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!s_Scenes.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_Pending.Add(new Pending { name = sceneName, mode = mode, op = op });
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			// Only drops the name from the loaded list and completes at once; unlike Unity, it
			// destroys none of the scene's objects and raises sceneUnloaded even for a name that
			// was never loaded.
			s_Loaded.Remove(sceneName);
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			Action<Scene> h = sceneUnloaded;
			if (h != null) h(Make(sceneName));
			return op;
		}

		internal static void ProcessPending()
		{
			if (s_Pending.Count == 0) return;
			Pending[] list = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (Pending p in list)
			{
				if (p.mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in new List<GameObject>(Engine.RootObjects()))
						if (!go.m_DontDestroyOnLoad) Engine.DestroyNow(go);
					s_Loaded.Clear();
					s_Active = p.name;
					Time.LevelLoaded();
				}
				s_Loaded.Add(p.name);
				if (s_Active == null) s_Active = p.name;
				try { s_Scenes[p.name](); }
				catch (Exception e) { Engine.ReportException(e); }
				p.op.Complete();
				Action<Scene, LoadSceneMode> h = sceneLoaded;
				if (h != null)
				{
					try { h(Make(p.name), p.mode); }
					catch (Exception e) { Engine.ReportException(e); }
				}
			}
		}
	}
}
