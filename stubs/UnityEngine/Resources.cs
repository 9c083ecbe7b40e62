// Stand-in for the Unity engine (UnityEngine): Resources — what the host registered under a path; text files under <app>/Resources as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Registry = new Dictionary<string, Object>();

		static string Norm(string path) { return (path ?? "").Replace('\\', '/').Trim('/'); }

		/// <summary>Host API (not Unity): Load(path) returns this asset. A root GameObject becomes a prefab asset (see Engine.MakePrefab).</summary>
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go != null && go.transform.parent == null) Engine.MakePrefab(go);
			s_Registry[Norm(path)] = asset;
		}

		internal static void Clear() { s_Registry.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (s_Registry.TryGetValue(Norm(path), out o) && o)
			{
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
				// a prefab asked for by one of its component types
				GameObject go = o as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
					return go.GetComponent(systemTypeInstance);
				return null;
			}
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset text = LoadTextFile(Norm(path));
				if (text != null)
				{
					s_Registry[Norm(path)] = text;
					return text;
				}
			}
			return null;
		}

		/// <summary>A file named path.* in the Resources folder next to the program (src/Resources is copied there).</summary>
		static TextAsset LoadTextFile(string path)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string dir = Path.GetDirectoryName(Path.Combine(root, path));
			string stem = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir))
			{
				if (Path.GetFileNameWithoutExtension(file) != stem && Path.GetFileName(file) != stem) continue;
				TextAsset t = new TextAsset(File.ReadAllBytes(file));
				t.name = stem;
				return t;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string p = Norm(path);
			List<T> list = new List<T>();
			foreach (KeyValuePair<string, Object> kv in s_Registry)
				if ((p.Length == 0 || kv.Key == p || kv.Key.StartsWith(p + "/")) && kv.Value is T && kv.Value)
					list.Add((T)kv.Value);
			return list.ToArray();
		}

		public static Object[] LoadAll(string path) { return LoadAll<Object>(path); }

		/// <summary>
		/// This does nothing, so the asset stays loaded; Unity frees it.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		public static AsyncOperation UnloadUnusedAssets()
		{
			// The operation finishes at once without unloading anything.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("") { }
		public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public string text
		{
			get
			{
				string s = System.Text.Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public byte[] bytes { get { return m_Bytes; } }
		public override string ToString() { return text; }
	}
}
