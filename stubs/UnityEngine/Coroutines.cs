// Stand-in for the Unity engine (UnityEngine): coroutine yield instructions — Coroutine, WaitForSeconds, WaitForEndOfFrame, WaitUntil/WaitWhile, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine; yield it to wait until it finishes.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_MinFrame;
		internal double m_ResumeTime;
		internal bool m_EndOfFrame;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_Owner = owner;
			m_Root = root;
			m_MethodName = methodName;
			m_Stack.Push(root);
		}
	}

	/// <summary>Resumes once game time (Time.time, scaled) has advanced by the given seconds.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	/// <summary>Waits unscaled time (Time.realtimeSinceStartup, which advances in Engine.Step).</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0f) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
				bool wait = Time.realtimeSinceStartup < m_WaitUntil - 1e-5f;
				if (!wait) m_WaitUntil = -1f;
				return wait;
			}
		}
	}

	/// <summary>An asynchronous engine operation (scene load). isDone/progress set by the engine.</summary>
	public class AsyncOperation : YieldInstruction
	{
		bool m_IsDone;
		float m_Progress;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; }

		/// <summary>
		/// Handlers fire only inside Complete, so a handler added after the operation has finished
		/// is never called here, unlike Unity, which calls a handler registered after completion
		/// right away.
		/// </summary>
		public event Action<AsyncOperation> completed;

		public AsyncOperation() { allowSceneActivation = true; }

		internal void SetProgress(float p) { m_Progress = p; }

		internal void Complete()
		{
			m_Progress = 1f;
			m_IsDone = true;
			Action<AsyncOperation> c = completed;
			if (c != null) c(this);
		}
	}
}
