// Stand-in for the Unity engine (UnityEngine): Object.Instantiate — deep clone of a hierarchy with field copy and reference remapping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_ComponentFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> s_PlainFields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || !original.IsObjectAlive)
				throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject srcGo = original as GameObject;
			if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
			if (srcGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> comps = new List<KeyValuePair<Component, Component>>();
			List<GameObject> created = new List<GameObject>();
			GameObject root = CloneStructure(srcGo, map, comps, created);
			root.name = srcGo.name + "(Clone)";

			foreach (KeyValuePair<Component, Component> pair in comps)
				CopyComponent(pair.Key, pair.Value, map);

			// place the root
			Transform st = srcGo.m_Transform, rt = root.m_Transform;
			if (!ReferenceEquals(parent, null) && !parent.IsObjectAlive) parent = null;
			Vector3 wp = st.position;
			Quaternion wr = st.rotation;
			Vector3 ws = st.lossyScale;
			rt.m_Parent = parent;
			if (parent != null) parent.m_Children.Add(rt);
			else Engine.RootList.Add(rt);
			if (position.HasValue)
			{
				rt.position = position.Value;
				rt.rotation = rotation.HasValue ? rotation.Value : Quaternion.identity;
			}
			else if (parent == null || worldSpace)
			{
				rt.rotation = wr;
				if (parent == null) rt.m_LocalScale = ws;
				rt.position = wp;
			}

			foreach (GameObject go in created)
				Engine.RegisterClone(go);
			if (root.activeInHierarchy)
				Engine.HierarchyActiveChanged(root, true);

			return (Object)map[original];
		}

		static GameObject CloneStructure(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> comps, List<GameObject> created)
		{
			GameObject dst = new GameObject(src.name, true);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			created.Add(dst);

			Transform st = src.m_Transform;
			Transform t = (Transform)Activator.CreateInstance(st.GetType(), true);
			t.m_GameObject = dst;
			t.CopyLocalFrom(st);
			dst.m_Transform = t;
			map[st] = t;

			foreach (Component c in src.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c == (object)st) { dst.m_Components.Add(t); continue; }
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				dst.m_Components.Add(copy);
				map[c] = copy;
				comps.Add(new KeyValuePair<Component, Component>(c, copy));
			}

			foreach (Transform ch in st.m_Children)
			{
				if (ch.m_Destroyed || ch.m_GameObject.m_Destroyed) continue;
				GameObject childDst = CloneStructure(ch.m_GameObject, map, comps, created);
				childDst.m_Transform.m_Parent = t;
				t.m_Children.Add(childDst.m_Transform);
			}
			return dst;
		}

		static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		/// <summary>Instance fields of the component's classes (public and private) below the engine base classes; not readonly, not delegates.</summary>
		static FieldInfo[] ComponentFields(Type type)
		{
			lock (s_ComponentFields)
			{
				FieldInfo[] fields;
				if (s_ComponentFields.TryGetValue(type, out fields)) return fields;
				List<FieldInfo> list = new List<FieldInfo>();
				// Every field declared below the engine base classes is gathered here, including
				// private fields without [SerializeField], and CopyValue also copies dictionaries
				// and shares values of types it cannot copy. A clone therefore keeps state that
				// Unity does not carry over: Unity copies only serialized fields and leaves the
				// rest at their initial values.
				for (Type t = type; !IsEngineBase(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Flags))
						if (!f.IsInitOnly && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType))
							list.Add(f);
				fields = list.ToArray();
				s_ComponentFields[type] = fields;
				return fields;
			}
		}

		static FieldInfo[] PlainFields(Type type)
		{
			lock (s_PlainFields)
			{
				FieldInfo[] fields;
				if (s_PlainFields.TryGetValue(type, out fields)) return fields;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Flags))
						if (!f.IsLiteral) list.Add(f);
				fields = list.ToArray();
				s_PlainFields[type] = fields;
				return fields;
			}
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
			if (src is Transform) return;
			foreach (FieldInfo f in ComponentFields(src.GetType()))
			{
				try { f.SetValue(dst, CopyValue(f.GetValue(src), map, 0)); }
				catch (Exception e) { Debug.LogWarning("Instantiate: field " + f.DeclaringType.Name + "." + f.Name + " not copied: " + e.Message); }
			}
		}

		/// <summary>Engine objects inside the clone map to their clones; arrays and lists become new collections;
		/// [Serializable] classes (and UnityEngine.* helper classes such as events) are copied field by field; other values are shared.</summary>
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Object uo = v as Object;
			if (uo != null)
			{
				object m;
				return map.TryGetValue(uo, out m) ? m : v;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
			object done;
			if (map.TryGetValue(v, out done)) return done;

			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return arr.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
				map[v] = na;
				for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object item in (IList)v) nl.Add(CopyValue(item, map, depth + 1));
				return nl;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				map[v] = nd;
				foreach (DictionaryEntry e in (IDictionary)v) nd[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				return nd;
			}
			if (depth < 16 && t.Assembly != typeof(object).Assembly && !(v is IEnumerable)
				&& (t.IsDefined(typeof(SerializableAttribute), false) || (t.Namespace != null && t.Namespace.StartsWith("UnityEngine"))))
			{
				object copy;
				try { copy = RuntimeHelpers.GetUninitializedObject(t); }
				catch { return v; }
				map[v] = copy;
				foreach (FieldInfo f in PlainFields(t))
					f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}
	}
}
