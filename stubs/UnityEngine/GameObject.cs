// Stand-in for the Unity engine (UnityEngine): GameObject — components, activation (Awake/OnEnable/OnDisable), tags, Find, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_DontDestroyOnLoad;
		internal bool m_IsAsset;
		internal bool m_BeingDestroyed;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, null) { }

		public GameObject(string name, params Type[] components)
		{
			base.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.RegisterGameObject(this);
			if (components != null)
				foreach (Type t in components)
					AddComponent(t);
		}

		/// <summary>Constructor used by Instantiate: no transform yet, not registered.</summary>
		internal GameObject(string name, bool bare)
		{
			base.name = name;
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any non-empty string is accepted as a tag here, and null or empty becomes
			// "Untagged"; Unity instead throws for a tag that is not defined in its tag list.
			set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		/// <summary>
		/// This is a plain stored int with no range check, unlike Unity, which accepts only layers
		/// 0 to 31 and logs an error for any other value.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public bool activeSelf { get { return m_ActiveSelf; } }
		[Obsolete("use activeSelf / activeInHierarchy")]
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = m_Transform != null ? m_Transform.m_Parent : null;
				return p == null ? !m_IsAsset : p.m_GameObject.activeInHierarchy;
			}
		}

		/// <summary>
		/// Every object reports the active scene here, unlike Unity, where this is the scene the
		/// object belongs to, such as the separate scene for DontDestroyOnLoad objects.
		/// </summary>
		public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
				Engine.HierarchyActiveChanged(this, now);
		}

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			// Unity throws MissingReferenceException when a destroyed GameObject is used; this
			// stub throws InvalidOperationException instead.
			if (m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject '" + name + "'");
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + componentType);
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
					return ReplaceTransform(new RectTransform());
				return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
			}
			if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(componentType) != null)
				return null;
			// Required components (RequireComponent attributes along the class chain); UI components live on RectTransforms.
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (rt != null && GetComponent(rt) == null && !(rt == typeof(Transform)))
						AddComponent(rt);
			if (!(m_Transform is RectTransform) && NeedsRectTransform(componentType))
				ReplaceTransform(new RectTransform());

			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			Engine.RegisterComponent(c);
			if (activeInHierarchy)
				Engine.ActivateComponent(c);
			return c;
		}

		static bool NeedsRectTransform(Type t)
		{
			string ns = t.Namespace ?? "";
			if (ns == "UnityEngine.UI") return true;
			for (; t != null; t = t.BaseType)
				if (t.FullName == "UnityEngine.Canvas" || t.FullName == "UnityEngine.CanvasGroup") return true;
			return false;
		}

		RectTransform ReplaceTransform(RectTransform rt)
		{
			Transform old = m_Transform;
			rt.m_GameObject = this;
			rt.CopyLocalFrom(old);
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent != null)
			{
				int i = Engine.IndexOfRef(old.m_Parent.m_Children, old);
				old.m_Parent.m_Children[i] = rt;
			}
			else
				Engine.ReplaceRoot(old, rt);
			foreach (Transform ch in old.m_Children)
			{
				ch.m_Parent = rt;
				rt.m_Children.Add(ch);
			}
			old.m_Children.Clear();
			old.m_Parent = null;
			int idx = Engine.IndexOfRef(m_Components, old);
			m_Components[idx] = rt;
			old.m_Destroyed = true;
			m_Transform = rt;
			return rt;
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type))
					return c;
			return null;
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T)
					list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			return list.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			results.AddRange(GetComponents<T>());
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			foreach (GameObject go in Walk(includeInactive))
			{
				Component c = go.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Walk(includeInactive))
				list.AddRange(go.GetComponents<T>());
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			result.AddRange(GetComponentsInChildren<T>(includeInactive));
		}

		public void GetComponentsInChildren<T>(List<T> result) { GetComponentsInChildren(false, result); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> list = new List<Component>();
			foreach (GameObject go in Walk(includeInactive))
				list.AddRange(go.GetComponents(type));
			return list.ToArray();
		}

		public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

		public T GetComponentInParent<T>(bool includeInactive)
		{
			Component c = GetComponentInParent(typeof(T), includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponentInParent(Type type) { return GetComponentInParent(type, false); }

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
				Component c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy)
					list.AddRange(t.m_GameObject.GetComponents<T>());
			return list.ToArray();
		}

		/// <summary>This object and its descendants, depth first in sibling order.</summary>
		internal IEnumerable<GameObject> Walk(bool includeInactive)
		{
			if (m_Destroyed) yield break;
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform ch in m_Transform.m_Children.ToArray())
				foreach (GameObject go in ch.m_GameObject.Walk(includeInactive))
					yield return go;
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.SendToObject(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in Walk(false))
				received |= Messages.SendToObject(go, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				if (t.m_GameObject.activeInHierarchy)
					received |= Messages.SendToObject(t.m_GameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		// ---- static finders ----

		/// <summary>First active GameObject with that name; "A/B" walks a path from a root ("/A/B" from the root explicitly).</summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				string rest = slash < 0 ? null : path.Substring(slash + 1);
				IEnumerable<GameObject> candidates = name.StartsWith("/") ? Engine.RootObjects() : Engine.AllGameObjectsInOrder();
				foreach (GameObject go in candidates)
				{
					if (go.name != first || !go.activeInHierarchy) continue;
					if (rest == null) return go;
					Transform t = go.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in Engine.AllGameObjectsInOrder())
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.AllGameObjectsInOrder())
				if (go.m_Tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.AllGameObjectsInOrder())
				if (go.m_Tag == tag && go.activeInHierarchy)
					list.Add(go);
			return list.ToArray();
		}

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only a MeshRenderer is added here, unlike Unity, which also adds a MeshFilter with
			// the primitive's mesh and a matching collider.
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			return go;
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum PrimitiveType
	{
		Sphere = 0,
		Capsule = 1,
		Cylinder = 2,
		Cube = 3,
		Plane = 4,
		Quad = 5
	}
}
