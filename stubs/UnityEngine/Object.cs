// Stand-in for the Unity engine (UnityEngine): Object — names, instance ids, Unity's null rule, Instantiate/Destroy/Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		internal int m_InstanceID;
		internal bool m_Destroyed;
		string m_Name = "";

		public Object()
		{
			m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
		}

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		/// <summary>Field-by-field copy with a new instance id (Instantiate of a plain asset).</summary>
		internal Object ShallowCopy()
		{
			Object o = (Object)MemberwiseClone();
			o.m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextId);
			o.m_Destroyed = false;
			return o;
		}

		/// <summary>True once destroyed (Unity: the native object is gone).</summary>
		internal virtual bool IsObjectAlive { get { return !m_Destroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsObjectAlive; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull && yNull) return true;
			if (xNull || yNull) return false;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return this == (other as Object);
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString()
		{
			return (IsObjectAlive ? name : "null") + " (" + GetType().FullName + ")";
		}

		// ---- Instantiate ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Cloner.Clone(original, parent, false, null, null);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			return Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Cloner.Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original, null, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, false, null, null);
		}

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Cloner.Clone(original, parent, worldPositionStays, null, null);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Clone(original, null, true, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Cloner.Clone(original, parent, true, position, rotation);
		}

		// ---- Destroy ----

		/// <summary>Destroys the object at the end of the current frame (or after t seconds of game time).</summary>
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// The allowDestroyingAssets argument is ignored, so an asset is destroyed like any
			// scene object. Unity refuses to destroy an asset unless it is true and logs an error
			// instead.
			if (IsNull(obj)) return;
			Engine.DestroyNow(obj);
		}

		public static void DestroyObject(Object obj) { Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if (go == null)
			{
				Component c = target as Component;
				if (c != null) go = c.gameObject;
			}
			if (go == null) return;
			// Unity applies it to the root of the hierarchy.
			go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		// ---- Find ----

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Engine.EnumerateActiveObjects(type))
				return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Engine.EnumerateActiveObjects(typeof(T)))
				list.Add((T)o);
			return list.ToArray();
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in Engine.EnumerateActiveObjects(type))
				list.Add(o);
			return list.ToArray();
		}
	}

	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}
}
