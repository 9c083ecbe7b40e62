// Stand-in for the Unity engine (UnityEngine): the player loop — `Engine` host class (not Unity API), object registry, lifecycle, coroutine/Invoke/Destroy scheduling.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Host/test side of the engine stand-in: steps frames and keeps the scene's objects.
	/// One frame (Step): pending WWW requests are awaited (real time, up to 10 s), input edges, pending scene loads,
	/// FrameStarted, Start (before first Update), Update, coroutines, Invoke timers, LateUpdate,
	/// WaitForEndOfFrame coroutines, end-of-frame Destroy; then Time advances by dt.
	/// </summary>
	public static class Engine
	{
		static string s_DataPath = "./data";

		/// <summary>Folder where PlayerPrefs is stored (file playerprefs.json). Default ./data.</summary>
		public static string DataPath
		{
			get { return s_DataPath; }
			set { s_DataPath = value; PlayerPrefs.DropCache(); }
		}

		/// <summary>Number of frames stepped (the frame being stepped, during Step).</summary>
		public static int FrameCount { get; private set; }

		/// <summary>Raised at the start of each Step on the main thread.</summary>
		public static event Action FrameStarted;

		/// <summary>Exceptions thrown by game code inside messages, coroutines and invokes (each is logged, as Unity does).</summary>
		public static int ExceptionCount { get; private set; }

		/// <summary>Set by Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>True while a Step runs.</summary>
		public static bool InFrame { get { return s_InStep; } }

		internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Camera> s_Cameras = new List<Camera>();
		internal static readonly List<GameObject> s_Assets = new List<GameObject>();
		internal static readonly List<Transform> RootList = new List<Transform>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();

		static bool s_InStep;
		static bool s_PastEndOfFrame;

		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double due;
			public float repeat;
			public bool cancelled;
		}

		// =============== host API ===============

		/// <summary>Runs one frame of dt seconds of game time.</summary>
		public static void Step(float dt = 1f / 60f)
		{
			if (s_InStep) throw new InvalidOperationException("Engine.Step called from inside a frame");
			s_InStep = true;
			s_PastEndOfFrame = false;
			try
			{
				FrameCount++;
				Time.BeginFrame(dt, FrameCount);
				WWW.CompletePending(TimeSpan.FromSeconds(10));
				Input.BeginFrame();
				SceneManagement.SceneManager.ProcessPending();
				Action started = FrameStarted;
				if (started != null)
				{
					try { started(); }
					catch (Exception e) { ReportException(e); }
				}
				RunStarts();
				// No FixedUpdate pass runs in this frame, unlike Unity's player loop, which calls
				// FixedUpdate on its physics steps before Update.
				RunMessage("Update");
				RunCoroutines(false);
				RunInvokes();
				RunMessage("LateUpdate");
				s_PastEndOfFrame = true;
				RunCoroutines(true);
				ProcessDestroyQueue();
				Sweep();
			}
			finally
			{
				Time.EndFrame(dt);
				s_InStep = false;
			}
		}

		/// <summary>Steps frames at 60 per second of game time.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60.0);
			if (frames < 1 && seconds > 0f) frames = 1;
			for (int i = 0; i < frames; i++)
				Step(1f / 60f);
		}

		/// <summary>Destroys every object; clears Resources, scenes, Input, Time, PlayerPrefs cache. For tests.</summary>
		public static void Reset()
		{
			foreach (Transform root in RootList.ToArray())
				if (!root.m_Destroyed) DestroyNow(root.m_GameObject);
			foreach (GameObject a in s_Assets.ToArray())
				if (!a.m_Destroyed) DestroyNow(a);
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed) DestroyNow(go);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Cameras.Clear();
			s_Assets.Clear();
			RootList.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			WWW.AbandonPending();
			Resources.Clear();
			SceneManagement.SceneManager.Clear();
			Input.Reset();
			Time.Reset();
			Screen.Reset();
			PlayerPrefs.DropCache();
			FrameCount = 0;
			ExceptionCount = 0;
			QuitRequested = false;
		}

		/// <summary>Calls the method (any visibility) on every MonoBehaviour of an active GameObject that declares it.
		/// A one-parameter method gets arg; an object[] arg is spread over a method with that many parameters.</summary>
		public static void SendMessageToAll(string method, object arg)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.IsObjectAlive || !mb.m_GameObject.activeInHierarchy) continue;
				Messages.Send(mb, method, arg);
			}
		}

		/// <summary>Turns a root GameObject into a prefab asset: kept out of the scene (no messages, not found by Find,
		/// not destroyed by scene loads), activeSelf kept; Instantiate clones it into the scene.</summary>
		public static void MakePrefab(GameObject go)
		{
			if (go == null || go.m_IsAsset) return;
			if (go.transform.m_Parent != null) go.transform.SetParent(null, false);
			bool was = go.activeInHierarchy;
			RemoveRef(RootList, go.transform);
			go.m_IsAsset = true;
			if (IndexOfRef(s_Assets, go) < 0) s_Assets.Add(go);
			if (was) HierarchyActiveChanged(go, false);
		}

		// =============== registry ===============

		internal static void RegisterGameObject(GameObject go)
		{
			s_GameObjects.Add(go);
			RootList.Add(go.m_Transform);
		}

		internal static void RegisterClone(GameObject go)
		{
			s_GameObjects.Add(go);
			foreach (Component c in go.m_Components)
				RegisterComponent(c);
		}

		internal static void RegisterComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Add(mb);
			Camera cam = c as Camera;
			if (cam != null) s_Cameras.Add(cam);
		}

		internal static void AddRoot(Transform t)
		{
			if (t.m_GameObject.m_IsAsset) return;
			if (IndexOfRef(RootList, t) < 0) RootList.Add(t);
		}

		internal static void RemoveRoot(Transform t) { RemoveRef(RootList, t); }

		internal static void ReplaceRoot(Transform old, Transform now)
		{
			int i = IndexOfRef(RootList, old);
			if (i >= 0) RootList[i] = now;
		}

		internal static int RootIndex(Transform t) { return IndexOfRef(RootList, t); }

		internal static IEnumerable<GameObject> RootObjects()
		{
			foreach (Transform t in RootList.ToArray())
				if (!t.m_Destroyed) yield return t.m_GameObject;
		}

		/// <summary>Every scene GameObject, roots in order, depth first.</summary>
		internal static IEnumerable<GameObject> AllGameObjectsInOrder()
		{
			foreach (Transform t in RootList.ToArray())
				if (!t.m_GameObject.m_Destroyed)
					foreach (GameObject go in t.m_GameObject.Walk(true))
						yield return go;
		}

		internal static IEnumerable<Object> EnumerateActiveObjects(Type type)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in AllGameObjectsInOrder())
					if (go.activeInHierarchy) yield return go;
				yield break;
			}
			if (!typeof(Component).IsAssignableFrom(type) && !type.IsInterface && type != typeof(Object)) yield break;
			foreach (GameObject go in AllGameObjectsInOrder())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// =============== lifecycle ===============

		internal static void ActivateComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Messages.CallLifecycle(mb, "Awake");
			}
			if (mb.IsObjectAlive && mb.m_Enabled && !mb.m_OnEnableCalled && mb.m_GameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				Messages.CallLifecycle(mb, "OnEnable");
			}
		}

		static void DeactivateComponent(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			Messages.CallLifecycle(mb, "OnDisable");
		}

		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (nowActive)
			{
				foreach (GameObject g in go.Walk(false))
					foreach (Component c in g.m_Components.ToArray())
						if (g.activeInHierarchy) ActivateComponent(c);
			}
			else
			{
				foreach (GameObject g in go.Walk(true))
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null) continue;
						DeactivateComponent(mb);
						StopCoroutines(mb, co => true);
					}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.IsObjectAlive || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled) ActivateComponent(mb);
			else DeactivateComponent(mb);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !mb.m_OnEnableCalled || !mb.IsObjectAlive) continue;
					mb.m_Started = true;
					any = true;
					object result = Messages.CallLifecycle(mb, "Start");
					IEnumerator routine = result as IEnumerator;
					if (routine != null && mb.IsObjectAlive && mb.m_GameObject.activeInHierarchy)
						StartCoroutine(mb, routine, "Start");
				}
				if (!any) break;
			}
		}

		static void RunMessage(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started || !mb.m_OnEnableCalled || !mb.IsObjectAlive) continue;
				Messages.CallLifecycle(mb, message);
			}
		}

		// =============== coroutines ===============

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_Coroutines)
				if (!co.m_Done && co.m_Owner == (object)owner && match(co))
					co.m_Done = true;
		}

		static void Advance(Coroutine co)
		{
			for (int guard = 0; guard < 100000; guard++)
			{
				if (co.m_Done) return;
				IEnumerator top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					ReportException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null && !(y is CustomYieldInstruction))
				{
					co.m_Stack.Push(nested);
					continue;
				}
				SetWait(co, y);
				return;
			}
		}

		static void SetWait(Coroutine co, object y)
		{
			co.m_Wait = y;
			co.m_MinFrame = FrameCount + 1;
			co.m_EndOfFrame = false;
			if (y is WaitForSeconds)
				co.m_ResumeTime = Time.timeAsDouble + ((WaitForSeconds)y).m_Seconds;
			else if (y is WaitForEndOfFrame)
			{
				co.m_EndOfFrame = true;
				co.m_MinFrame = (s_InStep && !s_PastEndOfFrame) ? FrameCount : FrameCount + 1;
			}
		}

		static bool Ready(Coroutine co)
		{
			if (FrameCount < co.m_MinFrame) return false;
			object w = co.m_Wait;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.timeAsDouble >= co.m_ResumeTime - 1e-5;
			CustomYieldInstruction cy = w as CustomYieldInstruction;
			if (cy != null)
			{
				try { return !cy.keepWaiting; }
				catch (Exception e) { ReportException(e); co.m_Done = true; return false; }
			}
			AsyncOperation op = w as AsyncOperation;
			if (op != null) return op.isDone;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				MonoBehaviour owner = co.m_Owner;
				if (!owner.IsObjectAlive || !owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
				if (co.m_EndOfFrame != endOfFrame) continue;
				if (!Ready(co)) continue;
				if (co.m_Done) continue;
				co.m_EndOfFrame = false;
				Advance(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// =============== Invoke ===============

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_Invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.timeAsDouble + delay, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (e.owner == (object)owner && (method == null || e.method == method))
					e.cancelled = true;
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_Invokes)
				if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method))
					return true;
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (!e.owner.IsObjectAlive) { e.cancelled = true; continue; }
				if (Time.timeAsDouble < e.due - 1e-5 || !e.owner.m_GameObject.activeInHierarchy) continue;
				if (e.repeat > 0f) e.due += e.repeat;
				else e.cancelled = true;
				Messages.CallByName(e.owner, e.method);
			}
			s_Invokes.RemoveAll(x => x.cancelled);
		}

		// =============== Destroy ===============

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + Math.Max(0f, delay)));
		}

		static void ProcessDestroyQueue()
		{
			for (int pass = 0; pass < 20 && s_DestroyQueue.Count > 0; pass++)
			{
				List<Object> due = new List<Object>();
				for (int i = s_DestroyQueue.Count - 1; i >= 0; i--)
				{
					if (Time.timeAsDouble >= s_DestroyQueue[i].Value - 1e-5)
					{
						due.Insert(0, s_DestroyQueue[i].Key);
						s_DestroyQueue.RemoveAt(i);
					}
				}
				if (due.Count == 0) break;
				foreach (Object o in due)
					DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if (c != null) { DestroyComponent(c); return; }
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_BeingDestroyed) return;
			List<GameObject> all = new List<GameObject>(go.Walk(true));
			foreach (GameObject g in all) g.m_BeingDestroyed = true;
			if (go.activeInHierarchy)
				HierarchyActiveChanged(go, false);
			foreach (GameObject g in all)
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
						Messages.CallLifecycle(mb, "OnDestroy");
				}
			Transform t = go.m_Transform;
			if (t.m_Parent != null) RemoveRef(t.m_Parent.m_Children, t);
			else RemoveRef(RootList, t);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					c.m_Destroyed = true;
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
				}
				g.m_Destroyed = true;
			}
			RemoveRef(s_Assets, go);
		}

		/// <summary>List.Remove by reference (destroyed objects compare equal to each other under Unity's null rule).</summary>
		internal static void RemoveRef<T>(List<T> list, T item) where T : class
		{
			int i = IndexOfRef(list, item);
			if (i >= 0) list.RemoveAt(i);
		}

		internal static int IndexOfRef<T>(List<T> list, T item) where T : class
		{
			for (int i = 0; i < list.Count; i++)
				if (ReferenceEquals(list[i], item)) return i;
			return -1;
		}

		static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (c.m_GameObject != null && c.m_GameObject.activeInHierarchy) DeactivateComponent(mb);
				if (mb.m_Awoken) Messages.CallLifecycle(mb, "OnDestroy");
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
			}
			if (c.m_GameObject != null) RemoveRef(c.m_GameObject.m_Components, c);
			c.m_Destroyed = true;
		}

		static void Sweep()
		{
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed || b.m_GameObject == null || b.m_GameObject.m_Destroyed);
			s_Cameras.RemoveAll(c => !c.IsObjectAlive);
		}

		// =============== errors ===============

		internal static void ReportException(Exception e)
		{
			while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			ExceptionCount++;
			Debug.LogException(e);
		}
	}
}
