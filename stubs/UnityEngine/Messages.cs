// Stand-in for the Unity engine (UnityEngine): message dispatch by reflection (Awake, Update, SendMessage, …), private methods included.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Resolves message methods by name through reflection, caching one array per type and name
	/// under a lock, and invokes them with any thrown exception passed to Engine.ReportException
	/// rather than rethrown.
	/// </summary>
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

		static bool IsEngineBase(Type t)
		{
			return t == null || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
		}

		/// <summary>The methods of that name declared by the most derived class in the chain that declares any (Unity calls the most derived one).</summary>
		internal static MethodInfo[] Find(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			lock (s_Cache)
			{
				if (!s_Cache.TryGetValue(type, out byName))
					s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
				MethodInfo[] found;
				if (byName.TryGetValue(name, out found)) return found;
				found = new MethodInfo[0];
				for (Type t = type; !IsEngineBase(t); t = t.BaseType)
				{
					List<MethodInfo> list = new List<MethodInfo>();
					foreach (MethodInfo m in t.GetMethods(Flags))
						if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
					if (list.Count > 0) { found = list.ToArray(); break; }
				}
				byName[name] = found;
				return found;
			}
		}

		static MethodInfo FindNoArgs(Type type, string name)
		{
			foreach (MethodInfo m in Find(type, name))
				if (m.GetParameters().Length == 0) return m;
			return null;
		}

		/// <summary>Calls a parameterless message (Awake, Start, Update, …); exceptions are logged. Returns the method's result.</summary>
		internal static object CallLifecycle(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindNoArgs(mb.GetType(), name);
			if (m == null) return null;
			try { return m.Invoke(mb, null); }
			catch (Exception e) { Engine.ReportException(e); return null; }
		}

		/// <summary>Invoke(name): parameterless method by name.</summary>
		internal static void CallByName(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindNoArgs(mb.GetType(), name);
			if (m == null)
			{
				Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
				return;
			}
			try { m.Invoke(mb, null); }
			catch (Exception e) { Engine.ReportException(e); }
		}

		/// <summary>Picks the overload for arg: one parameter taking arg, an object[] spread over that many parameters, else parameterless.</summary>
		static MethodInfo Pick(MethodInfo[] methods, object arg, out object[] args)
		{
			MethodInfo zero = null, nullable = null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { zero = m; continue; }
				if (arg != null)
				{
					if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(arg)) { args = new[] { arg }; return m; }
					// An object[] argument is spread here over a method with that many parameters,
					// unlike Unity, whose SendMessage passes its value as one argument and only
					// reaches methods of zero or one parameter.
					object[] arr = arg as object[];
					if (arr != null && arr.Length == ps.Length)
					{
						bool fits = true;
						for (int i = 0; i < ps.Length && fits; i++)
							fits = arr[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(arr[i]);
						if (fits) { args = arr; return m; }
					}
				}
				else if (ps.Length == 1)
				{
					nullable = m;
				}
			}
			if (zero != null) { args = null; return zero; }
			if (nullable != null)
			{
				Type pt = nullable.GetParameters()[0].ParameterType;
				args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
				return nullable;
			}
			args = null;
			return null;
		}

		/// <summary>SendMessage-style call on one behaviour; returns whether it had a receiver.</summary>
		internal static bool Send(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			if (methods.Length == 0) return false;
			object[] args;
			MethodInfo m = Pick(methods, arg, out args);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && mb.IsObjectAlive && mb.m_GameObject.activeInHierarchy)
					Engine.StartCoroutine(mb, routine, name);
			}
			catch (Exception e) { Engine.ReportException(e); }
			return true;
		}

		internal static bool SendToObject(GameObject go, string name, object arg)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
					received |= Send(mb, name, arg);
			}
			return received;
		}

		/// <summary>StartCoroutine(string): calls the method and returns its enumerator.</summary>
		internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
		{
			MethodInfo[] methods = Find(mb.GetType(), name);
			object[] args;
			MethodInfo m = Pick(methods, value, out args);
			if (m == null) return null;
			try { return m.Invoke(mb, args) as IEnumerator; }
			catch (Exception e) { Engine.ReportException(e); return null; }
		}
	}
}
