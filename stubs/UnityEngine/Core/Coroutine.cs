// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal string m_MethodName;
		private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		private object m_Wait;
		private int m_YieldFrame;
		private float m_ResumeAt;
		private bool m_Running;
		internal bool IsDone { get; private set; }

		internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
		{
			m_Owner = owner; m_Root = root; m_MethodName = methodName;
			m_Stack.Push(root);
		}

		internal void Stop()
		{
			IsDone = true;
			m_Owner.m_Coroutines.Remove(this);
		}

		private bool Ready(Engine.Phase phase)
		{
			if (phase == Engine.Phase.Immediate) return true;
			object w = m_Wait;
			if (w is WaitForEndOfFrame) return phase == Engine.Phase.EndOfFrame && Time.frameCount >= m_YieldFrame;
			if (phase != Engine.Phase.Update) return false;
			if (Time.frameCount <= m_YieldFrame) return false;
			switch (w)
			{
				case null: return true;
				case WaitForSeconds _: return Time.time >= m_ResumeAt;
				case WaitForSecondsRealtime _: return Time.realtimeSinceStartup >= m_ResumeAt;
				case Coroutine c: return c.IsDone;
				case AsyncOperation op: return op.isDone;
				case IEnumerator e: return !e.MoveNext();
				default: return true;
			}
		}

		internal void Step(Engine.Phase phase)
		{
			if (IsDone || m_Running || !Ready(phase)) return;
			m_Running = true;
			try
			{
				while (true)
				{
					IEnumerator top = m_Stack.Peek();
					bool moved;
					try { moved = top.MoveNext(); }
					catch (Exception e) { Debug.LogException(e); Stop(); return; }
					if (!moved)
					{
						m_Stack.Pop();
						if (m_Stack.Count == 0) { Stop(); return; }
						continue;
					}
					object cur = top.Current;
					m_YieldFrame = Time.frameCount;
					if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
					m_Wait = cur;
					if (cur is WaitForSeconds ws) m_ResumeAt = Time.time + ws.m_Seconds;
					else if (cur is WaitForSecondsRealtime wr) m_ResumeAt = Time.realtimeSinceStartup + wr.waitTime;
					else if (cur is Coroutine co && co.IsDone) m_Wait = null;
					return;
				}
			}
			finally { m_Running = false; }
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// WaitForFixedUpdate has no case of its own in Ready, so it falls to the default and the
	/// coroutine resumes in the next frame's Update phase, unlike Unity, which resumes it after the
	/// next FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield that waits while keepWaiting is true.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float m_End = -1f;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }
		public override bool keepWaiting
		{
			get
			{
				if (m_End < 0f) m_End = Time.realtimeSinceStartup + waitTime;
				if (Time.realtimeSinceStartup < m_End) return true;
				m_End = -1f; return false;
			}
		}
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return !m_Predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	/// <summary>An operation that finishes over later frames (scene loads, resource and web requests).</summary>
	public class AsyncOperation : YieldInstruction
	{
		private bool m_Done;
		public virtual bool isDone { get { return m_Done; } }
		/// <summary>
		/// progress is only ever 0 or 1 in this stub, unlike Unity, which reports values in between
		/// while the operation runs.
		/// </summary>
		public virtual float progress { get { return m_Done ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }
		public event Action<AsyncOperation> completed;
		internal void Complete() { m_Done = true; completed?.Invoke(this); }
	}
}
