// Stand-in for the Unity engine: coroutines and the things they can wait for.
// Engine.cs resumes them each frame, after Update, and at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_predicate;
		public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
		public override bool keepWaiting { get { return !m_predicate(); } }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		readonly float m_until;
		public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_until; } }
	}

	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_isDone;
		public bool isDone { get { return m_isDone; } }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
		/// <summary>
		/// Only listeners added before SetDone are ever called here, one frame step later through
		/// Engine.Post. Unity calls a listener added after the operation has completed at once.
		/// </summary>
		public event Action<AsyncOperation> completed;
		/// <summary>Marks the operation finished; its completed listeners run on the next frame's coroutine step.</summary>
		public void SetDone()
		{
			progress = 1f;
			m_isDone = true;
			Action<AsyncOperation> c = completed;
			if (c != null) Engine.Post(() => c(this));
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal bool m_done;
		readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		object m_wait;
		int m_waitFrame;
		float m_waitUntil;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_root = routine;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			m_done = true;
			m_owner?.m_coroutines.Remove(this);
		}

		bool Ready(bool endOfFrame)
		{
			object w = m_wait;
			if (w == null) return Time.frameCount > m_waitFrame;
			if (w is WaitForEndOfFrame) return endOfFrame || Time.frameCount > m_waitFrame;
			if (w is WaitForSeconds) return Time.time >= m_waitUntil;
			if (w is Coroutine c) return c.m_done;
			if (w is AsyncOperation op) return op.isDone;
			return Time.frameCount > m_waitFrame;
		}

		/// <summary>Runs the coroutine until it yields something that is not yet ready, or ends.</summary>
		internal void Step(bool endOfFrame = false, bool fresh = true)
		{
			if (!fresh && !Ready(endOfFrame)) return;
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Engine.LogException(e);
					Stop();
					return;
				}
				if (m_done) return;
				if (!moved)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				m_wait = y;
				m_waitFrame = Time.frameCount;
				if (y is WaitForSeconds ws) m_waitUntil = Time.time + ws.m_Seconds;
				if ((y is Coroutine c && c.m_done) || (y is AsyncOperation op && op.isDone)) continue;
				return;
			}
		}

		internal bool WaitsForEndOfFrame { get { return m_wait is WaitForEndOfFrame; } }
	}
}
